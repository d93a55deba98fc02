/// <summary>
/// State of the boss of the day, as the server sends it (NetworkPlayer.BossOfTheDayState).
/// </summary>
public enum BossChallengeState
{
    Available = 0,
    Retry = 1,
    Closed = 2
}
