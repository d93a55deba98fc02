/// <summary>
/// Team numbers as SoldiersManager counts them.
/// </summary>
public static class TeamsEnum
{
    public const int Player = 0;
}
