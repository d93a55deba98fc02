using UnityEngine;

/// <summary>
/// Registry of the teams: team 0 is the player, every other team number is an enemy. Enemy team n
/// uses EnemyInformations[n - 1] (teams beyond the list use the current enemy team). The player's
/// two alternatives (0 attack, 1 mercenaries) are picked from PlayerInformations by
/// SetPlayerIndexInfos. Missing data is filled with default statistics.
/// </summary>
public class TeamInformations : MonoBehaviour
{
    public const int TeamPlayer = 0;

    private static TeamInformations s_instance;

    public TeamInformation[] PlayerInformations;
    public TeamInformation[] EnemyInformations;
    public Texture[] Logos;

    /// <summary>
    /// Team number given to newly spawned enemy squads.
    /// </summary>
    public int CurrentEnemyTeam = 1;

    private TeamInformation[] m_playerAlternatives;

    /// <summary>
    /// The scene's registry, or a new one with default statistics when the scene has none.
    /// </summary>
    public static TeamInformations Instance
    {
        get
        {
            if (s_instance == null)
            {
                new GameObject("TeamInformations").AddComponent<TeamInformations>();
            }
            return s_instance;
        }
    }

    private void Awake()
    {
        s_instance = this;
        if (PlayerInformations == null || PlayerInformations.Length == 0)
        {
            PlayerInformations = new TeamInformation[] { new TeamInformation { Name = "Player" } };
        }
        if (EnemyInformations == null || EnemyInformations.Length == 0)
        {
            EnemyInformations = new TeamInformation[]
            {
                new TeamInformation { Name = "Enemy" },
                new TeamInformation { Name = "BlackSquad" },
                new TeamInformation { Name = "Trackers" }
            };
        }
        if (Logos == null)
        {
            Logos = new Texture[0];
        }
        SetPlayerIndexInfos(0, 0);
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Picks the player's statistics: PlayerInformations[infosId] for attacking squads (alternative
    /// 0) and PlayerInformations[infosIdDefense] for mercenary squads (alternative 1). Indexes past
    /// the list use its last entry.
    /// </summary>
    public void SetPlayerIndexInfos(int infosIdDefense, int infosId)
    {
        TeamInformation attack = new TeamInformation(PlayerInformations[ClampIndex(infosId, PlayerInformations.Length)]);
        attack.AlternativeIndex = 0;
        TeamInformation defense = new TeamInformation(PlayerInformations[ClampIndex(infosIdDefense, PlayerInformations.Length)]);
        defense.AlternativeIndex = 1;
        m_playerAlternatives = new TeamInformation[] { attack, defense };
    }

    /// <summary>
    /// The statistics shared by the squads of team with the given alternative. The same object is
    /// returned until the player's statistics are picked again.
    /// </summary>
    public TeamInformation GetInformation(int team, int alternativeIndex)
    {
        if (team == TeamPlayer)
        {
            return m_playerAlternatives[ClampIndex(alternativeIndex, m_playerAlternatives.Length)];
        }
        int index = team - 1;
        if (index < 0 || index >= EnemyInformations.Length)
        {
            index = ClampIndex(CurrentEnemyTeam - 1, EnemyInformations.Length);
        }
        return EnemyInformations[index];
    }

    /// <summary>
    /// Team number of the enemy team named name, or -1.
    /// </summary>
    public int GetEnemyIndex(string name)
    {
        for (int i = 0; i < EnemyInformations.Length; i++)
        {
            if (EnemyInformations[i].Name == name)
            {
                return i + 1;
            }
        }
        return -1;
    }

    public TeamInformation GetEnemyByName(string name)
    {
        int team = GetEnemyIndex(name);
        return team < 0 ? null : EnemyInformations[team - 1];
    }

    /// <summary>
    /// The player fights every other team; enemy teams do not fight each other.
    /// </summary>
    public bool IsEnemyTeam(int team, int otherTeam)
    {
        return (team == TeamPlayer) != (otherTeam == TeamPlayer);
    }

    public Color GetColorFromTeam(int team)
    {
        return team == TeamPlayer ? GameTools.PlayerColor : GameTools.EnemyColor;
    }

    private static int ClampIndex(int index, int length)
    {
        return Mathf.Clamp(index, 0, length - 1);
    }
}
