using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuccessUIContainer : MonoBehaviour
{
    public Success SuccesComponent;
    public UILabel Title;
    public UILabel Description;
    public UIButton RewardButton;
    public UIGrid RewardGrid;
    public GameObject StepsParent;
    public SuccesState UIState;
    public UILabel RewardCountLabel;
    public GameObject XPRewardObj;
    public GameObject SCRewardObj;
    public GameObject HCRewardObj;
    public GameObject MineRewardObj;
    public GameObject GeyserObj;
    public GameObject Tank1Obj;
    public GameObject Tank2Obj;
    public GameObject Tank3Obj;
    public GameObject Soldier1Obj;
    public GameObject Soldier2Obj;
    public GameObject Soldier3Obj;
    public GameObject Turret3Obj;
    public GameObject Card;
    public GameObject FinishObj;
    public GameObject IconAtt;
    public GameObject IconDef;
    public GameObject IconPro;
    public GameObject XSprite;
    public GameObject RewardRect;

    public UISlider ProgressBar;
    public UILabel ProgressLabel;

    private bool m_isMeta = false;


    // Use this for initialization
    public void Start()
    {

    }

    public IEnumerator SuccessAnimation(bool isMeta)
    {
        StepsParent.SetActive(true);
        GameObject g2 = StepsParent.transform.FindChild("Step0" + (4 - (SuccesComponent.TotalStepCount - SuccesComponent.CurrentStep))).gameObject;
        g2.SetActive(true);
        GameObject g1 = g2.transform.GetChild(0).gameObject;
        UISprite spr = g1.GetComponent<UISprite>();
        spr.enabled = true;
        spr.alpha = 0f;
        g1.transform.localScale = Vector3.one * 5.0f;
        g1.transform.rotation = Quaternion.Euler(0, 0, 45);

        TweenScale.Begin(g1, 0.2f, Vector3.one);
        TweenAlpha.Begin(g1, 0.1f, 1f);
        TweenRotation.Begin(g1, 0.2f, Quaternion.identity);
        yield return new WaitForSeconds(0.2f);
        GenericTool.TweenScaleBumpIn(gameObject, Vector3.one);
        if (isMeta)
        {
            InitialiseAsMetaSucces();
        }
        else
            Initialise();
    }
    #region initialisation
    public void Initialise()
    {
        m_isMeta = false;
        Title.text = SuccesComponent.GetTitle();
        Description.text = SuccesComponent.GetDescription();

        RewardButton.gameObject.SetActive(SuccesComponent.State == SuccesState.Unlocked);
        RewardButton.enabled = SuccesComponent.State == SuccesState.Unlocked;

        int xpCount = SuccesComponent.GetXpReward();
        int SoftCount = SuccesComponent.GetSoftReward();
        int itemCount = SuccesComponent.GetItemRewardAmound();
        int HCCount = SuccesComponent.GetHardReward();

        int cardCount = SuccesComponent.GetCardReward();
        MineRewardObj.SetActive(false);
        GeyserObj.SetActive(false);
        Tank1Obj.SetActive(false);
        Tank2Obj.SetActive(false);
        Tank3Obj.SetActive(false);
        Soldier1Obj.SetActive(false);
        Soldier2Obj.SetActive(false);
        Soldier3Obj.SetActive(false);
        Turret3Obj.SetActive(false);

        Card.SetActive(false);
        FinishObj.SetActive(false);
        XSprite.SetActive(true);
        RewardRect.SetActive(SuccesComponent.State == SuccesState.Locked);

        if (SuccesComponent.State == SuccesState.Completed)
        {
            InitialiseCompleteState(out  HCCount, out  xpCount, out  SoftCount, out  itemCount);
            return;
        }

        CommonLoader.SpecialItem item = SuccesComponent.GetItemReward();
        switch (item)
        {
            case CommonLoader.SpecialItem.None: break;
            case CommonLoader.SpecialItem.Bomb: MineRewardObj.SetActive(true); break;
            case CommonLoader.SpecialItem.Geyser: GeyserObj.SetActive(true); break;
            case CommonLoader.SpecialItem.Soldiers:
                if (SuccesComponent.GetItemRewardUpgrade() == 1) Soldier1Obj.SetActive(true);
                if (SuccesComponent.GetItemRewardUpgrade() == 2) Soldier2Obj.SetActive(true);
                if (SuccesComponent.GetItemRewardUpgrade() == 3) Soldier3Obj.SetActive(true);
                break;
            case CommonLoader.SpecialItem.Tank:
                if (SuccesComponent.GetItemRewardUpgrade() == 1) Tank1Obj.SetActive(true);
                if (SuccesComponent.GetItemRewardUpgrade() == 2) Tank2Obj.SetActive(true);
                if (SuccesComponent.GetItemRewardUpgrade() == 3) Tank3Obj.SetActive(true);
                break;
            case CommonLoader.SpecialItem.Turret:
                if (SuccesComponent.GetItemRewardUpgrade() == 3) Turret3Obj.SetActive(true);
                break;
        }

        RewardCountLabel.text = " ";
        if (xpCount > 0) RewardCountLabel.text = xpCount.ToString();
        if (SoftCount > 0) RewardCountLabel.text = SoftCount.ToString();
        if (itemCount > 0) RewardCountLabel.text = itemCount.ToString();
        if (HCCount > 0) RewardCountLabel.text = HCCount.ToString();
        if (cardCount > 0) RewardCountLabel.text = cardCount.ToString();

        XPRewardObj.SetActive(xpCount > 0);
        SCRewardObj.SetActive(SoftCount > 0);
        HCRewardObj.SetActive(HCCount > 0);
        Card.SetActive(cardCount > 0);

        StepsParent.SetActive(true);
        for (int i = 0; i < 4; i++)
        {
            GameObject g = StepsParent.transform.FindChild("Step0" + (i +1)).gameObject;
            bool step = SuccesComponent.TotalStepCount > 3 - i;
            g.SetActive(step);
            if (step)
            {
                if (i >= SuccesComponent.CurrentStep + (4 - SuccesComponent.TotalStepCount))
                {
                    g.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = false;
                }
                else
                {
                    g.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;
                }
            }
            
        }
        SuccesManager.Instance.InitialisedSuccesPanelCount += 1;
    }


    public void InitialiseAsMetaSucces()
    {
        m_isMeta = true;
        Title.text = SuccesComponent.GetTitle();
        Description.text = SuccesComponent.GetDescription();

        RewardButton.gameObject.SetActive(SuccesComponent.State == SuccesState.Unlocked);
        RewardButton.enabled = SuccesComponent.State == SuccesState.Unlocked;
		
		int xpCount = SuccesComponent.GetXpReward();
		int SoftCount = SuccesComponent.GetSoftReward();
		int HCCount = SuccesComponent.GetHardReward();


		RewardRect.SetActive(SuccesComponent.State == SuccesState.Locked);

		// changement pr les meta succès 

		FinishObj.SetActive(false);
		UILabel SCLabel = SCRewardObj.GetComponentInChildren<UILabel>();
		UILabel HCLabel = HCRewardObj.GetComponentInChildren<UILabel>();

		if (SuccesComponent.State == SuccesState.Completed)
		{
            int itemCount = 0;
            InitialiseCompleteState(out HCCount, out xpCount, out SoftCount, out itemCount);

            HCLabel.color = SCLabel.color;
            SCRewardObj.SetActive (true);
			HCRewardObj.SetActive (true);


		}

        if (SoftCount > 0) SCLabel.text = SoftCount.ToString();
        if (HCCount > 0) HCLabel.text = HCCount.ToString();

        StepsParent.SetActive(true);
        for (int i = 0; i < 4; i++)
        {
            GameObject g = StepsParent.transform.FindChild("Step0" + (i + 1)).gameObject;
            bool step = SuccesComponent.TotalStepCount > 3 - i;
            g.SetActive(step);
            if (step)
            {
                if (i >= SuccesComponent.CurrentStep + (4 - SuccesComponent.TotalStepCount))
                {
                    g.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = false;

                }
                else
                {
                    g.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;
                }
            }
        }
        SuccesManager.Instance.InitialisedSuccesPanelCount += 1;
    }
    #endregion

    void InitialiseCompleteState(out int HCCount, out int xpCount, out int SoftCount, out int itemCount)
    {
        xpCount = SuccesComponent.GetXpReward(SuccesComponent.TotalStepCount - 1);
        SoftCount = SuccesComponent.GetSoftReward(SuccesComponent.TotalStepCount - 1);
        itemCount = SuccesComponent.GetItemRewardAmound(SuccesComponent.TotalStepCount - 1);
        int cardCount = SuccesComponent.GetCardReward(SuccesComponent.TotalStepCount - 1);


        HCCount = SuccesComponent.GetHardReward(SuccesComponent.TotalStepCount - 1);


        Color semiWhite = new Color(208 / 255f, 208 / 255f, 208 / 255f, 117 / 255f);
        Color semiBlack = new Color(90 / 255f, 88 / 255f, 86 / 255f, 90 / 255f);

        FinishObj.SetActive(true);
        Color col = GameTools.PlayerColor;
        col.a = 0.5f;
        FinishObj.GetComponentInChildren<UILabel>().effectColor = col;
        FinishObj.GetComponentInChildren<UILabel>().color = GameTools.PlayerColor;
        FinishObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-10, 10)));
        FinishObj.transform.localPosition +=new Vector3(Random.Range(-20, 20), Random.Range(-10, 20), 0);

        RewardCountLabel.color = semiBlack;
        UIWidget[] wids = XSprite.GetComponentsInChildren<UIWidget>();
        foreach(UIWidget w in wids)
        {
            
            w.color = semiBlack;
        }
        XPRewardObj.GetComponent<UILabel>().color = semiBlack;
        XPRewardObj.GetComponent<UILabel>().effectColor = semiWhite;
       

        UIWidget[] wid = SCRewardObj.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget w in wid)
        {

            w.color = semiWhite;
        }
        SCRewardObj.GetComponent<UIWidget>().color = semiWhite;

        HCRewardObj.GetComponent<UIWidget>().color = semiWhite;

        XPRewardObj.SetActive(xpCount > 0);
        Card.SetActive(cardCount > 0);
        SCRewardObj.SetActive(SoftCount > 0);
        Card.SetActive(cardCount > 0);
        HCRewardObj.SetActive(HCCount > 0);

        if (xpCount > 0) RewardCountLabel.text = xpCount.ToString();
        if (cardCount > 0) RewardCountLabel.text = cardCount.ToString();
        if (SoftCount > 0) RewardCountLabel.text = SoftCount.ToString();
        if (itemCount > 0) RewardCountLabel.text = itemCount.ToString();
        if (HCCount > 0) RewardCountLabel.text = HCCount.ToString();

        if(Tank3Obj!=null)
        Tank3Obj.GetComponent<UIWidget>().color = semiWhite;
        if(MineRewardObj!=null)
        {
        MineRewardObj.GetComponent<UIWidget>().color = semiWhite;
        GeyserObj.GetComponent<UIWidget>().color = semiWhite;
        Tank1Obj.GetComponent<UIWidget>().color = semiWhite;
        Tank2Obj.GetComponent<UIWidget>().color = semiWhite;
        Soldier1Obj.GetComponent<UIWidget>().color = semiWhite;
        Soldier2Obj.GetComponent<UIWidget>().color = semiWhite;
        Soldier3Obj.GetComponent<UIWidget>().color = semiWhite;
        Turret3Obj.GetComponent<UIWidget>().color = semiWhite;
        Card.GetComponent<UIWidget>().color = semiWhite;
        }
        Card.GetComponent<UIWidget>().color =semiWhite;

        for (int i = 0; i < 4; i++)
        {
            GameObject g = StepsParent.transform.FindChild("Step0" + (i + 1)).gameObject;
            bool step = SuccesComponent.TotalStepCount > 3 - i;
            g.SetActive(step);
            if (step) g.transform.GetChild(0).gameObject.GetComponent<UISprite>().enabled = true;

        }
    }
    public void UpdateProgressBar()
    {
        int max = GetInterpretedVar(SuccesComponent.GetVarStep());
        int currentVar = GetInterpretedVar(SuccesManager.Instance.GetVarData(SuccesComponent.ID));
        float barVar = max!=0?(currentVar / (float)max):0;
        if (SuccesComponent.State == SuccesState.Unlocked || SuccesComponent.State == SuccesState.Completed)
        {
                ProgressLabel.text = " ";
                ProgressBar.value = 1;
                return;
        }
        if (SuccesComponent.IsHidden)
        {
            ProgressLabel.text = string.Empty;
        }
        else if (max != 0) ProgressLabel.text = currentVar + "/" + (max);
        else ProgressLabel.text = "0/1";
        if (max == 0)
        {
            ProgressBar.value = 0;
            return;
        }
        ProgressBar.value = currentVar / (float)max;
    }

    int GetInterpretedVar(int initialVar)
    {
        if (SuccesComponent.ID == "AA014" || SuccesComponent.ID == "AD014")
        {
            int nbrColors = 0;
            for (int i = 5; i > -1; i--)
            {
                int temp = (int)Mathf.Pow(2, i);
                if (initialVar >= temp)
                {
                    if (i != GameTools.Player.ColorID) nbrColors++;
                    initialVar -= temp;
                }
            }
            return nbrColors;
        }
        if (SuccesComponent.ID == "AP006")
        {
            if (initialVar <= 100) return initialVar;
            return 0;
        }
        if (SuccesComponent.ID == "AA018")
        {
            return 0;
        }
        if (SuccesComponent.ID == "AD017")
        {
            int temp = initialVar;
            byte[] bytes = System.BitConverter.GetBytes(temp);
            List<byte> FakeBytes = new List<byte>();
            foreach (byte b in bytes)
            {
                byte toto = (byte)(b << 4);
                toto = (byte)(toto >> 4);
                FakeBytes.Add(toto);
                FakeBytes.Add((byte)(b >> 4));
            }
            int minVar = 99;
            for (int i = 0; i < 6; i++)
            {
                if (i == GameTools.Player.ColorID) continue;
                minVar = Mathf.Min(FakeBytes[i], minVar);
            }
            return minVar;
        }
        return initialVar;
    }

    public void Update()
    {
        if (UIState != SuccesComponent.State)
        {
            UIState = SuccesComponent.State;
            if (UIState == SuccesState.Unlocked)
            {
                RewardButton.enabled = true;
                RewardButton.gameObject.SetActive(true);
            }
        }

        if (SuccesComponent.NeedRefreshVisual)
        {
            UpdateProgressBar();
            if (m_isMeta)
            {
                InitialiseAsMetaSucces();
            }
            else
                Initialise();
            SuccesComponent.NeedRefreshVisual = false;
        }
    }

    #region link to success
    public void GetReward()
    {
        RewardButton.enabled = false;
        SuccesComponent.OnCollectReward();
        StartCoroutine(SuccessAnimation(m_isMeta));
		#if UNITY_ANDROID || UNITY_IPHONE
		SuccesManager.Instance.CallVerifySucces(SuccesComponent.ID, SuccesManager.Instance.GetVarData(SuccesComponent.ID));
		#endif
		if (GameTools.Player != null && GameTools.Player.TutorialStep == 9)
		{
			Analytics.Instance.FirstAchievementGetReward(SuccesComponent.ID, SuccesComponent.GetHardReward(), SuccesComponent.GetSoftReward(), SuccesComponent.GetXpReward(), (int)SuccesComponent.GetItemReward(), SuccesComponent.GetItemRewardAmound());
		}
		else
			Analytics.Instance.AchievementGetReward (SuccesComponent.ID, SuccesComponent.GetHardReward (), SuccesComponent.GetSoftReward (), SuccesComponent.GetXpReward (), (int)SuccesComponent.GetItemReward (), SuccesComponent.GetItemRewardAmound ());
        if (GameTools.Player.TutorialStep < 10)
        {
            TutoMacroManager.WaitPlayerInput = false;
        }
        GetComponentInParent<SuccesGridManager>().VerifyUnlockedAchievment();
        SuccesManager.Instance.PushToDataBase();
    }
    #endregion
}
