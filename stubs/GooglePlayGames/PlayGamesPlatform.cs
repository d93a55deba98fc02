// Stand-in for the Google Play Games plugin for Unity (sign-in service): PlayGamesPlatform and PlayGamesLocalUser. The user is never authenticated; Authenticate and every report answer false.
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

    /// <summary>The signed-out player: empty ids and tokens, no picture, no friends.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated
        {
            get { return false; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public string idToken
        {
            get { return string.Empty; }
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

        /// <summary>Sign-in always fails: the callback gets false at once.</summary>
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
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
