// Stand-in for Unity's YieldInstruction: the base of the values a coroutine can yield to wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
