/// <summary>
/// Texts of the colour war awards. IndexID is the id the server sends in an award's "forced" list,
/// numbered as ColorWarScene.BestPlayer.
/// </summary>
public static class BonusText
{
    public enum IndexID
    {
        BestAttacker = 1,
        BestDefender = 2,
        BestKiller = 3,
        BestPlayer = 4,
        Marshall = 5
    }
}
