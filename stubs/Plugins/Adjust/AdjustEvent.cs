// Stand-in for the Adjust SDK's AdjustEvent: an event to track, named by its token.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }
    }
}
