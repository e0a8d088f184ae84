// Stand-in for the Adjust SDK's AdjustEvent: an event to track, named by its token.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
        }
    }
}
