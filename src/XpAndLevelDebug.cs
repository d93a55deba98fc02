/// <summary>
/// Debug cheat of the option menu: gives the player money and gold (hard currency) and saves them.
/// </summary>
public class XpAndLevelDebug
{
    public const int CheatMoney = 10000;
    public const int CheatGold = 1000;

    public void CheatMoneyGold()
    {
        NetworkPlayer player = GameTools.Player;
        if (player == null)
        {
            return;
        }

        player.Money.AddValue(CheatMoney);
        player.HardCurrency += CheatGold;
        NetworkWrapper.Instance.UpdatePlayerMoney((int)player.Money);
        NetworkWrapper.Instance.UpdatePlayer(null, new System.Collections.Generic.KeyValuePair<string, object>("hard_currency", player.HardCurrency));
    }
}
