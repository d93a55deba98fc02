/*
 * Bump-animates the buy button, waits for the bump to finish, then sends the click to the parent
 * CollectionRoot. For item ID "13", when the player already holds two gatling cards, it shows a
 * special popup. Otherwise it runs the shop flow, but only if ItemParent.CheckMoneyAmong passes.
 * SetButtonState hides the buy sprites once the item is complete and refreshes their label from
 * ItemParent.
 */
using UnityEngine;
using System.Collections;

public class BuyCardButton : MonoBehaviour
{
    public GameObject	BuySprites;
    public GameObject	Feedback;
    public CollectionBoard	ItemParent;
    public UISprite		SpritePrism;
    private bool		m_completed;

    public void			ButtonClic()
    {
        GenericTool.TweenBumpBounce(gameObject);

        StartCoroutine(ClicBuyCoroutine());
    }

    private IEnumerator ClicBuyCoroutine()
    {
        // The wait equals PlayerSettings.BumpTime, so the action starts after the bump tween.
        yield return new WaitForSeconds(PlayerSettings.BumpTime);

        if (ItemParent.Item.ID == "13" && GameTools.Player != null && GameTools.Player.Collection.GetGatlingCardCount() == 2)
        {
            GetComponentInParent<CollectionRoot>().SimulateGatlingPopup(ItemParent);
        }
        else if (ItemParent.CheckMoneyAmong())
        {
            GetComponentInParent<CollectionRoot>().PlayShop(ItemParent);
        }
    }

    public void			SetButtonState(bool Complete)
    {
        m_completed				= Complete;
        BuySprites.SetActive(!Complete);

        // The label is looked up in the children of BuySprites and is only written when one
        // exists.
        if (!Complete && BuySprites.GetComponentInChildren<UILabel>() != null)
            BuySprites.GetComponentInChildren<UILabel>().text	= GetButtonText();

        m_completed				= Complete;
    }

    public string		GetButtonText()
    {
        return ItemParent.GetButtonText(m_completed);
    }

    private IEnumerator ClicEquipCoroutine()
    {
        yield return new WaitForSeconds(0.3f);

        ItemParent.ClicEquipButton();

        SetButtonState(true);
    }
}
