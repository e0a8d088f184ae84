// Stand-in for Unity's AssetBundleCreateRequest: the asynchronous result of AssetBundle.LoadFromFileAsync.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }

        public AssetBundle assetBundle { get; private set; }
    }
}
