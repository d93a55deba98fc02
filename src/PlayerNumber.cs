/// <summary>
/// Team number of each player.
/// </summary>
public static class PlayerNumber
{
    public const int Player1 = 0;
}
