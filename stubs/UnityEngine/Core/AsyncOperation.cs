// Stand-in for Unity's AsyncOperation: an operation that finishes on a later frame; a coroutine yielding it waits for isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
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

        protected internal void SetDone()
        {
            _isDone = true;
        }
    }
}
