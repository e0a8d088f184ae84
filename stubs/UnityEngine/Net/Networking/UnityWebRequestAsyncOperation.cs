// Stand-in for Unity's UnityWebRequestAsyncOperation: done when its request has finished.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
