// Stand-in for the Adjust SDK (analytics): Adjust and AdjustEvent. Events are accepted and sent nowhere.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
        }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }
}
