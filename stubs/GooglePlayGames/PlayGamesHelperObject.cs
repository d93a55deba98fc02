// Stand-in for the Google Play Games plugin for Unity (sign-in service): PlayGamesHelperObject.RunOnGameThread.
using System;

namespace GooglePlayGames.OurUtils
{
    public static class PlayGamesHelperObject
    {
        /// <summary>Everything here already runs on the game thread, so the action runs at once.</summary>
        public static void RunOnGameThread(Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
