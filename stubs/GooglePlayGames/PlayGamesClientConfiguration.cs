// Stand-in for the Google Play Games plugin for Unity (sign-in service): PlayGamesClientConfiguration and its Builder, holding the options set.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(bool enableSavedGames)
        {
            EnableSavedGames = enableSavedGames;
        }

        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool m_enableSavedGames;

            public Builder EnableSavedGames()
            {
                m_enableSavedGames = true;
                return this;
            }

            public Builder RequestIdToken()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(m_enableSavedGames);
            }
        }
    }
}
