// Stand-in for Unity's LoadSceneMode: a load replaces the open scenes (Single) or adds to them (Additive).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
