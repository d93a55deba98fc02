/*
 * Posts the player's Elo to a Google Play Games leaderboard and does nothing with the success
 * flag.
 */
using System;
using UnityEngine;

public class TWGooglePlayGamesLeaderboard : ISocialFeaturProvider {
    private const String LeaderBoardId = "LEADERBOARD_ID_PLACEHOLDER";

    public void SendScore() {
        GPGManager.PostScoreToLeaderBoard(GameTools.Player.Elo, LeaderBoardId, ScoreSended);
    }

    private static void ScoreSended(bool success) {
    }
}
