/*
 * Drives one row of a ranking list: fills labels, colours and fame decorations from a RankingEntry
 * or raw values, shows rank movement arrows, and can switch to an invite-friends layout. Title,
 * medals and name styling go through a FameUiController created in the full Initialise, so
 * InitialiseMedal, InitialiseTitle and InitialiseName need that call first. Viewing a row fetches
 * the player over the network and, unless the version check rejects it, fades out and loads
 * LevelAttack in view-only mode. A static flag shared by all rows blocks a second fetch until the
 * first fails or is refused.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class RankingUIEntryContainer : MonoBehaviour, System.IComparable<RankingUIEntryContainer>
{
    public UILabel NameLabel;
    public UILabel EloLabel;
    public UILabel RankLabel;
    public UILabel TitleLabel;
    public UISprite TitleSprite;
    public UISprite SpriteToColor;
    public GameObject SelfOutline;
    public Color SelfColor;
    public Color OtherColor;
    public UISprite Background;
    public GameObject UpIndicator;
    public GameObject DownIndicator;
    public GameObject EqualIndicator;

    public UISprite PointSymbol;

    public List<UISprite> Medals;
    public GameObject GoldName;
    public GameObject PlatiniumName;
    public GameObject Zoom;

    public Transform TransformNormal;
    public Transform TransformInviteFriends;
    public UILabel PriceLabelInviteFriends;
    public UILabel TextInviteFriends;
    public GameObject ParentInviteFriends;
    public Collider ColliderInviteFriends;

    private string m_name;
    private int m_elo;
    private int m_colorID;
    private int m_rank;
    private int m_olderRank;

    private FameUiController m_fameController;

    /// <summary>
    /// Shared by every row: false while a fetch is pending or after a view starts loading, true
    /// again on failure or version refusal and on any row's Awake.
    /// </summary>
    private static bool s_canView = true;

    private void Awake()
    {
        s_canView = true;
    }

    /// <summary>
    /// Shows the normal layout and hides the invite one before filling data; a null entry only
    /// resets the layout.
    /// </summary>
    public void Initialise(RankingEntry rankingEntry)
    {
        if(TransformNormal != null)
        {
            TransformNormal.gameObject.SetActive(true);
        }
        if(TransformInviteFriends != null)
        {
            TransformInviteFriends.gameObject.SetActive(false);
        }
        if (Zoom != null)
        {
            Zoom.SetActive(true);
        }

        if (rankingEntry != null)
        {
            m_rank = rankingEntry.Rank;
            m_olderRank = rankingEntry.OlderRank;
            JSONNode jsonNode = rankingEntry.JsonNode;
            // Colour falls back to the local player's colour, or 0 with no player, and is
            // overridden by player_color when the entry came from JSON.
            int colorID = GameTools.Player == null ? 0 : GameTools.Player.ColorID;
            if (jsonNode != null)
            {
                colorID = jsonNode["player_color"].AsInt;
            }
            Initialise(rankingEntry.Name, rankingEntry.Elo, colorID, rankingEntry.TitleID, rankingEntry.MedalsID,rankingEntry.colorName);
        }
    }

    /// <summary>
    /// Stores name, Elo and colour, fills labels, marks the row when the name matches the local
    /// player, and builds a new fame controller on each call.
    /// </summary>
    public void Initialise(string name, int elo, int colorID,int titleID,List<int> medals,bool colorName,bool platiniumName=false)
    {
        m_colorID = colorID;
        m_name = name;
        m_elo = elo;
        NameLabel.LocalisationAvailable = false;
        NameLabel.text = m_name;
        EloLabel.text = m_elo.ToString();
        // An Elo of 0 hides the Elo label's parent object.
        if (m_elo == 0)
        {
            EloLabel.transform.parent.gameObject.SetActive(false);
        }
        SpriteToColor.color = ColorTool.GetColorFromIndex(m_colorID);

        bool isSelf = GameTools.Player != null && m_name == GameTools.Player.Name;
        SetSelfView(isSelf);

        m_fameController = new FameUiController(Medals, TitleLabel, TitleSprite, GoldName, PlatiniumName);
        m_fameController.InitialiseTitle(titleID);
        m_fameController.InitialiseMedal(medals);
        // Title ID 600 is passed as the platinum-name flag.
        m_fameController.InitialiseName(m_name, colorName,titleID==600);

        // The zoom object is hidden on the row whose name equals the local player's pseudo.
        if(m_name == GameTools.GetPlayerPseudo())
        {
            if(Zoom != null)
            {
                Zoom.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears the price, hides its parent and disables the collider so the row cannot be tapped
    /// again, swaps the text, then opens the invite flow.
    /// </summary>
    public void InviteFriend()
    {
        PriceLabelInviteFriends.text = string.Empty;
        ParentInviteFriends.SetActive(false);
        ColliderInviteFriends.enabled = false;
        TextInviteFriends.text = "FB_Friends_2";
        FacebookManager.InviteFriends();
    }

    internal void RemoveInvitFriendsHC()
    {
        ParentInviteFriends.SetActive(false);
    }

    /// <summary>
    /// Needs GameTools.Player; the price is shown with a leading plus sign.
    /// </summary>
    public void SetInviteFriends()
    {
        PriceLabelInviteFriends.text = "+" + GameTools.Player.InviteFriendsPrice.ToString();
        TransformInviteFriends.gameObject.SetActive(true);
        TransformNormal.gameObject.SetActive(false);
    }

    /// <summary>
    /// These three forwards need m_fameController, which only the full Initialise creates.
    /// </summary>
    public void InitialiseMedal(List<int> list)
    {
        m_fameController.InitialiseMedal(list);
    }

    public void InitialiseTitle(int currentTitle)
    {
        m_fameController.InitialiseTitle(currentTitle);
    }
    public void InitialiseName(string name, bool goldName, bool platinumName)
    {
        m_fameController.InitialiseName(name, goldName, platinumName);
        // Compares the name stored by Initialise, not the name argument.
        if (m_name == GameTools.GetPlayerPseudo())
        {
            Zoom.SetActive(false);
        }

    }

    public void FindParent()
    {
    }

    public void SetSelfView(bool SelfView)
    {
        if (SelfView)
        {
            SelfOutline.SetActive(true);
            SelfOutline.GetComponent<UISprite>().color = GameTools.PlayerColor;
            Background.color = SelfColor;
        }
        else
        {
            SelfOutline.SetActive(false);
            Background.color = OtherColor;
        }
    }

    /// <summary>
    /// Positive variation means the rank number fell: older 10 and rank 7 give 3, showing the up
    /// arrow with "3"; older 7 and rank 10 show the down arrow with "-3".
    /// </summary>
    public void RankVariation()
    {
        int variation = 0;
        variation = m_olderRank - m_rank;
        if(variation== 0)
        {
            UpIndicator.SetActive(false);
            DownIndicator.SetActive(false);
            EqualIndicator.SetActive(true);
        }
        else
        {
            bool up = variation > 0;
            UpIndicator.SetActive(up);
            DownIndicator.SetActive(!up);
            EqualIndicator.SetActive(false);
            if (up)
            {
                UpIndicator.GetComponentInChildren<UILabel>().text = variation.ToString();
            }
            else
            {
                DownIndicator.GetComponentInChildren<UILabel>().text = variation.ToString();
            }
        }

    }

    public int GetElo()
    {
        return m_elo;
    }

    public void SetElo(int elo)
    {
        m_elo = elo;
    }

    public string GetPlayerName()
    {
        return m_name;
    }

    public int GetRank()
    {
        return m_rank;
    }

    /// <summary>
    /// Older rank is replaced only by positive values; the default -1 keeps it.
    /// </summary>
    public void SetRank(int rank, int olderRank = -1)
    {

        if (olderRank > 0)
        {
            m_olderRank = olderRank;
        }
        m_rank = rank;
    }

    /// <summary>
    /// Only one fetch at a time across all rows; the result arrives in PlayerReceived.
    /// </summary>
    public void ViewPlayer()
    {
        if (!s_canView) return;
        s_canView = false;
        NetworkWrapper.Instance.GetPlayer(m_name, PlayerReceived);
    }

    private void PlayerReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        // Any status other than DONE re-enables viewing and stops.
        if(connectionState.Status != HttpServiceJSONCall.ConnectionStatus.DONE)
        {
            s_canView = true;
            return;
        }
        NetworkPlayer player = new NetworkPlayer(jsonNode);
        // A player whose version passes IsSuperiorVersion is not viewed; a SoftUpgrade prompt with
        // "Replay_Update" is spawned at (-5000, 5000) instead.
        if (GameTools.IsSuperiorVersion(player.GameVersion))
        {
            GameObject softUpgrade = GameObjectExtension.Instantiate("SoftUpgrade", new Vector3(-5000f, 5000f, 0f), Quaternion.identity);
            softUpgrade.GetComponent<SoftUpgrade>().SetText("Replay_Update");
            s_canView = true;
            return;
        }
        StartCoroutine(ViewPlayer(player));
    }

    /// <summary>
    /// Waits for the half-second fade to black, then sets enemy colour and view-only state before
    /// loading; s_canView stays false on this path.
    /// </summary>
    private System.Collections.IEnumerator ViewPlayer(NetworkPlayer player)
    {
        CameraFade.StartAlphaFade(Color.black, false, 0.5f);
        yield return new WaitForSeconds(0.5f);
        GameTools.EnemyColor = player.Color;
        LevelAttack.ViewOnlyMode = true;
        LevelAttack.PlayerToAttack = player;
        LoadingScreen.LoadLevel("LevelAttack");
    }

    /// <summary>
    /// Higher Elo sorts first, the same order as RankingEntry.
    /// </summary>
    public int CompareTo(RankingUIEntryContainer other)
    {
        int eloOther = other.GetElo();
        int elo = GetElo();
        return eloOther.CompareTo(elo);
    }
}
