// Stand-in for Unity's AndroidJavaObject: there is no Java VM or device here, so calls keep the arguments of each method's last call; the notificator's local notifications print a line as they are scheduled (id, seconds from now, text) or cancelled.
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
            if (methodName == "startAlarm")
                Debug.Log("Local notification " + args[5] + " in " + args[4] + " s: " + args[2]);
            else if (methodName == "cancelNotification")
                Debug.Log("Local notification " + args[0] + " cancelled");
        }
    }
}
