/*
 * Runs a reward wheel. Rewards are spawned as sprites on a flat ellipse around RewardCircleCenter,
 * and Update spins them by changing each one's stored angle, with depth and alpha derived from
 * that angle. Spinning starts at StartRoulette or Relaunch. StopPrismCircle arms the stop; Update
 * then waits until the reward at StopIndex crosses into the front quadrant and eases the wheel
 * along a back-out curve so it settles at a fixed angle. OnCircleStop shows the result. The player
 * can then collect it through GetReward, or pay for a reroll through the shop confirmation and
 * server calls, which end in Relaunch with the index the server returns. m_rewardsGOList and
 * m_rewards are both indexed by StopIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ColorWarRewardPanel : MonoBehaviour
{
    /// <summary>
    /// Serves both as the free spin speed in radians per second and as the depth spread, so depth
    /// varies by up to 10 either side of m_baseDepth.
    /// </summary>
    private const float m_baseSpeed = 10f;
    private const float m_ellipseWidth = 1f;
    /// <summary>
    /// Combined with m_ray, the vertical radius is 0.035 against a horizontal 0.7, so the ring is
    /// nearly flat; the negative sign puts rewards with negative sine above the center.
    /// </summary>
    private const float m_ellipseHeight = -0.05f;
    public float EaseDuration = 5f;
    [HideInInspector]
    public int RewardCount = 10;
    public GameObject RewardPrefab;
    public GameObject RewardCircleCenter;
    public GameObject RewardSelectedCenter;
    public UIButton StopButton;
    public GameObject PanelEnd;
    public UISprite RewardButtonSprite;
    public UILabel TitleLabel;
    [HideInInspector]
    public bool CircleStopped = true;
    public int EaseTurnCount;
    [HideInInspector]
    public int StopIndex = -1;
    public UIPanel RootPanel;
    public UIPanel TopPanel;
    public UISprite MaskSprite;
    public UISprite GreySprite;
    public GameObject ShopConfirmationPrefab;

    [Header("Button")]
    public UILabel PriceRerollLabel;
    public UIButton RerollButton;
    public UIButton CollectRewardButton;
    public UISprite[] SpritesToColor;

    private GameObject m_shopConfirmationGO;
    private GameObject m_openShopObject;
    private int m_baseDepth;
    private float m_speed;
    /// <summary>
    /// Scales both ellipse radii in SetRewardAtAngle.
    /// </summary>
    private float m_ray = .7f;
    /// <summary>
    /// Angle of the winning reward on the previous frame, kept only while waiting for the stop
    /// crossing.
    /// </summary>
    private float m_previousAngle;
    private bool m_easeDone;
    private int m_rewardCount;
    private float m_startTime;
    /// <summary>
    /// Eased rotation already applied; each frame only the difference to the new eased value is
    /// turned.
    /// </summary>
    private float m_previousFactor;
    private bool m_readyToStop;
    private List<ColorWarReward> m_rewards;

    //Dictionary of rewards and their depth and angle.
    private List<GameObject> m_rewardsGOList = new List<GameObject>();
    /// <summary>
    /// Current angle in radians of each spawned reward, rewritten by SetRewardAtAngle every time
    /// the wheel turns.
    /// </summary>
    private Dictionary<GameObject,float> m_RewardsDictionary = new Dictionary<GameObject, float>();  

    private bool m_isStarted;
    private string m_initialTitleText;

    /// <summary>
    /// Incremented by InitValues, so it counts the first spin plus every relaunch, and is reported
    /// to analytics.
    /// </summary>
    private int m_rewardLaunchCount;


    void Start()
    {
        foreach (UISprite sprite in SpritesToColor)
        {
            sprite.color = GameTools.PlayerColor;
        }
        InitCircle();
    }

    /// <summary>
    /// Builds the wheel once: reads the reward list from ColorWarScene (empty without it), prices
    /// the reroll button, then spawns one GameObject per reward, evenly spaced; with 8 rewards,
    /// reward i starts at i·π/4. An empty list spawns nothing.
    /// </summary>
    public void InitCircle()
    {
        //Save initial title text
        m_initialTitleText = TitleLabel.text;

        //fill with rewards
        if (ColorWarScene.Instance != null)
        {
            m_rewards = ColorWarScene.Instance.Rewards;
        }
        else
        {
            m_rewards = new List<ColorWarReward>();
        }

        //Retrieve refresh price from ShopInfo
        int refreshPrice = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll);
        PriceRerollLabel.text = refreshPrice.ToString();

        //don't active wheel reroll if don't have currency
        if (GameTools.Player != null)
            RerollButton.enabled = refreshPrice > 0;

        m_rewardCount = m_rewards.Count;

        //get backup array for manipulation and fill rewards for display
        ColorWarReward[] array = new ColorWarReward[m_rewardCount];
        m_rewards.CopyTo(array);
        // Entries past RewardCount repeat the first RewardCount rewards: with RewardCount 10 and
        // 12 rewards, slots 10 and 11 show rewards 0 and 1.
        for (int i = RewardCount; i < array.Length; i++)
        {
            array[i] = m_rewards[i % RewardCount];
        }

        // Rewards are drawn around this depth; SetRewardAtAngle offsets it by up to 10 either way.
        m_baseDepth = RewardPrefab.GetComponent<UISprite>().depth + m_rewardCount;
        InitValues();
        for (int i = 0; i < m_rewardCount; i++)
        {
            SpawnReward(array[i],Mathf.PI * 2f / m_rewardCount * i);
        }
    }


    /// <summary>
    /// Instantiates one reward under RewardCircleCenter and records it in both the angle dictionary
    /// and the ordered list; its screen position is only set when TurnCircle or SetRewardAtAngle
    /// first runs for it.
    /// </summary>
    void SpawnReward(ColorWarReward colorWarReward, float angle)
    {
        GameObject reward = (GameObject)GameObject.Instantiate(RewardPrefab);
        reward.GetComponentInChildren<UISprite>().spriteName = colorWarReward.Texture;

        // Setting value

        ColorWarRewardMonobehavior crw = reward.GetComponent<ColorWarRewardMonobehavior>();
        UILabel rewardValue = crw.Label;

        // Only Gold and Prism rewards with a positive value show a number; for every other reward
        // the first child is deactivated.
        if (colorWarReward.Value > 0 && (colorWarReward.Type == ColorWarReward.ColorWarRewardType.Gold || colorWarReward.Type == ColorWarReward.ColorWarRewardType.Prism))
        {
            if (rewardValue != null)
            {
                rewardValue.text = string.Empty + colorWarReward.Value;

            }
        }
        else
        {
            reward.transform.GetChild(0).gameObject.SetActive(false);
        }

        GenericTool.SetParentNGUI(reward, RewardCircleCenter);
        m_RewardsDictionary.Add(reward, angle);
        m_rewardsGOList.Add(reward);
    }

    /// <summary>
    /// Opens the currency pack popup when the player cannot afford a reroll; refusing destroys it,
    /// and accepting opens the shop.
    /// </summary>
    void OpenShopPopup()
    {
        m_openShopObject = GameObject.Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        // DestroyShopPopup finds this object by this exact name.
        m_openShopObject.name = "OpenShopCurrencyPack";
        m_openShopObject.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null);
        m_openShopObject.GetComponent<OpenShopCurencyPage>().RefuseAction = DestroyShopPopup;
        m_openShopObject.GetComponent<OpenShopCurencyPage>().ValidateAction = OnShopCall;
    }

    public void DestroyShopPopup()
    {
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    public void OnShopCall()
    {
        // The shop scene is loaded additively; the coroutine then waits half a second before
        // calling OnOpenShop and destroying the popup.
        Application.LoadLevelAdditive("ShopScene");
        StartCoroutine(OnShopCallCoroutine());
    }

    private IEnumerator OnShopCallCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        this.m_openShopObject.GetComponent<OpenShopCurencyPage>().OnOpenShop(InitialAction);
        DestroyShopPopup();
    }

    /// <summary>
    /// Passed to OnOpenShop, it turns on the shop root's grey overlay sprite.
    /// </summary>
    private void InitialAction(ShopRootUI root)
    {
        root.Grey.GetComponent<UISprite>().enabled = true;
    }

    #region Money Check
    /// <summary>
    /// True when the player's hard currency covers the reroll price, a balance equal to the price
    /// included; otherwise it opens the shop popup and returns false.
    /// </summary>
    public bool CheckMoney()
    {
        int refreshPrice = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll);

        if (GameTools.Player.HardCurrency < refreshPrice)
        {
            OpenShopPopup();
            return false;
        }

        return true;
    }

    public void TryBuyRelaunch()
    {
        if (!CheckMoney())
            return;

        // The confirmation window is created once and afterwards reused by enabling it again.
        if (m_shopConfirmationGO == null)
        {
            m_shopConfirmationGO = GameObject.Instantiate(ShopConfirmationPrefab) as GameObject;;
        }

        m_shopConfirmationGO.SetActive(true);
        ShopValidationWindow script = m_shopConfirmationGO.GetComponent<ShopValidationWindow>();

        script.ChangeText(string.Empty, "SCA1");
        script.SetMoneySprite(false);
        script.SetMoneyButton(true);

        script.SetMoneyLabel(ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll).ToString());
        // Accepting sends the purchase; refusing only hides the window.
        script.Validate = ShopConfirmationOK;
        script.Refuse = CloseShopPopup;
    }

    /// <summary>
    /// Sends the purchase and disables both reroll and collect, so neither can start another action
    /// until TryRelaunchHandler answers.
    /// </summary>
    private void ShopConfirmationOK()
    {
        NetworkWrapper nw = NetworkWrapper.Instance;

        List<int> cards = new List<int>();

        cards.Add(7530);
        nw.Buy(cards, TryRelaunchHandler);

        RerollButton.enabled = false;
        CollectRewardButton.enabled = false;
        CloseShopPopup();
    }

    private void CloseShopPopup()
    {
        m_shopConfirmationGO.SetActive(false);
    }

    /// <summary>
    /// On error, the retry is cancelled and the buttons are restored; on success, the new color war
    /// state is requested and handled by GetNewAward.
    /// </summary>
    private void TryRelaunchHandler(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            RerollButton.enabled = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll) > 0;
            CollectRewardButton.enabled = true;
        }
        else
        {

            NetworkWrapper.Instance.GetColorWarState(GetNewAward);

        }
    }

    private void GetNewAward(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;

        SimpleJSON.JSONNode gift = jsonNode["award"];

        if (gift != null)
        {

            // Server ids are one-based: id 4 selects index 3.
            int newIndex = gift["id"].AsInt - 1;
            Relaunch(newIndex);
        }
        else
        {
            // Without an award, the wheel relaunches onto the same reward.
            Relaunch(StopIndex);
        }
    }
    #endregion

    public void Relaunch(int newIndex)
    {
        AudioController.Play("Gui_WarReward_Wheel_Start_Button");
        TweenAlpha.Begin(MaskSprite.gameObject, 0.5f, 0f);
        TitleLabel.text = m_initialTitleText;

        RerollButton.enabled = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll) > 0;
        CollectRewardButton.enabled = true;

        // The old winner's animation is disposed before StopIndex is replaced, because after that
        // the old index is no longer known.
        GameObject won = m_rewardsGOList[StopIndex];
        won.GetComponent<SpriteAnimable>().DisposeCurrentAnimation();

        StopIndex = newIndex;

        PanelEnd.gameObject.SetActive(false);
        StopButton.gameObject.SetActive(true);
        StopButton.enabled = true;

        // InitValues runs before CircleStopped is cleared, so the first Update of the new spin
        // sees fresh easing state.
        InitValues();
        CircleStopped = false;

    }

    /// <summary>
    /// Collects the shown reward: starts the award animation, finds the player's place in the
    /// previous ranking, logs analytics and asks the server to grant the award without a callback.
    /// </summary>
    public void GetReward()
    {
        CollectRewardButton.enabled = false;
        StartCoroutine(GetRewardEnumerator());

        int i = 0;
        // i ends as the number of colors ranked ahead of the player, or the list length if the
        // player's color is absent; 0 means first place, which records the AA002 success.
        foreach (Int32 colorRanking in ColorwarContainer.PreviousRanking)
        {
            if (colorRanking == GameTools.Player.ColorID)
                break;
            i++;
        }
        //--success--
        if (i == 0)
            SuccesManager.Instance.AddVarData("AA002", 1, true);


        Analytics.Instance.LoteryGetGift(StopIndex, m_rewardLaunchCount, i, false, false, false, false);
        NetworkWrapper.Instance.GetColorWarAward(null);
        AudioController.Play("Gui_Shop_Buy");
    }

    /// <summary>
    /// Highlights the winner and credits it locally; after three seconds it fades the panel, hands
    /// control back to the container and destroys this panel.
    /// </summary>
    IEnumerator GetRewardEnumerator()
    {
        GameObject reward = m_rewardsGOList[StopIndex];

        FadeRewardsExceptWon(reward);
        reward.GetComponent<SpriteAnimable>().DisposeCurrentAnimation();
        //Add Panel to pass upper UIWidget
        UIPanel wonPanel = reward.AddComponent<UIPanel>();
        wonPanel.sortByDepth = true;
        // Calling ParentHasChanged on each widget moves it into the new panel; the +1000 depth
        // keeps them above the rest.
        UIWidget[] widgets = reward.GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < widgets.Length; i++)
        {
            UIWidget widget = widgets[i];
            widget.ParentHasChanged();
            widget.depth += 1000;
        }

        PrepareCreationMapFeedbacks(m_rewards[StopIndex]);
        reward.GetComponent<UIWidget>().ParentHasChanged();


        GenericTool.TweenScaleBump2(reward, Vector3.one * 2.5f, 0.3f);
        AudioController.Play("Gui_WarReward_Wheel_Stopped");

        // Gives the 2.5× scale bump and the sound time to play before the fade.
        yield return new WaitForSeconds(3f);


        TweenAlpha.Begin(RootPanel.gameObject, 0.3f, 0f);
        TweenAlpha.Begin(TopPanel.gameObject, 0.3f, 0f);
        TweenAlpha.Begin(reward, 0.3f, 0f);

        yield return new WaitForSeconds(0.3f);

        gameObject.GetComponentInParent<ColorwarContainer>().OnCollectReward();
        Destroy(gameObject);
    }

    /// <summary>
    /// Adds the reward's value to the matching local counter: Gold to MedalToAdd, Prism to both
    /// prism counters, card types to success data; other types add nothing.
    /// </summary>
    private void PrepareCreationMapFeedbacks(ColorWarReward reward)
    {
        switch (reward.Type)
        {
            case ColorWarReward.ColorWarRewardType.Gold:
                ScoringLevel.MedalToAdd += reward.Value;
                break;
            case ColorWarReward.ColorWarRewardType.Prism:
                ScoringLevel.PrismToAdd += reward.Value;
                ScoringLevel.PrismAlreadyAdded += reward.Value;
                break;
            case ColorWarReward.ColorWarRewardType.GoldCard:
                SuccesManager.Instance.AddVarData("AP019", reward.Value);
                break;
            case ColorWarReward.ColorWarRewardType.SilverCard:
                SuccesManager.Instance.AddVarData("AP018", reward.Value);
                break;
            case ColorWarReward.ColorWarRewardType.PlatiniumCard:
                SuccesManager.Instance.AddVarData("AP020", reward.Value);
                break;
        }
    }

    /// <summary>
    /// Arms the stop instead of stopping at once; the -1 start time tells MakeCircleEaseBack to
    /// record the real start on its first call.
    /// </summary>
    public void StopPrismCircle()
    {
        AudioController.Play("Gui_WarReward_Wheel_Ending");
        m_isStarted = true;
        m_startTime = -1;
        StopButton.enabled = false;
        ColorWarReward reward = m_rewards[StopIndex];
    }

    /// <summary>
    /// Runs three phases: free spin at m_speed radians per second, then waiting for the winner to
    /// reach the stop quadrant, then easing; once the ease finishes, the next frame calls
    /// OnCircleStop.
    /// </summary>
    void Update()
    {
        if (CircleStopped)
            return;

        if (m_isStarted)
        {
            if (!m_easeDone)
            {
                float currentAngle = m_RewardsDictionary[m_rewardsGOList[StopIndex]];
                // True on the frame the winner moves from the quadrant where sine is negative and
                // cosine non-positive into the one where sine is negative and cosine non-negative,
                // that is, just past 3π/2.
                bool StopPosition = (Math.Sin(currentAngle) < 0 && Math.Cos(currentAngle) >= 0
                    && Math.Sin(m_previousAngle) < 0 && Math.Cos(m_previousAngle) <= 0);


                if (!m_readyToStop)
                {
                    if (StopPosition)
                    {
                        m_readyToStop = true;

                        // Sets the rotation still to add so the winner ends at EaseTurnCount
                        // quarter turns: with EaseTurnCount 3 and the winner at 4.8 rad, shift is
                        // 3π/2 ≈ 4.712 and _deltaAngle ≈ -0.088.
                        const float angleCircle = 2.0f * Mathf.PI;

                        // angle de rotation actuel
                        float shift = EaseTurnCount * angleCircle / 4;

                        // valeur de rotation de la position d'origine jusqu'a la position d'arret
                        _deltaAngle = shift - currentAngle;
                    }
                }

                if (m_readyToStop)
                {
                    MakeCircleEaseBack();
                    return;
                }
                else
                {
                    // in case of no condition to stop. we need to stored the angle;
                    m_previousAngle = currentAngle;
                }

            }

            // for backward one tick and set animation to false
            else
            {
                OnCircleStop();
                return;
            }
        }
        // if circle animation is true, the circle doesn't stop
        TurnCircle(Time.deltaTime * m_speed);
    }

    /// <summary>
    /// Turns the wheel along a back-out curve from 0 to 6π plus _deltaAngle over EaseDuration
    /// seconds. Since 6π is three full turns, the winner lands at EaseTurnCount·π/2 from wherever
    /// it was when the stop was reached.
    /// </summary>
    private void MakeCircleEaseBack()
    {
        if (Mathf.Abs(m_startTime - -1f) < 0.001f)
        {
            m_startTime = Time.time;
        }

        float timestamp = Time.time - m_startTime;

        float factor = (float)BackEaseOut(timestamp, 0, 18.84955592153876f + _deltaAngle, EaseDuration, 0.5);

        // Only the change since last frame is applied, because TurnCircle adds to each stored
        // angle.
        float value = factor - m_previousFactor;

        // After EaseDuration the ease is marked done, and Update stops the wheel on the next
        // frame.
        if (timestamp >= EaseDuration)
        {
            m_easeDone = true;
            return;
        }
        TurnCircle(value);
        m_previousFactor = factor;
    }

    /// <summary>
    /// Adds value radians to every reward's angle, wraps it by the remainder of 2π, and repositions
    /// the reward.
    /// </summary>
    void TurnCircle(float value)
    {
        // Keys are copied because SetRewardAtAngle writes back into the dictionary during the
        // loop, which would invalidate an enumerator over it.
        List<GameObject> keys = new List<GameObject>(m_RewardsDictionary.Keys);

        foreach (GameObject obj in keys)
        {
            float temp = m_RewardsDictionary[obj];
            temp += value;

            // -- Replace angle inside (0-2pi)--
            temp %= 2 * Mathf.PI;

            SetRewardAtAngle(temp, obj);
        }
    }

    /// <summary>
    /// With u = t/d - 1 it returns c·(u²((s+1)u + s) + 1) + b, which is b at t = 0 and b + c at t =
    /// d; for positive s it overshoots c slightly before settling.
    /// </summary>
    private static double BackEaseOut(double t,
                                    double b, double c, double d, double s)
    {
        double diff = c;
        double time = t / d - 1;
        t = time;

        return diff * (t * t * ((s + 1) * t + s) + 1) + b;
    }

    /// <summary>
    /// Shows the winner's name, button sprite and WonReward animation, and lifts its sprites 1000
    /// above the wheel while the mask fades to 0.3 alpha.
    /// </summary>
    void OnCircleStop()
    {
        AudioController.Play("Gui_WarReward_Wheel_Stopped");

        CircleStopped = true;
        GameObject won = m_rewardsGOList[StopIndex];
        ColorWarReward reward = m_rewards[StopIndex];
        TitleLabel.text = reward.Name;
        UISprite sprite = won.GetComponent<UISprite>();
        RewardButtonSprite.spriteName = sprite.spriteName;
        won.GetComponent<SpriteAnimable>().PlayAnimation("WonReward");
        ColorWarRewardMonobehavior crw = won.GetComponent<ColorWarRewardMonobehavior>();
        UILabel rewardValue = crw.Label;
        UISprite bg = crw.SpriteBG; //background sprite
        UISprite spriteX = crw.SpriteX;// X font icone
        sprite.depth = sprite.depth + 1000;
        rewardValue.depth = rewardValue.depth + 1000;
        bg.depth = bg.depth + 1000;
        spriteX.depth = spriteX.depth + 1000;

        TweenAlpha.Begin(MaskSprite.gameObject, 0.5f, .3f);
        PanelEnd.gameObject.SetActive(true);
        StopButton.gameObject.SetActive(false);

        // Reroll is offered only when the wheel has more than one reward and the reroll price is
        // above zero; the button color is set by hand to match.
        bool activeReroll = RewardCount > 1 && ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.Reroll) > 0;
        RerollButton.tweenTarget.GetComponent<UIWidget>().color = (activeReroll) ? RerollButton.defaultColor : RerollButton.disabledColor;
        RerollButton.enabled = activeReroll;
    }

    void FadeRewardsExceptWon(GameObject wonReward)
    {
        foreach (GameObject go in m_rewardsGOList)
        {
            if (go == wonReward)
                continue;
            TweenAlpha.Begin(go, 0.5f, 0);
        }
    }


    /// <summary>
    /// Places a reward on the ellipse and derives draw order and fading from the sine of its angle:
    /// at 3π/2 (sine -1), depth is m_baseDepth + 10 and alpha 1; at π/2, depth is m_baseDepth - 10
    /// and alpha 0; at 0, alpha is 0.5.
    /// </summary>
    private void SetRewardAtAngle(float angle, GameObject reward)
    {
        UISprite sprite = reward.GetComponent<UISprite>();

        Vector3 center = RewardCircleCenter.transform.position;

        float y = (float)(center.y + m_ellipseHeight * Mathf.Sin(angle) * m_ray);
        float x = (float)(center.x + m_ellipseWidth * Mathf.Cos(angle) * m_ray);

        reward.transform.position = new Vector3(x, y, center.z);

        sprite.depth = (int)(m_baseDepth - Mathf.Sin(angle) * m_baseSpeed);


        ColorWarRewardMonobehavior crm = reward.GetComponent<ColorWarRewardMonobehavior>();
        UILabel rewardValue = crm.Label;
        UISprite bg = crm.SpriteBG;
        UISprite spriteX = crm.SpriteX;
        // Background, X icon and value label sit 1, 2 and 3 above the sprite, so they draw over
        // it.
        rewardValue.depth = sprite.depth + 3;
        bg.depth = sprite.depth + 1;
        spriteX.depth = sprite.depth + 2;

        float alpha = (float)(1 - (Math.Sin(angle) / 2 + 0.5f));
        sprite.alpha = alpha;
        // On the back half, where sine is positive, the value label, background and icon are
        // hidden entirely.
        rewardValue.alpha = (Math.Sin(angle) > 0) ? 0 : alpha;
        bg.alpha = (Math.Sin(angle) > 0) ? 0 : alpha;
        spriteX.alpha = (Math.Sin(angle) > 0) ? 0 : alpha;

        //Update rotation
        m_RewardsDictionary[reward] = angle;
    }

    /// <summary>
    /// Resets speed and all easing state for a new spin and logs the launch with the current
    /// StopIndex.
    /// </summary>
    void InitValues()
    {
        m_rewardLaunchCount++;
        Analytics.Instance.LoteryLaunch(StopIndex, m_rewardLaunchCount);
        m_speed = m_baseSpeed;
        m_readyToStop = false;
        m_easeDone = false;
        m_isStarted = false;
        m_previousFactor = 0;
        _deltaAngle = 0;
    }

    internal void StartRoulette()
    {
        if (this.RewardCount == 1)
        {
            // If only one reward available, we don't need to turn the wheel.
            this.SetRewardAtAngle(Mathf.PI * 3.0f / 2.0f, m_rewardsGOList[0]);
            // 3π/2 is where depth is highest and alpha is 1.
            OnCircleStop();
        }
        else
        {
            // Otherwise Update starts the free spin from here.
            this.CircleStopped = false;
            AudioController.Play("Gui_WarReward_Wheel_Start_Button");
        }
    }


    /// <summary>
    /// Extra rotation added to the ease so the winner finishes at EaseTurnCount quarter turns;
    /// InitValues resets it to 0.
    /// </summary>
    float _deltaAngle;
}
