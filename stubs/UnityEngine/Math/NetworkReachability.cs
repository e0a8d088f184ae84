// Stand-in for Unity's NetworkReachability: whether and how the device reaches the network.
namespace UnityEngine
{
    public enum NetworkReachability
    {
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }
}
