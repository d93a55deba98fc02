/*
 * Fills a player's fame widgets: the medal sprites, the title sprite, and the name shown on gold
 * or platinum label groups. It keeps the references passed to its constructor, and each Initialise
 * method sets one part independently of the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class FameUiController
{
    private List<UISprite> m_medals;
    private UILabel m_titleLabel;
    private UISprite m_titleSprite;

    private GameObject m_goldSprites;
    private GameObject m_platiniumSprites;

    /// <summary>
    /// When false, the widgets show the player's own profile, and medals missing from
    /// CollectionManager are hidden and unpinned.
    /// </summary>
    public bool OpponentFame = true;

	public FameUiController(List<UISprite> medals, UILabel titleLabel, UISprite titleSprite, GameObject GoldSprites, GameObject PlatiniumRoot)
	{
		m_medals = medals;
		m_titleLabel = titleLabel;
		m_titleSprite = titleSprite;
        m_goldSprites = GoldSprites;
        m_platiniumSprites = PlatiniumRoot;

	}

	public void InitialiseMedal(List<int> medals)
	{
        // Slot k shows medals[k] as the sprite medal_<id>. Slots past the end of the list, slots
        // given a null list, and id -1 are hidden. Example: 3 slots and the list {5} show medal_5
        // and hide the other two.
        for (int k = 0; k < m_medals.Count; k++)
        {
            int medalID = -1;

            if (medals != null)
            {
                if (medals.Count > k)
                    medalID = medals[k];
            }

            bool emptyMedalNotOEnemy = !OpponentFame && !CollectionManager.HasItem(medalID);

            if (medalID != -1 && !emptyMedalNotOEnemy)
            {
                m_medals[k].spriteName = "medal_" + medalID;
                m_medals[k].gameObject.SetActive(true);
            }
            else
            {
                // For the player's own profile, a pinned medal that is not in the collection is
                // also depinned from the player.
                if (medalID != -1 && !CollectionManager.HasItem(medalID) && !OpponentFame)
                    GameTools.Player.DepinMedal(medalID);

                m_medals[k].gameObject.SetActive(false);
            }
        }
	}

	public void InitialiseTitle(int titleID)
	{
        // Title 0 hides the sprite. An unknown title leaves the sprite visible with its previous
        // sprite name.
        if (titleID == 0)
            m_titleSprite.gameObject.SetActive(false);
        else
        {
            m_titleSprite.gameObject.SetActive(true);

            TitlesManager.TitleInfos title = TitlesManager.Instance.GetTitle(titleID);

            if (title == null)
                return;

            m_titleSprite.spriteName = "Title_" + titleID;
        }
	}

    public void InitialiseName(string name, bool setGold, bool setPlatinium)
    {
        // Platinum takes precedence: the gold group shows only when platinum is off. Both groups
        // receive the name either way.
        m_goldSprites.SetActive(setGold && !setPlatinium);

        foreach (UILabel label in m_goldSprites.GetComponentsInChildren<UILabel>())
        {
            label.text = name;
        }

        m_platiniumSprites.SetActive(setPlatinium);

        foreach (UILabel label in m_platiniumSprites.GetComponentsInChildren<UILabel>())
        {
            label.text = name;
        }
    }
}
