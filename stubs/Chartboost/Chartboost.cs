// Stand-in for the Chartboost SDK (ads): Chartboost and CBLocation. No ad is ever available or shown.
namespace ChartboostSDK
{
    /// <summary>A named place in the game where an ad may be shown.</summary>
    public class CBLocation
    {
        public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");

        private readonly string m_name;

        private CBLocation(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    public static class Chartboost
    {
        /// <summary>Always false: no interstitial is ever cached.</summary>
        public static bool hasInterstitial(CBLocation location)
        {
            return false;
        }

        /// <summary>Accepted; nothing is ever downloaded.</summary>
        public static void cacheInterstitial(CBLocation location)
        {
        }

        /// <summary>Accepted; nothing is shown.</summary>
        public static void showInterstitial(CBLocation location)
        {
        }
    }
}
