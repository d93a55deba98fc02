/*
 * When the shop page closes with no boosters left, this shows the placeholder texture and moves to
 * the collection or workshop screen. Otherwise it re-enables the front UI. Either way the listener
 * destroys itself.
 */
using UnityEngine;


public class CollectionShopListener : ShopCurrencyPageListener
{
    /// <summary>
    /// Used only when no boosters remain: true goes to the collection screen, false to the
    /// workshop.
    /// </summary>
    public bool ToCollection = true;

    public override void OnClose()
    {
        GameObject boosterMacroManager = GameObject.FindGameObjectWithTag("BoosterMacroManager");
        if (boosterMacroManager.GetComponent<BoosterArea>().BoosterCount() == 0)
        {
            UITexture tex = GameObject.Find("FakeTexture").GetComponent<UITexture>();
            tex.alpha = 1.0f;
            tex.enabled = true;
            if (ToCollection)
                LevelCreation.Instance.ShopToCollection();
            else
                LevelCreation.Instance.ShopToWorkshop();
            Destroy(this);
        }
        else
        {
            Destroy(this);
            DisabledManager.Instance.EnabledObject("FrontUI");
        }
    }
}
