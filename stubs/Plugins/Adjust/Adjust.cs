// Stand-in for the Adjust SDK's Adjust component: keeps its settings; nothing is sent over the network.
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel logLevel;
        public bool startManually;
        public bool printAttribution;

        public virtual void Awake()
        {
            if (!startManually)
            {
                Debug.Log("Adjust: started for app token " + appToken + " (" + environment + ")");
            }
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }

        public static string getAdid()
        {
            return null;
        }
    }
}
