/*
 * Moves from the collection screen to the shop's booster page. OnShopCall removes any open shop
 * popups, hides the front menu and switches the level to the shop. A tenth of a second later, it
 * asks the shop's open button to open BoosterGrid. If the shop does not open, the flow returns to
 * the collection; otherwise a CollectionShopListener is attached to the shop root and a fake
 * screen fade runs.
 */
using UnityEngine;
using System.Collections;

public class CollectionToShop : MonoBehaviour
{
	public void Awake()
	{
		// Starts transparent; CollectionRoot fades this panel in and out.
		gameObject.GetComponent<UIPanel>().alpha = 0;
	}
	
	public void OpenShopPopup()
	{
		OnShopCall();
	}

	public void DestroyShopPopup()
	{
		Destroy(GameObject.Find("Popup"));
		Destroy(GameObject.Find("OpenShopCurrencyPack"));
	}

	IEnumerator ShopCallCoroutine()
	{
		yield return new WaitForSeconds(0.1f);
		GameObject shopRoot = GameObject.Find("ShopRoot");
		OpenShopButton openShopButton = shopRoot.GetComponent<MenuDisableOtherTask>().ShopButton;
		openShopButton.PageToOpen = "BoosterGrid";
		bool bOpen = openShopButton.TryOpenShop();
		if (!bOpen)
		{
			LevelCreation.Instance.ShopToCollection();
		}
		else
		{
			shopRoot.AddComponent<CollectionShopListener>();
			DisabledManager.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenOutEnumerator());
		}
	}

	public void OnShopCall()
	{
		DestroyShopPopup();
        LevelCreation.Instance.OnHideFrontMenu();
		LevelCreation.Instance.CollectionToShop();
		// Started on LevelCreation.Instance, so the coroutine does not depend on this object
		// staying active.
		LevelCreation.Instance.StartCoroutine(ShopCallCoroutine());
	}

    public void PlayOpenSound()
    {
        AudioController.Play("Gui_Booster_UI_Cards_Out");
    }

    public void PlayCloseSound()
    {
        AudioController.Play("Gui_Booster_UI_Cards_In");
    }
}
