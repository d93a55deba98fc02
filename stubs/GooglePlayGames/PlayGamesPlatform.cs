// Stand-in for the Google Play Games plugin for Unity (sign-in service): PlayGamesPlatform and PlayGamesLocalUser. Authenticate answers false, unless a test's own call (TestOnlySignInAs) names the player who signs in; every report answers false.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform s_instance;

        private readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform made by InitializeInstance, or one with the default configuration.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return s_instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public ILocalUser localUser
        {
            get { return m_localUser; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_instance = new PlayGamesPlatform(configuration);
        }

        public void SignOut()
        {
            PlayGamesLocalUser.s_id = null;
        }

        /// <summary>Test only: the sign-ins that follow authenticate this player (null: they fail again).</summary>
        public static void TestOnlySignInAs(string id)
        {
            PlayGamesLocalUser.s_account = id;
            PlayGamesLocalUser.s_id = null;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Fail(callback);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Fail(callback);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Fail(callback);
        }

        public void ShowLeaderboardUI()
        {
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
        }

        public void ShowAchievementsUI()
        {
        }

        private static void Fail(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>The player, signed out (empty ids and tokens) until a sign-in a test allowed; no picture, no friends.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        internal static string s_account;
        internal static string s_id;

        public bool authenticated
        {
            get { return s_id != null; }
        }

        public string id
        {
            get { return s_id ?? string.Empty; }
        }

        /// <summary>The player's id: the server stand-in takes a token for the id it stands for.</summary>
        public string idToken
        {
            get { return s_id ?? string.Empty; }
        }

        public string accessToken
        {
            get { return string.Empty; }
        }

        public string Email
        {
            get { return string.Empty; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        /// <summary>Sign-in fails (the callback gets false at once), unless a test named who signs in.</summary>
        public void Authenticate(Action<bool> callback)
        {
            s_id = s_account;
            if (callback != null)
            {
                callback(s_id != null);
            }
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
