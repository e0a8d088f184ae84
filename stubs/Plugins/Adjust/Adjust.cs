// Stand-in for the Adjust SDK's Adjust component: keeps its settings and the tracked events; nothing is sent over the network.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        private static readonly List<AdjustEvent> _trackedEvents = new List<AdjustEvent>();

        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel logLevel;
        public bool startManually;
        public bool printAttribution;

        public static IList<AdjustEvent> TrackedEvents { get { return _trackedEvents.AsReadOnly(); } }

        public virtual void Awake()
        {
            if (!startManually)
            {
                Debug.Log("Adjust: started for app token " + appToken + " (" + environment + ")");
            }
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            _trackedEvents.Add(adjustEvent);
        }

        public static string getAdid()
        {
            return null;
        }
    }
}
