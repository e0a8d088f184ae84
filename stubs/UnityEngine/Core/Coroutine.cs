// Stand-in for Unity's Coroutine: a running IEnumerator (with the IEnumerators it yields nested inside) and what it waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitFor;
        private int _resumeFrame;
        private double _resumeTime;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            _stack.Push(routine);
        }

        internal bool Done { get; private set; }

        internal bool WaitsForEndOfFrame
        {
            get { return _waitFor is WaitForEndOfFrame; }
        }

        internal bool Ready
        {
            get
            {
                Coroutine inner = _waitFor as Coroutine;
                if (inner != null)
                    return inner.Done;
                AsyncOperation operation = _waitFor as AsyncOperation;
                if (operation != null)
                    return operation.isDone;
                return _waitFor == null && Time.frameCount >= _resumeFrame && Time.Now + 1e-6 >= _resumeTime;
            }
        }

        internal void Step()
        {
            _waitFor = null;
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                ScriptMessages.Running++;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                finally
                {
                    ScriptMessages.Running--;
                }
                if (Done)
                    return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                        Stop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    _stack.Push(nested);
                    continue;
                }
                // Any other yielded value, null included, resumes on the next frame;
                // WaitForFixedUpdate, which Unity resumes after a physics step, is not told apart
                // here.
                _resumeFrame = Time.frameCount + 1;
                WaitForSeconds seconds = current as WaitForSeconds;
                _resumeTime = seconds != null ? Time.Now + seconds.Seconds : 0;
                if (current is Coroutine || current is AsyncOperation || current is WaitForEndOfFrame)
                    _waitFor = current;
                return;
            }
        }

        internal void Stop()
        {
            Done = true;
            _stack.Clear();
            _waitFor = null;
        }
    }
}
