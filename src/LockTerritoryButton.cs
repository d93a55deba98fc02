/*
 * Handles clicks on a territory lock, either claiming a wild area or buying a higher difficulty
 * for an existing area. For a wild area it checks the creation state and the territory's
 * availability, then creates the area and plays the unlock animation. For a difficulty it checks
 * both currencies, pushes daily quest counters and bumps the area's decorations. It then pays
 * either through a server purchase for difficulties 3 and 4 or locally with soft money, and both
 * routes end in FinishPurchase. When funds fall short the price flashes red, and from difficulty 3
 * a currency-pack popup is offered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockTerritoryButton : MonoBehaviour
{
    public AreaBehavior Area;

    public TerritoryInfos Info;
    public WildArea Wild;

    /// <summary>
    /// Shared by all instances and built on first use: it runs from 0 to 1 with keys at 1.5, 0.9,
    /// 1.25 and 0.95 in between.
    /// </summary>
    private static AnimationCurve s_curveAnimation;

    private GameObject m_OpenShopButton;

    private void OnClick()
    {
        // Disabled at once to block repeated clicks; in this method only the insufficient-funds
        // path turns it back on.
        collider.enabled = false;

        if (Wild != null)
        {
            SelectNewTerritory();
        }
        else if (Info != null)
        {
            if (CanBuyDifficulty() == false)
            {
                collider.enabled = true;
                AudioController.Play("Gui_Wrong_Gen");
                if (Info.Difficulty >= 3)
                    OpenShopPopup();
                return;
            }

            // Difficulty 3 or higher counts toward M2024, difficulty 4 or higher also counts
            // toward M3020, and every purchase counts toward M1045.
            if(Info.Difficulty >= 3)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2024", 1);
            }
            if(Info.Difficulty >= 4)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M3020", 1);
            }
            DailyQuestSingleton.Instance.PushDailyQuest("M1045", 1);

			Transform tfDecorations = Area.transform.Find("Decorations");
			for (int i = 0; i < tfDecorations.childCount; i++)
			{
				GameObject go = tfDecorations.GetChild(i).gameObject;
                Vector3 scale = go.transform.localScale;

                if (s_curveAnimation == null)
                {
                    s_curveAnimation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                    s_curveAnimation.AddKey(0.3f, 1.5f);
                    s_curveAnimation.AddKey(0.5f, 0.9f);
                    s_curveAnimation.AddKey(0.7f, 1.25f);
                    s_curveAnimation.AddKey(0.9f, 0.95f);
                }

                // Each decoration child bumps for 0.8 along the shared curve, using 0.75 of its
                // current y scale.
                ChooseTerritoryFeedback.DecorationBumpScale(go, .8f, go.transform.localScale.y * 0.75f, go.GetComponent<UISprite>() != null, s_curveAnimation);
			}

            // Difficulties 3 and 4 are bought as shop items through the server. Any other
            // difficulty deducts MoneyCost locally and finishes at once.
            int idShopItemToBuy = -1;

            if (Info.Difficulty == 3)
            {
                idShopItemToBuy = 7862;
            }
            else if (Info.Difficulty == 4)
            {
                idShopItemToBuy = 7863;
            }

            if(idShopItemToBuy > 0)
            {
                NetworkWrapper.Instance.Buy(new List<int>() { idShopItemToBuy }, BuyReceived);
            }
            else
            {
                LevelCreation.Instance.ModifyPlayerMoney(-Info.MoneyCost, true, true);
                FinishPurchase();
            }
        }
    }

    private void OpenShopPopup()
    {
        m_OpenShopButton = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        m_OpenShopButton.name = "OpenShopCurrencyPack";
        m_OpenShopButton.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null, true);

        m_OpenShopButton.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
        m_OpenShopButton.GetComponent<OpenShopCurencyPage>().ValidateAction = OnShopCall;
    }

    public void OnShopCall()
    {
        DisabledManager.Instance.DisableObject("Root_Front");
        m_OpenShopButton.GetComponent<OpenShopCurencyPage>().OnOpenShop(InitialAction);
        // The popup is destroyed two frames after OnOpenShop is called.
        StartCoroutine(DestroyPopupCoroutine());
    }

    void InitialAction(ShopRootUI root)
    {
        // Once the shop root is ready, shows its grey overlay and stops the creation camera
        // updater.
        root.Grey.GetComponent<UISprite>().enabled =  true;

        CreationCameraUpdater.DisableCamera = true;
    }

    IEnumerator DestroyPopupCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        this.DestroyShopPopup();
    }

    public void DestroyShopPopup()
    {
        // Both objects are found by name; OpenShopPopup renames its instance so that this lookup
        // matches.
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    private void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        // On an error, retries are cancelled and nothing else happens, so the collider stays
        // disabled.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            return;
        }
        DifficultyCoroutineAfterBuy();
    }
    private void DifficultyCoroutineAfterBuy()
    {
        // After the server purchase, the hard-currency cost is deducted locally before the unlock.
        LevelCreation.Instance.ModifyPlayerHardMoney(-Info.StrongMoneyCost, true);
        FinishPurchase();
    }

    private void FinishPurchase()
    {
        // Records the unlock on the player, plays the buy sound and notifies LevelCreation that
        // the difficulty is unlocked.
        GameTools.Player.UnlockNewTerritory(Area.AreaId, Info.Difficulty);
        AudioController.Play("Gui_Shop_Buy");
        LevelCreation.Instance.StartCoroutine(RemoveButton());
        LevelCreation.Instance.OnDifficultyUnlocked(Area, Info, false);
    }

    private IEnumerator RemoveButton()
    {
        yield return new WaitForSeconds(0.5f);
    }

    private void SelectNewTerritory()
    {
        TerritoryChoice choice = TerritoriesManager.Instance.GetTerritoryChoice(Wild.AreaId);
        // All four conditions must hold; otherwise the click does nothing and the collider stays
        // disabled.
        if (LevelCreation.Instance != null && LevelCreation.Instance.State == LevelCreation.LevelCreationState.ChooseTerritory && choice.Available && LevelCreation.Instance.WaitingAreaExtension)
        {
            LevelCreation.Instance.State = LevelCreation.LevelCreationState.ValidateTerritory;

            // The new area starts at the territory's lowest level, which is also reported to
            // analytics.
            int lowestLevel = TerritoriesManager.Instance.GetLowestLevel(Wild.AreaId);

            Analytics.Instance.TerritoryObtained(Wild.AreaId, lowestLevel);

            AreaBehavior area = MacroLevelCommon.Instance.CreateArea(Wild.AreaId, lowestLevel, false);

            LevelCreation.Instance.TerritoryUnlockedAnimation(Wild, area);
            AudioController.Play("Gui_Area_Unlock");
        }
    }

    private bool CanBuyDifficulty()
    {
        // Each currency is checked only when its cost is positive. For example, StrongMoneyCost 0,
        // MoneyCost 500 and Money 300 fail on soft money.
        if (Info.StrongMoneyCost > 0 && GameTools.Player.HardCurrency < Info.StrongMoneyCost)
        {
            OnCantBuyDifficulty();
            return false;
        }

        if (Info.MoneyCost > 0 && GameTools.Player.Money < Info.MoneyCost)
        {
            OnCantBuyDifficulty();
            return false;
        }

        return true;
    }

    private void OnCantBuyDifficulty()
    {
        Debug.LogError("you don't have enough money");

        // Turns the sibling TerritoryPrice label red, then tweens it back to white over 0.3
        // seconds.
        UILabel costLabel = transform.parent.Find("TerritoryPrice").GetComponentInChildren<UILabel>();

        Color initColor = Color.white;
        costLabel.color = Color.red;

        TweenColor.Begin(costLabel.gameObject, 0.3f, initColor);
    }
}
