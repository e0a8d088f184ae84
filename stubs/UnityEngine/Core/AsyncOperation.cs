// Stand-in for Unity's AsyncOperation: an operation that finishes on a later frame; a coroutine yielding it waits for isDone.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        private bool _isDone;
        private float _progress;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : _progress; }
            internal set { _progress = value; }
        }

        public bool allowSceneActivation { get; set; }

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (_isDone)
                    Invoke(value);
                else
                    _completed += value;
            }
            remove { _completed -= value; }
        }

        protected internal void SetDone()
        {
            if (_isDone)
                return;
            _isDone = true;
            Action<AsyncOperation> handlers = _completed;
            _completed = null;
            Invoke(handlers);
        }

        private void Invoke(Action<AsyncOperation> handlers)
        {
            if (handlers == null)
                return;
            try
            {
                handlers(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
