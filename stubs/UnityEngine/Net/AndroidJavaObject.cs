// Stand-in for Unity's AndroidJavaObject: there is no Java VM or device here, so calls do nothing.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }
    }
}
