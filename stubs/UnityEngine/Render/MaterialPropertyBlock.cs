// Stand-in for Unity's MaterialPropertyBlock: per-renderer shader values; nothing reads them here, so none are kept.
namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        public void SetFloat(string name, float value) { }
    }
}
