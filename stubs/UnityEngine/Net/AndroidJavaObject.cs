// Stand-in for Unity's AndroidJavaObject: there is no Java VM or device here, so calls do nothing but keep the arguments of each method's last call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly Dictionary<string, object[]> _staticCalls = new Dictionary<string, object[]>();

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
            _staticCalls[methodName] = args;
        }
    }
}
