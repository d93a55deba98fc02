/*
 * Handles one league plate on the ranking screen. A click is ignored if it comes less than two
 * real-time seconds after TimerRankingOpen. Otherwise the plate deselects its siblings, raises its
 * own sprite and shows its outline. It then asks LevelCreation for a league ranking when LeagueID
 * is zero or more, or for the friends ranking when LeagueID is negative. Start caches the sprite
 * and outline that SelectPlate and OnUselect use.
 */
using UnityEngine;

public class PlateButton : MonoBehaviour
{
	public PlateButton Plate1;
	public PlateButton Plate2;
	public PlateButton Plate3;
	public PlateButton Plate4;
	public PlateButton Plate5;
	public int LeagueID;
	public static float TimerRankingOpen;

	public GameObject Indicator;

	UISprite m_myPlate;
	GameObject m_outline;

	public void Start()
	{
		m_myPlate = GetComponent<UISprite>();
		m_outline = transform.FindChild("outline_BG").gameObject;
	}

	public void ForceSelectMap()
	{
		SelectPlate();
	}

	public void OnClic()
	{
		if (Time.realtimeSinceStartup - TimerRankingOpen < 2f)
			return;

		SelectPlate();
		AudioController.Play("Gui_TechTree_Slot_Focus");
	}

	void SelectPlate()
	{
		// Each check skips the slot that matches this plate's LeagueID. For LeagueID 2, Plate3 is
		// skipped and Plate1, Plate2, Plate4 and Plate5 are deselected.
		if (LeagueID != 0)
		{
			Plate1.OnUselect();
		}
		if (LeagueID != 1)
		{
			Plate2.OnUselect();
		}
		if (LeagueID != 2)
		{
			Plate3.OnUselect();
		}
		if (LeagueID != 3)
		{
			Plate4.OnUselect();
		}
		if (LeagueID != 4)
		{
			Plate5.OnUselect();
		}

		// Depth 98 here against 95 in OnUselect draws the selected plate above the others.
		m_myPlate.depth = 98;
		m_outline.SetActive(true);

        if (LeagueID >= 0)
        {
            //Disable the fetch friend invite label
            RankingPanelController rankingpanelController = GameObject.Find("RankingTweenPanel").GetComponent<RankingPanelController>();
            rankingpanelController.ShowInviteFriends = false;
            StartCoroutine(LevelCreation.Instance.AskLeagueRanking(LeagueID));
        }
        else
        {
            LevelCreation.Instance.ShowFriendsRanking(LeagueID);
        }
	}

    public void HidePastille()
    {
        if (Indicator != null)
        {
            Indicator.SetActive(GameTools.Player.PlayerLeagueID == LeagueID);
            Indicator.GetComponent<UISprite>().color = GameTools.PlayerColor;
        }
    }

	public void OnUselect()
	{
		// The sprite is null until Start has run, so a plate that has not started yet is left
		// untouched.
		if (m_myPlate == null)
			return;
		m_myPlate.depth = 95;
		m_outline.SetActive(false);

        if (Indicator != null)
        {
            Indicator.SetActive(GameTools.Player.PlayerLeagueID == LeagueID);
        }

	}
}
