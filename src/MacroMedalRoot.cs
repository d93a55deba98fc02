/*
 * Each time it is enabled, waits for either the attacked opponent or the local player to exist,
 * then builds a FameUiController over its widgets and fills in the medals, title and name. The
 * name uses gold styling when the player has the hidden Gold_Name item, and platinum styling when
 * the current title is 600.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MacroMedalRoot : MonoBehaviour 
{
    public List<UISprite> Medals;
    public UILabel TitleLabel;
    public UISprite TitleSprite;

    public GameObject GoldSprites;
    public GameObject PlatiniumSprites;

    public bool OpponnentMedal;

    private FameUiController m_fameController;

    public void OnEnable()
    {
        StartCoroutine(InitialiseMedalAndTitle());
    }

    public IEnumerator InitialiseMedalAndTitle()
    {
        NetworkPlayer playerobj = null;

        if (OpponnentMedal)
        {
            // Polls every 0.1 seconds with no time limit.
            while (LevelAttack.PlayerToAttack == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            playerobj = LevelAttack.PlayerToAttack;
        }
        else
        {

			while (GameTools.Player == null)
			{
				yield return new WaitForSeconds(0.1f);
			}
			playerobj = GameTools.Player;
        }
        m_fameController = new FameUiController(Medals, TitleLabel, TitleSprite, GoldSprites, PlatiniumSprites);

        m_fameController.OpponentFame = OpponnentMedal;
        m_fameController.InitialiseMedal(playerobj.GetAllMedals());
        m_fameController.InitialiseTitle(playerobj.CurrentTitle);
        m_fameController.InitialiseName(playerobj.Name, playerobj.HasHiddenItem("Gold_Name"), playerobj.CurrentTitle == 600);
    }
}
