// Stand-in for Unity's AssetBundleRequest: the asynchronous result of AssetBundle.LoadAssetAsync.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object loaded)
        {
            asset = loaded;
        }

        public Object asset { get; private set; }
    }
}
