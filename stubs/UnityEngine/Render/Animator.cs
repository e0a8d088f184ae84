// Stand-in for Unity's Animator: keeps the state last played or cross-faded to (switching at once, on layer "Base Layer"); no clips, no transitions, no root motion.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private const string LayerPrefix = "Base Layer.";
        private static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        private AnimatorStateInfo _current;

        public float speed { get; set; } = 1f;
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion rootRotation { get { return transform.rotation; } }

        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                s_names[hash] = name;
                return hash;
            }
        }

        /// <summary>
        /// Layer and normalizedTime are ignored here; Unity plays the state on the given layer,
        /// starting from that normalized time.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string shortName = stateName != null && stateName.StartsWith(LayerPrefix) ? stateName.Substring(LayerPrefix.Length) : stateName;
            _current = new AnimatorStateInfo(StringToHash(LayerPrefix + shortName), StringToHash(shortName));
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name;
            if (s_names.TryGetValue(stateNameHash, out name))
                Play(name, layer, normalizedTime);
            else
                _current = new AnimatorStateInfo(stateNameHash, stateNameHash);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1)
        {
            Play(stateName, layer);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return _current;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        /// <summary>
        /// These parameter setters ignore their arguments, unlike Unity, where they set controller
        /// parameters that can drive transitions.
        /// </summary>
        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { }

        public void SetInteger(string name, int value) { }
    }
}
