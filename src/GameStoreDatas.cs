/// <summary>
/// Holds the result of one attack: whether it was won, the attacker and defender IDs, two JSON
/// payloads, a destructions string and the rating offset for each side. The constructor copies each
/// argument into its field.
/// </summary>
public class GameStoreDatas
{
    public GameStoreDatas(bool win, int attackerID, int defenderID, SimpleJSON.JSONNode infos, string destructions, int offsetEloAttaquer, int offsetEloDefender, SimpleJSON.JSONNode datas)
    {
        Win = win;
        AttackerID = attackerID;
        DefenderID = defenderID; ;
        Infos = infos;
        Datas = datas;
        Destructions = destructions;
        OffsetEloAttaquer = offsetEloAttaquer;
        OffsetEloDefender = offsetEloDefender;
    }

    public bool Win;
    public int AttackerID;
    public int DefenderID;
    public SimpleJSON.JSONNode Infos;
    public SimpleJSON.JSONNode Datas;
    public string Destructions;
    public int OffsetEloAttaquer;
    public int OffsetEloDefender;
}
