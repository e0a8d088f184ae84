// Stand-in for Unity's ResourceRequest: a Resources.LoadAsync whose asset is ready on the next frame.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal ResourceRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }
}
