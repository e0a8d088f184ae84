// Stand-in for Unity's MonoBehaviour: the base of game scripts, with coroutines and delayed Invoke calls run by EngineLoop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableSent;

        internal void SendAwake()
        {
            if (Awoken)
                return;
            Awoken = true;
            ScriptMessages.Send(this, "Awake");
        }

        internal void SendEnable()
        {
            if (EnableSent)
                return;
            EnableSent = true;
            ScriptMessages.Send(this, "OnEnable");
        }

        internal void SendDisable()
        {
            if (!EnableSent)
                return;
            EnableSent = false;
            ScriptMessages.Send(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, c => c.Routine == routine);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvokes(this, null);
        }
    }
}
