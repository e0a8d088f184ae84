// Stand-in for Unity's Scene: a handle to a loaded (or loading) scene, with its name and build index.

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        internal SceneData Data
        {
            get { return _data; }
        }

        public int handle
        {
            get { return _data == null ? 0 : _data.Handle; }
        }

        public string name
        {
            get { return _data == null ? null : _data.Name; }
        }

        public int buildIndex
        {
            get { return _data == null ? -1 : _data.BuildIndex; }
        }

        public bool isLoaded
        {
            get { return _data != null && _data.IsLoaded; }
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && scene._data == _data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }
}
