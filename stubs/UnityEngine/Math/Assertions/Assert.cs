// Stand-in for Unity's UnityEngine.Assertions.Assert; scripts import the namespace without using anything from it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
