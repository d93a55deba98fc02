/*
 * Shows one DailyQuest in the quest panel and lets the player collect its reward. Initialise lays
 * out the title, reward icon and count, and the claim button for the quest's state, switching to a
 * greyed, stamped look once the quest is Completed. Update then polls the quest each frame,
 * revealing the button when the state turns Unlocked and refreshing the progress bar. GetReward
 * collects the reward, grants a key and replays Initialise through SuccessAnimation.
 */
using System.Collections;
using UnityEngine;

public class DailyQuestContainer : MonoBehaviour
{
    public DailyQuest DailyQuest;
    
    public UILabel Title;
    public UILabel Description;
    
    public UIButton RewardButton;

    public UIGrid RewardGrid;
    public GameObject StepsParent;

    /// <summary>
    /// Last state the UI was built for; Update compares it with DailyQuest.State to catch changes.
    /// </summary>
    public SuccesState UIState;

    public UILabel RewardCountLabel;
    public GameObject XPRewardObj;
    public GameObject SCRewardObj;
    public GameObject HCRewardObj;

    public GameObject FinishObj;

    public GameObject IconAtt;
    public GameObject IconDef;
    public GameObject IconPro;
    
    public GameObject KeySprite, KeyX, KeyLabel;
    public GameObject XSprite;
    public GameObject RewardRect;

    public UISlider ProgressBar;
    public UILabel ProgressLabel;
    public TextAsset File;

    /// <summary>
    /// Keeps Update idle until a DailyQuest has been assigned and laid out.
    /// </summary>
    private bool m_initialised = false;

    /// <summary>
    /// DailyQuest must be set before this is called, as DailyQuestPanelControl.FillQuestContainer
    /// does.
    /// </summary>
    public void Initialise()
    {
        UIState = DailyQuest.State;
        if(DailyQuest.QuestColor != -1)
        {
            // Colored quests get the translated color name as a label parameter for the title
            // text.
            UILabelParameters param = Title.gameObject.AddComponent<UILabelParameters>();
            param.Parameters = new System.Collections.Generic.List<string>();
            string s = TranslationBase.Instance.GetTranslationFor("Color_" + DailyQuest.QuestColor);
            param.Parameters.Add(s);
        }
        
        Title.text = DailyQuest.ID;
        
        // At most one of these four is non-zero, because all come from the single DailyRewardType.
        int hardReward = DailyQuest.DailyRewardType == DailyRewardType.HARD ? DailyQuest.rewardCount : 0;
        int xpReward = DailyQuest.DailyRewardType == DailyRewardType.XP ? DailyQuest.rewardCount : 0;
        int softReward = DailyQuest.DailyRewardType == DailyRewardType.SOFT ? DailyQuest.rewardCount : 0;
        int cardReward = DailyQuest.DailyRewardType == DailyRewardType.CARD ? DailyQuest.rewardCount : 0;
    
        FinishObj.SetActive(false);
        XSprite.SetActive(true);

        // The claim button exists only while the reward is claimable.
        RewardButton.gameObject.SetActive(DailyQuest.State == SuccesState.Unlocked);
        RewardButton.enabled = DailyQuest.State == SuccesState.Unlocked;

        RewardRect.SetActive(DailyQuest.State == SuccesState.Locked);

        // for finish ui
        if(DailyQuest.State == SuccesState.Completed) 
        {
            InitialiseCompleteState(hardReward, xpReward, softReward);
            m_initialised = true;
            return;
        }

        // Each check overwrites the label, but at most one reward is non-zero; a CARD reward shows
        // its count with no icon enabled.
        RewardCountLabel.text = " ";
        
        if (xpReward > 0) 
        {
            RewardCountLabel.text = xpReward.ToString();
        }
        if (softReward > 0) 
        {
            RewardCountLabel.text = softReward.ToString();
        }
        if (hardReward > 0) 
        {
            RewardCountLabel.text = hardReward.ToString();
        }
        if (cardReward > 0) 
        {
            RewardCountLabel.text = cardReward.ToString();
        }

        XPRewardObj.SetActive(xpReward > 0);
        SCRewardObj.SetActive(softReward > 0);
        HCRewardObj.SetActive(hardReward > 0);

        m_initialised = true;
    }

    private void InitialiseCompleteState(int HCCount, int xpCount, int SoftCount)
    {
        Color active = new Color(208 / 255f, 208 / 255f, 208 / 255f, 117 / 255f);
        Color disable = new Color(90 / 255f, 88 / 255f, 86 / 255f, 90 / 255f);

        FinishObj.SetActive(true);

        Color c = GameTools.PlayerColor;
        c.a = 0.5f;
        UILabel label = FinishObj.GetComponentInChildren<UILabel>();
        label.effectColor = c;
        label.color = GameTools.PlayerColor;

        // Random.Range with int bounds excludes the maximum, so the stamp tilts from -10 to 9
        // degrees and is nudged by -20 to 19 horizontally and -10 to 19 vertically.
        FinishObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-10, 10)));
        FinishObj.transform.localPosition += new Vector3(Random.Range(-20, 20), Random.Range(-10, 20), 0);

        RewardCountLabel.color = disable;
        foreach(UIWidget widget in XSprite.GetComponentsInChildren<UIWidget>())
        {
            widget.color = disable;
        }
        KeyLabel.GetComponent<UIWidget>().color = disable;
        KeySprite.GetComponent<UIWidget>().color = disable;
        KeyX.GetComponent<UIWidget>().color = disable;

        XPRewardObj.GetComponent<UILabel>().color = disable;
        XPRewardObj.GetComponent<UILabel>().effectColor = active;

        SCRewardObj.GetComponent<UIWidget>().color = active;
        HCRewardObj.GetComponent<UIWidget>().color = active;

        XPRewardObj.SetActive(xpCount > 0);
        SCRewardObj.SetActive(SoftCount > 0);
        HCRewardObj.SetActive(HCCount > 0);

        if (xpCount > 0) 
        {
            RewardCountLabel.text = xpCount.ToString();
        }
        if(SoftCount > 0) 
        {
            RewardCountLabel.text = SoftCount.ToString();
        }
        if(HCCount > 0) 
        {
            RewardCountLabel.text = HCCount.ToString();
        }
    }

    public void Update()
    {
        if (!m_initialised)
            return;

        if(UIState != DailyQuest.State)
        {
            UIState = DailyQuest.State;
            // Only the move to Unlocked is handled here; the Completed look comes from Initialise
            // via SuccessAnimation.
            if (UIState == SuccesState.Unlocked) 
            {
                RewardButton.enabled = true;
                RewardButton.gameObject.SetActive(true);
            }
        }

        UpdateProgressBar();
    }
    public void UpdateProgressBar()
    {
        int total = DailyQuest.TresholdValue;
        int current = DailyQuest.GetCurrentValue();

        // Claimable or collected quests show a full bar and no count.
        if (DailyQuest.State == SuccesState.Unlocked || DailyQuest.State == SuccesState.Completed)
        {
            ProgressLabel.text = " ";
            ProgressBar.value = 1;
        }
        else
        {
            // Example: 2 of 5 shows "2/5" and 0.4; a zero threshold shows "0/1" and an empty bar
            // instead of dividing by zero.
            ProgressLabel.text = total != 0 ? current.ToString() + "/" + total : "0/1";

            if (total == 0)
            {
                ProgressBar.value = 0;
            }
            else
            {
                ProgressBar.value = (float)current / (float)total;
            }
        }
    }

    public void GetReward()
    {
        // The button is hidden first so repeated presses cannot collect the reward twice.
        RewardButton.enabled = false;
        RewardButton.gameObject.SetActive(false);

        DailyQuest.OnCollectReward();
        StartCoroutine(SuccessAnimation());

        // Each collected quest also grants one key, saved to the server and added to
        // LevelCreation's pending keys.
        GameTools.Player.Keys++;
        NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "Keys", GameTools.Player.Keys);

        LevelCreation.KeysToAdd++;
        LevelCreation.Instance.UpdateKeys();
    }

    public IEnumerator SuccessAnimation()
    {
        FinishObj.SetActive(true);
    
        // The state is now Completed, so this rebuilds the container in its finished style before
        // the bump.
        Initialise();
        yield return new WaitForSeconds(0.2f);

        GenericTool.TweenScaleBumpIn(this.gameObject, Vector3.one);
    }
}
