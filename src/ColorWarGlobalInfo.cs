/*
 * Drives the colour-war info panel's tabbed view. ReadLinks wires the container found among Links
 * to this panel and to its panel button, then passes this object to the container's
 * InfoPanelReady. Each public Show method switches tabs through ShowPanel. ShowPanel hides the
 * previous tab, lowers its header, raises the new one, creates the tab content on first use and
 * fades in the title and subtitle. The four ranking tabs first reload their ladders from the
 * container and then fill the tab's ranking panel, so ShowPanel must run before Populate.
 * m_currentTab carries the visible tab between calls.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.SocialPlatforms;

public class ColorWarGlobalInfo : GameObjectLinkContainer
{
    public ColorWarTab TabStatistics;
    public ColorWarTab TabResults;
    public ColorWarTab TabDiary;
    public ColorWarTab TabBestGeneral;
    public ColorWarTab TabBestAttacker;
    public ColorWarTab TabBestDefense;
    public ColorWarTab TabBestScorer;

    public UILabel Label;
    public UILabel Subtitle;

    public GameObject Container;
    public ColorWarPanelButton PanelButton;

    private ColorWarTab m_currentTab = null;
    
    private JSONArray m_bestAttackerEntries;
    private JSONArray m_bestDefenserEntries;
    private JSONArray m_bestScoreurEntries;
    private JSONArray m_bestGeneralEntries;

    private JSONNode m_me;



    /// <summary>
    /// Container must end up non-null, either from a link named ColorWarContainer or set
    /// beforehand, because it is used after the loop; with several matching links the last one
    /// wins.
    /// </summary>
    public override void ReadLinks()
    {
        foreach (GameObjectLink link in Links)
        {
            if (link.Name == "ColorWarContainer")
            {
                Container = link.GameObject;
                PanelButton.Container = Container.GetComponent<ColorwarContainer>();
            }
        }

        Container.GetComponent<ColorwarContainer>().InfoPanelReady(gameObject);
    }

    /// <summary>
    /// Re-read on every ranking tab switch so each panel shows the container's current ladders;
    /// "me" holds the player's own current value, rank and tick for each ladder.
    /// </summary>
    private void ReadRankings()
    {
        m_bestAttackerEntries = Container.GetComponent<ColorwarContainer>().Ladders["attackers"].AsArray;
        m_bestDefenserEntries = Container.GetComponent<ColorwarContainer>().Ladders["defenders"].AsArray;
        m_bestScoreurEntries = Container.GetComponent<ColorwarContainer>().Ladders["scorers"].AsArray;
        m_bestGeneralEntries = Container.GetComponent<ColorwarContainer>().Ladders["generals"].AsArray;

        m_me = Container.GetComponent<ColorwarContainer>().Ladders["me"];
    }
    
    /// <summary>
    /// Opens silently on the statistics tab; m_currentTab is still null here, so there is no
    /// previous tab to restore.
    /// </summary>
    private void Awake()
    {
        ShowColorWarStatisticsNoSound();
    }

    public void ShowColorWarDiary()
    {
        ShowPanel(TabDiary, true);
    }

    public void ShowColorWarBestGeneral()
    {
        ReadRankings();
        ShowPanel(TabBestGeneral, true);

        // Populate must follow ShowPanel, which creates CurrentContent on first display. The
        // general ladder passes 0 as both the player's value and tick value, so the player is
        // never inserted into the list; a positive general_rank is then shown as is in the outside
        // row.
        TabBestGeneral.CurrentContent.GetComponentInChildren<ColorWarRankingPanel>().Populate(this.m_bestGeneralEntries, "Picto_Stat_0005", 0, m_me["general_rank"].AsInt, 0);
    }


	public void ShowColorWarBestAttacker ()
	{
        ReadRankings();
		ShowPanel(TabBestAttacker, true) ;
        TabBestAttacker.CurrentContent.GetComponentInChildren<ColorWarRankingPanel>().Populate(this.m_bestAttackerEntries, "Picto_Stat_0003", m_me["attacker_current"].AsInt, m_me["attacker_rank"].AsInt, m_me["attacker_tick"].AsInt);
	}


	public void ShowColorWarBestDefenser ()
	{
        ReadRankings();
		ShowPanel(TabBestDefense, true) ;
        TabBestDefense.CurrentContent.GetComponentInChildren<ColorWarRankingPanel>().Populate(this.m_bestDefenserEntries, "Picto_Stat_0004", m_me["defender_current"].AsInt, m_me["defender_rank"].AsInt, m_me["defender_tick"].AsInt);
	}


	public void ShowColorWarBestScorer ()
	{
        ReadRankings();
        ShowPanel(TabBestScorer, true);
        TabBestScorer.CurrentContent.GetComponentInChildren<ColorWarRankingPanel>().Populate(this.m_bestScoreurEntries, "Picto_Stat_0002", m_me["scorer_current"].AsInt, m_me["scorer_rank"].AsInt, m_me["scorer_tick"].AsInt);
	}


	public void ShowColorWarResults ()
	{
		ShowPanel(TabResults, true);
	}

    public void ShowColorWarResultsnoSound()
    {
        ShowPanel(TabResults, false);
        // Cleared after ShowPanel has set it from the tab, and cleared even when the tab was
        // already visible and ShowPanel returned early.
        Subtitle.text = string.Empty;
    }

	public void ShowColorWarStatistics ()
	{
		ShowPanel(TabStatistics, true);
    }

    public void ShowColorWarStatisticsNoSound()
    {
        ShowPanel(TabStatistics, false);
    }


    private void ShowPanel(ColorWarTab tabToShow, bool playSound)
    {
        // Reselecting the visible tab does nothing, so no sound, tween or content reset repeats.
        if (tabToShow.gameObject.activeSelf)
        {
            return;
        }

        // reset
        tabToShow.gameObject.SetActive(true);
        if (tabToShow.Gradient != null)
        {
            tabToShow.Gradient.enabled = false;
        }

        if (tabToShow.SpriteTabBG != null)
        {
            tabToShow.SpriteTabBG.color = Color.white;
        }

        // The old tab is hidden, along with the content parented to it, its gradient restored, its
        // header tweened down to y 297 over 0.1 s and tinted light grey; the new header then rises
        // to y 302.
        if (m_currentTab != null)
        {
            // move old tab spot down
            m_currentTab.gameObject.SetActive(false);
            m_currentTab.Gradient.enabled = true;
            TweenPosition.Begin(m_currentTab.SpriteTabBG.gameObject, 0.1f,
                                    new Vector3(m_currentTab.SpriteTabBG.transform.localPosition.x, 297, m_currentTab.SpriteTabBG.transform.localPosition.z));
            m_currentTab.SpriteTabBG.color = new Color(0.9f, 0.9f, 0.9f);
        }
        m_currentTab = tabToShow;

        // move up current tab
        TweenPosition.Begin(m_currentTab.SpriteTabBG.gameObject, 0.1f,
                                new Vector3(m_currentTab.SpriteTabBG.transform.localPosition.x, 302, m_currentTab.SpriteTabBG.transform.localPosition.z));

        // play switch tab sound
        if (playSound)
        {
            AudioController.Play ("Gui_TechTree_Slot_Focus") ;
        }
        
        // Content is instantiated once per tab and parented under it with NGUI; later visits only
        // reactivate that instance, which keeps whatever Populate last put in it.
        if (m_currentTab.CurrentContent == null)
        {
            m_currentTab.CurrentContent = Instantiate(m_currentTab.PrefabContent, m_currentTab.transform.position, Quaternion.identity) as GameObject;
            m_currentTab.CurrentContent.SetParentNGUI(m_currentTab.gameObject);
        }
        else
        {
            m_currentTab.CurrentContent.SetActive(true);
        }

        Label.text = m_currentTab.LabelName;
        Subtitle.text = m_currentTab.SubtitleName;
        // play animations
        Label.alpha = 0;
        Subtitle.alpha = 0;
        // Both labels, set transparent just above, fade to full opacity over 0.4 s on every
        // switch.
        TweenAlpha.Begin(Label.gameObject, 0.4f, 1);
        TweenAlpha.Begin(Subtitle.gameObject, 0.4f, 1);

    }

    internal void ShowPanel()
    {
    }
}
