// Stand-in for Unity's KeyCode: keyboard key identifiers, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        C = 99,
        H = 104,
        J = 106,
        N = 110,
        S = 115,
        U = 117,
        X = 120
    }
}
