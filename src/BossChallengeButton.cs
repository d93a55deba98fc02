/*
 * Drives the daily boss challenge button in the menu, polling the player's boss state every frame
 * to show the normal, retry or wait variant, a countdown and a tip marker. A click runs through
 * ChallengeBoss, which either shows the tip, ignores the click, starts the paid retry flow or
 * loads the boss level. The paid retry path chains CheckMoneyAmong, then the shop popup or the
 * confirmation window, then a server purchase whose callback, BuyReceived, finally runs
 * GoToChallenge. The button's collider is turned off while a flow is in progress and turned back
 * on at each exit so the button cannot be clicked twice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class BossChallengeButton : MonoBehaviour
{
    public GameObject PastilleRoot;
    public GameObject DailyBossNormalButton;
    public GameObject DailyBossRetryButton;
    public GameObject DailyBossWaitButton;
    
    public UILabel DailyBossWaitTime;
    public UILabel DailyBossRetryPriceLabel;
    
    public GameObject LockObject;

    bool m_pastileDrew = false;

    [Header("Shop")]
    public ShopValidationWindow ValidationWindowPrefab;
    private ShopValidationWindow m_validationWindow = null;


    private bool m_initialised = false;

    //	Use this for initialization
    public void Start()
    {
        PastilleRoot.SetActive(false);
    }

    /// <summary>
    /// Shows the lock overlay and turns off both the UIButton and the collider, so a locked button
    /// ignores clicks as well as looking inactive.
    /// </summary>
    public void SetLock(bool locked)
    {
        LockObject.SetActive(locked);
        GetComponent<UIButton>().enabled = !locked;
        collider.enabled = !locked;
    }
    //	Update is called once per frame
    public void Update()
    {
        // Polls every frame instead of reacting to events, so any change to the player's boss
        // state or tooltips shows up on the next frame.
        if (GameTools.Player == null) return;
        
        // The tip marker depends on entry 7 of ToolTipsNeeded; the Count check keeps a shorter
        // list from throwing. ChallengeBoss passes the same index 7 to DrawTips.
        bool pastil = GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null && 
            GameTools.Player.ToolTipsNeeded.Count > 7  && GameTools.Player.ToolTipsNeeded[7] == true;
        // Calls SetActive only when the value changes, not on every frame.
        if (m_pastileDrew != pastil)
        {
            PastilleRoot.SetActive(pastil);
        }

        m_pastileDrew = pastil;

        m_initialised = true;

        if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Available)
        {
            DailyBossNormalButton.SetActive(true);
            DailyBossRetryButton.SetActive(false);
            DailyBossWaitButton.SetActive(false);
        }
        else if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Retry)
        {
            DailyBossNormalButton.SetActive(false);
            DailyBossRetryButton.SetActive(true);
            DailyBossRetryPriceLabel.text = GetPrice().ToString();
            DailyBossWaitButton.SetActive(false);
        }
        else if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Closed)
        {
            DailyBossNormalButton.SetActive(false);
            DailyBossRetryButton.SetActive(false);
            DailyBossWaitButton.SetActive(true);
        }

        // Once m_soonAvailable is set, the countdown stops updating; nothing in this class clears
        // it again.
        if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Closed && !m_soonAvailable)
        {
            UpdateText();
        }
        if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Retry)
        {
            // In the retry state a price of 0 or less hides the retry button, even though the
            // branch above has just shown it.
            DailyBossRetryButton.SetActive(GetPrice() > 0);
            DailyBossRetryPriceLabel.text = GetPrice().ToString();
        }
    }

    /// <summary>
    /// BossOfTheDayRemainingTime is a moment in time, so the result shrinks as the clock runs and
    /// becomes negative once that moment has passed.
    /// </summary>
    private TimeSpan GetRemainingTime()
    {
        TimeSpan time = GameTools.Player.BossOfTheDayRemainingTime - DateTime.Now;
        return time;
    }

    private bool m_soonAvailable = false;
    private void UpdateText()
    {
        TimeSpan remaining = GetRemainingTime();
        // These are TimeSpan components, not totals; 1 day 2 hours left gives Hours 2.
        int hours = remaining.Hours;
        int minutes = remaining.Minutes;
        int seconds = remaining.Seconds;

        // Also true for negative spans, so a deadline that has passed shows the fixed label
        // instead of a negative countdown.
        if (remaining.TotalSeconds < 10)
        {
            m_soonAvailable = true;
            DailyBossWaitTime.text = "GDCR31";
            return;
        }

        // Pads each field to two digits; 1 h 5 min 3 s gives "01h05:03".
        DailyBossWaitTime.text = string.Format("{0:00}h{1:00}:{2:00}", hours, minutes, seconds);
    }

    public void ChallengeBoss()
    {
        // Clicks do nothing until the boss tutorial has reached step 1.
        if (GameTools.Player.BossTutoStep < 1)
        {
            return;
        }
        // Disabled to stop repeated clicks; each branch below that ends the flow turns it back on.
        collider.enabled = false;

        AudioController.Play("Gui_Click_Gen");

        if (m_pastileDrew)
        {
            LevelCreation.Instance.DrawTips(null, 7, 0.3f, new string[] { "Tuto_84", "Tuto_84_1", "Tuto_84_2" });
            collider.enabled = true;
            return;
        }
        if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Closed)
        {
            collider.enabled = true;
            return;
        }

        if (GameTools.Player.BossOfTheDayState == (int)BossChallengeState.Retry)
        {
            // A free or negative retry price ends the click here; Update hides the retry button in
            // that case.
            if (GetPrice() < 1)
                return;

            // Tutorial buttons stay disabled until DenyBuy, DestroyShopPopup, OnShopCall or a
            // failed purchase enables them again.
            EnableAllButton(false);
            if (CheckMoneyAmong())
            {
                CallForConfirmation();
            }
            return;
        }

        StartCoroutine(GoToChallenge());
    }


    private TutoMacroManager m_tutoManager = null;
    /// <summary>
    /// Finds the TutoMacroManager on first use and caches it; if none exists, the call does
    /// nothing.
    /// </summary>
    private void EnableAllButton(bool enable)
    {
        if (m_tutoManager == null)
        {
            m_tutoManager = FindObjectOfType<TutoMacroManager>();
        }
        if (m_tutoManager != null)
        {
            m_tutoManager.EnableAllButtons(enable);
        }
    }

    /// <summary>
    /// Fades the camera and waits 0.3 s before setting up the fight and loading the "BOSS" level.
    /// </summary>
    private IEnumerator GoToChallenge()
    {
        CameraFade.ShowFade(CameraFade.AnimationType.Fade);
        yield return new WaitForSeconds(0.3f);
        collider.enabled = true;

        NetworkPlayer np = new NetworkPlayer("None");

        // The day of the month picks an offset of 1 to 4 from the player's colour; with ColorID 2
        // on day 15, 15 % 4 = 3 and (2 + 1 + 3) % 6 = 0. For a player colour from 0 to 5 the
        // result never equals the player's own colour.
        int playerNb = DateTime.Now.Day % 4;
        np.ColorID = (GameTools.Player.ColorID + 1 + playerNb) % 6;
        GameTools.EnemyColor = ColorTool.GetColorFromIndex(np.ColorID);
        LevelAttack.PlayerToAttack = np;
        LevelAttack.PlayerToAttack.Color = GameTools.EnemyColor;

        // Static values are set before the level load so the boss scene can read the challenge
        // data, mode and return target.
        BossGeneric.BossData = BossGeneric.BossChallengeData;

        NetworkWrapper.Instance.TryBoss();
        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Challenge;
        LevelCreation.ComeFrom = LevelCreation.ToCreationMap.BossTest;
        LoadingScreen.LoadLevel("BOSS");
        
        yield break;
    }

    private int GetPrice()
    {
        int price = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.BossRetry);

        return price;
    }


    /// <summary>
    /// Returns false and opens the currency shop popup when hard currency is below the retry price;
    /// an equal amount is enough.
    /// </summary>
    private bool CheckMoneyAmong()
    {
        int price = GetPrice();

        if (GameTools.Player.HardCurrency < price)
        {
            OpenShopPopup();
            
            return false;
        }

        return true;
    }

    void OpenShopPopup()
    {
        GameObject shop = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;

        // The name must match the one DestroyShopPopup searches for with GameObject.Find.
        shop.name = "OpenShopCurrencyPack";

        shop.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null);
        shop.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
        shop.GetComponent<OpenShopCurencyPage>().ValidateAction = OnShopCall;
    }

    public void DestroyShopPopup()
    {
        EnableAllButton(true);

        collider.enabled = true;
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    public void OnShopCall()
    {
        EnableAllButton(true);
        DestroyShopPopup();
        LevelCreation.Instance.OnHideFrontMenu();
        LevelCreation.Instance.CollectionToShop();

        // Runs on LevelCreation.Instance rather than on this button, so it depends on that object
        // staying active.
        LevelCreation.Instance.StartCoroutine(ShopCallCoroutine());
    }

    /// <summary>
    /// Waits 0.1 s before looking up ShopRoot by name and opening the hard-currency page; if the
    /// shop will not open, it switches back to the collection view.
    /// </summary>
    IEnumerator ShopCallCoroutine()
    {
        yield return new WaitForSeconds(0.1f);

        GameObject loadingScreen = GameObject.Find("ShopRoot");

        OpenShopButton shop = loadingScreen.GetComponent<MenuDisableOtherTask>().ShopButton;

        shop.PageToOpen = "TresorGridHardOnly";

        bool shopOpened = shop.TryOpenShop();

        if (!shopOpened)
        {
            LevelCreation.Instance.ShopToCollection();
        }
        else
        {
            DisabledManager.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenOutEnumerator());
        }
    }

    private void CallForConfirmation()
    {
        // The window is created once and reused; its callbacks and texts are set again on every
        // call.
        if (m_validationWindow == null)
        {
            m_validationWindow = Instantiate(ValidationWindowPrefab) as ShopValidationWindow;
        }
        m_validationWindow.transform.position = new Vector3(7500, 8000, 2300);
		m_validationWindow.gameObject.SetActive(true);
        m_validationWindow.ChangeText(string.Empty, "SCA1");
        m_validationWindow.SetMoneySprite(false);
        m_validationWindow.SetMoneyButton(true);
        m_validationWindow.SetMoneyLabel(GetPrice().ToString());

        m_validationWindow.Validate = AcceptBuy;
        m_validationWindow.Refuse = DenyBuy;


        m_validationWindow.Bump(true);
    }


    public void DenyBuy()
    {
        EnableAllButton(true);

        collider.enabled = true;
		m_validationWindow.gameObject.SetActive(false);
    }   

    /// <summary>
    /// Checks funds again before buying, so this path can still open the shop popup; on success it
    /// sends a single-item purchase whose answer goes to BuyReceived.
    /// </summary>
    public void OnBuyAll()
    {
        if (CheckMoneyAmong() == false)
        {
            return;
        }
            
        List<int> ItemToUnlock = new List<int>();
        ItemToUnlock.Add(8102);

        NetworkWrapper.Instance.Buy(ItemToUnlock, BuyReceived);
    }

    private void AcceptBuy()
    {
        OnBuyAll();
        m_validationWindow.gameObject.SetActive(false);
    }


    /// <summary>
    /// Turns the collider back on in both cases; on error it also enables the tutorial buttons, and
    /// on success it starts the boss level.
    /// </summary>
    private void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        collider.enabled = true;
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            EnableAllButton(true);
        }
        else
        {
            StartCoroutine(GoToChallenge());
        }
    }

    
}
