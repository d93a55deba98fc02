/*
 * When the shop page closes, this re-enables the front and mercenary UI objects and lets the
 * creation camera update again.
 */
using UnityEngine;

public class MercenaryShopListener : ShopCurrencyPageListener
{
    public override void OnClose()
    {
        DisabledManager.Instance.EnabledObject("Root_Front");
        DisabledManager.Instance.EnabledObject("Mercs");
        CreationCameraUpdater.DisableCamera = false;
    }
}
