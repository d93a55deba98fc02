/*
 * Drives one collection entry on a card-collection screen. It splits the illustration width into
 * one slot per part, draws runs of not-yet-owned parts as merged placeholder strips, and draws
 * just-unlocked parts as card objects the player must collect. Initialise builds the strip from
 * the player's collection state, and CheckNewCardUpdate rebuilds it when new parts arrive. A
 * purchase (OnBuyAll through BuyReceived, or UnlockGatling) ends in ProcessBuyCards, which turns
 * every remaining locked part into a card and charges hard currency. Each collected card reports
 * to OnUICardCollected, which animates the price countdown and runs the completion rewards once no
 * cards or placeholders remain; potion items also show a live boost timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectionBoard : MonoBehaviour
{
    /// <summary>
    /// The entry shown; the order of Item.Parts sets the left-to-right slot order, and slot i sits
    /// at index i.
    /// </summary>
    public CollectionItem Item;
    public GameObject LockedPartPrefab;
    public GameObject NewCardMenuPrefab;
    public GameObject CollectionCache;
    public UILabel TitleLabel;
    public GameObject CollectButton;
    public GameObject ActivationButton;
    public UILabel LabelTimer;
    public Texture DefaultTexture;
    public GameObject InformationWindow;
    public GameObject MercsValid;
    /// <summary>
    /// Part prices are static, so one SetPrices call changes them for every board; until then they
    /// hold 0.
    /// </summary>
    [NonSerialized, HideInInspector]
    public static int SilverPrice;
    [NonSerialized, HideInInspector]
    public static int GoldPrice;
    [NonSerialized, HideInInspector]
    public static int PlatiniumPrice;
    /// <summary>
    /// Card objects for just-unlocked parts still waiting to be collected; when this list and
    /// m_partList are both empty, the item counts as complete.
    /// </summary>
    private List<GameObject> m_UICardList = new List<GameObject>();
    /// <summary>
    /// Set while a boost timer reads above zero, so the activation button is hidden only on the
    /// step from running to zero, not on every tick of an already-finished timer.
    /// </summary>
    private bool m_timerWorking;
    private CollectionManagerUI UIManager;
    /// <summary>
    /// Illustration width in scaled units plus 2, divided by the part count to give the slot width.
    /// </summary>
    private int m_illuWidth;
    private GameObject m_Illu;
    private bool m_textureLoaded;
    /// <summary>
    /// Background sprite of the first placeholder in the current run of consecutive locked parts;
    /// later locked parts in the run widen it instead of drawing their own, and an owned part
    /// resets it to null so the next locked part starts a new run.
    /// </summary>
    private UISprite m_curentPartLockBG;
    /// <summary>
    /// Placeholder that owns the current run's background; PutRightBorder places or removes its
    /// right shadow.
    /// </summary>
    public GameObject m_curentPartObj;
    /// <summary>
    /// Locked-part placeholders; stays unassigned until Initialise gets past its zero-parts check.
    /// </summary>
    private List<GameObject> m_partList;
    /// <summary>
    /// m_moneyAnimation marks a running MoneyAnimation; m_moneyValue is the number on the label and
    /// m_moneyDestination is where it stops counting down.
    /// </summary>
    private bool m_moneyAnimation;
    private int m_moneyDestination;
    private int m_moneyValue;

    public void Start()
    {
    }

    /// <summary>
    /// Needs Initialise to have set m_Illu; the black tint lets SetIllu fade the texture in by
    /// tweening to white.
    /// </summary>
    public void AskForTexture()
    {
        this.UIManager.AskForTexture(this);
        this.m_Illu.GetComponentInChildren<UITexture>().color = new Color(0f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Unloads whatever texture is shown and puts back DefaultTexture tinted black, matching the
    /// state AskForTexture leaves before a texture arrives.
    /// </summary>
    public void ReleaseTexture()
    {
        UITexture texture = this.m_Illu.GetComponentInChildren<UITexture>();
        if (texture == null)
        {
            return;
        }
        if (texture.mainTexture != null)
        {
            Resources.UnloadAsset(texture.mainTexture);
        }
        texture.mainTexture = this.DefaultTexture;
        texture.color = Color.black;
    }

    /// <summary>
    /// A null texture is ignored, so the black placeholder stays; otherwise the colour tweens to
    /// white over 0.5 s.
    /// </summary>
    public void SetIllu(Texture texture)
    {
        if ((texture == null) || (this.m_Illu.GetComponentInChildren<UITexture>() == null))
        {
            return;
        }
        this.m_Illu.GetComponentInChildren<UITexture>().mainTexture = texture;
        TweenColor.Begin(this.m_Illu, 0.5f, Color.white);
    }

    /// <summary>
    /// Moves this item's parts from the collection's NeedCardPart set onto the item, marking them
    /// unlocked and copying their just-unlocked state. Removing from NeedCardPart inside the loop
    /// is fine because the loop walks Item.Parts, not that set. When any part moved, all
    /// placeholders are destroyed and Initialise rebuilds the strip; cards that already exist are
    /// kept because Initialise checks HasCardMenu.
    /// </summary>
    public void CheckNewCardUpdate()
    {
        bool flag = false;
        foreach (CollectionPart part in this.Item.Parts)
        {
            if (GameTools.Player.Collection.NeedCardPart.Contains(part))
            {
                part.Unlocked = true;
                part.JustUnlocked = GameTools.Player.Collection.IsItemJustUnlocked(this.Item.ID + "_" + part.ID);
                flag = true;
                GameTools.Player.Collection.NeedCardPart.Remove(part);
            }
        }
        if (flag)
        {
            // Walks backwards so RemoveAt never shifts an index not yet visited.
            for (int i = this.m_partList.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(this.m_partList[i]);
                this.m_partList.RemoveAt(i);
            }
            this.Initialise(this.UIManager);
        }
    }

    /// <summary>
    /// Builds the strip. Each owned part ends the current placeholder run, and each locked part
    /// either starts a run or joins it. Also names the board and fills the title and buttons.
    /// </summary>
    public void Initialise(CollectionManagerUI managerUI)
    {
        UILabel label;
        this.UIManager = managerUI;
        // Zero-padded index, e.g. index 7 gives "Collection_007".
        base.gameObject.name = "Collection_" + $"{this.Item.index:000}";
        this.m_Illu = base.transform.FindChild("CollectionIllu").gameObject;
        this.m_illuWidth = (int) (this.m_Illu.GetComponentInChildren<UITexture>().width * this.m_Illu.transform.localScale.x);
        this.m_illuWidth += 2;
        // With no parts this returns before m_partList is created and before SetButtonState and
        // the title are set.
        if (this.Item.Parts.Count == 0)
        {
            return;
        }
        // Slot width per part, with the remainder dropped: a 300-wide illustration at scale 1
        // gives 302, and 4 parts give slots of 75.
        int num = this.m_illuWidth / this.Item.Parts.Count;
        int num2 = 0;
        this.m_partList = new List<GameObject>();
        this.m_curentPartObj = null;
        this.m_curentPartLockBG = null;
        for (int i = 0; i < this.Item.Parts.Count; i++)
        {
            bool flag = false;
            // Owned part. If it is also just unlocked, its card is created unless one already
            // exists, so a rebuild does not duplicate cards.
            if (GameTools.Player.Collection.GetPartState(this.Item.ID + "_" + this.Item.Parts[i].ID))
            {
                flag = this.Item.Parts[i].JustUnlocked;
                if (flag)
                {
                    num2 += GetPartPrice(this.Item.Parts[i]);
                    if (!this.HasCardMenu(this.Item.Parts[i]))
                    {
                        this.CreateNewCardMenu(num, i, this.Item.Parts[i], false);
                    }
                }
                // An owned part ends the current run: the run's right shadow is placed at the edge
                // of its merged background, then the run is cleared.
                this.PutRightBorder(true);
                this.m_curentPartLockBG = null;
                this.m_curentPartObj = null;
            }
            else
            {
                num2 += GetPartPrice(this.Item.Parts[i]);
                GameObject item = UnityEngine.Object.Instantiate(this.LockedPartPrefab) as GameObject;
                this.m_partList.Add(item);
                // True only for the first locked part after an owned part (or at the start). That
                // part keeps its BG; later parts destroy theirs.
                bool newCurrentPartLock = this.m_curentPartLockBG == null;
                if (newCurrentPartLock)
                {
                    this.m_curentPartLockBG = item.transform.Find("BG").GetComponentInChildren<UISprite>();
                    this.m_curentPartObj = item;
                }
                else
                {
                    // Object.Destroy is deferred to the end of the frame, so the
                    // GetComponentsInChildren call below still returns this BG, and
                    // ManipulateSprites adds this slot's width to the run's background.
                    UnityEngine.Object.Destroy(item.transform.Find("BG").gameObject);
                }
                item.transform.parent = this.CollectionCache.transform;
                item.transform.localScale = Vector3.one;
                foreach (UISprite sprite in item.GetComponentsInChildren<UISprite>())
                {
                    this.ManipulateSprites(sprite, i, num, newCurrentPartLock);
                }
                label = item.GetComponentInChildren<UILabel>();
                if (label != null)
                {
                    // GDC parts get a fixed label that depends on whether the item is
                    // Skin_Premium; other parts show their 1-based number in dark grey (part ID 0
                    // shows "1").
                    if (this.Item.Parts[i].Rarity == CollectionRarity.GDC)
                    {
                        if (this.Item.CollecType != CollectionType.Skin_Premium)
                        {
                            label.text = "CGRL1";
                        }
                        else
                        {
                            label.text = "CSUD0";
                        }
                    }
                    else
                    {
                        label.text = (this.Item.Parts[i].ID + 1).ToString();
                        label.color = new Color(0.25f, 0.25f, 0.25f);
                    }
                }
                if (flag)
                {
                    label.gameObject.SetActive(false);
                }
                // Centre of slot i: with 75-wide slots, part 0 sits at 37 and part 2 at 187.
                item.transform.localPosition = new Vector3((float) ((num / 2) + (i * num)), 0f, 0f);
                // A locked last part means the run reaches the right edge, so its right shadow is
                // removed rather than placed.
                if (i == (this.Item.Parts.Count - 1))
                {
                    this.PutRightBorder(false);
                }
            }
        }
        this.SetButtonState();
        this.TitleLabel.text = this.Item.Title;
    }

    /// <summary>
    /// Three cases. If placeholders remain, the collect button's state and the activation button
    /// both depend on a zero price. If cards are still pending, both buttons are hidden. If
    /// everything is owned, Mercenary and Boss items get the validation stamp, while other types
    /// get the activation button, plus the timer for an active potion.
    /// </summary>
    public void SetButtonState()
    {
        BuyCardButton component = this.CollectButton.GetComponent<BuyCardButton>();
        if (this.m_partList.Count == 0)
        {
            if (this.m_UICardList.Count == 0)
            {
                if ((this.Item.CollecType != CollectionType.Mercenary) && (this.Item.CollecType != CollectionType.Boss))
                {
                    bool equipState = false;
                    this.CollectButton.SetActive(false);
                    this.ActivationButton.SetActive(true);
                    int result = 0;
                    // The equip state is only asked for numeric IDs; any other ID leaves it false,
                    // which for a potion hides the timer.
                    if (int.TryParse(this.Item.ID, out result))
                    {
                        equipState = this.ActivationButton.GetComponent<CollectionFamePin>().SetEquipState();
                    }
                    if (this.Item.CollecType == CollectionType.Potion)
                    {
                        if (equipState)
                        {
                            this.LabelTimer.gameObject.SetActive(true);
                            this.SetTimerValue();
                            base.StartCoroutine(this.UpdateTimer());
                        }
                        else
                        {
                            this.LabelTimer.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    this.EnableMercsValidation();
                    this.ActivationButton.SetActive(false);
                    this.CollectButton.SetActive(false);
                }
            }
            else
            {
                this.ActivationButton.SetActive(false);
                this.CollectButton.SetActive(false);
            }
        }
        else
        {
            component.SetButtonState(this.GetPrice(false) == 0);
            this.ActivationButton.SetActive(this.GetPrice(false) == 0);
        }
    }

    /// <summary>
    /// Shows the validation stamp in the player colour with a random tilt of -20 to 20 degrees, and
    /// adds a random offset of 30 to 100 on x and -5 to 15 on y to its current position.
    /// </summary>
    private void EnableMercsValidation()
    {
        this.MercsValid.SetActive(true);
        if (this.MercsValid.GetComponentInChildren<UISprite>() != null)
        {
            this.MercsValid.GetComponentInChildren<UISprite>().color = GameTools.PlayerColor;
        }
        this.MercsValid.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (UnityEngine.Random.value * 40f) - 20f));
        this.MercsValid.transform.localPosition += new Vector3(UnityEngine.Random.value * 70f + 30, (UnityEngine.Random.value * 20f) - 5, 0);
    }

    /// <summary>
    /// Unity stops a MonoBehaviour's coroutines when its object is deactivated, so the timer
    /// coroutine is restarted here if the timer label was showing.
    /// </summary>
    private void OnEnable()
    {
        if (this.LabelTimer.gameObject.activeSelf)
        {
            base.StartCoroutine(this.UpdateTimer());
        }
    }

    /// <summary>
    /// Refreshes the label every 0.1 s until the coroutine is stopped.
    /// </summary>
    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            this.SetTimerValue();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Only IDs "100", "101" and "102" read a boost time; any other ID shows 00:00:00. For example,
    /// 3725 s gives 62 total minutes, so 1 hour, 2 minutes and 5 seconds: "01:02:05".
    /// </summary>
    private void SetTimerValue()
    {
        int remaining = 0;
        if (this.Item.ID == "100")
        {
            remaining = GameTools.Player.BoostXPRemainingTime;
        }
        else if (this.Item.ID == "101")
        {
            remaining = GameTools.Player.BoostGoldRemainingTime;
        }
        else if (this.Item.ID == "102")
        {
            remaining = GameTools.Player.BoostChanceRemainingTime;
        }
        // When the remaining time reaches zero after having run, the activation button is disabled
        // and hidden.
        if (remaining > 0)
        {
            this.m_timerWorking = true;
        }
        else if (this.m_timerWorking)
        {
            this.m_timerWorking = false;
            this.ActivationButton.collider.enabled = false;
            this.ActivationButton.SetActive(false);
        }
        int totalMinutes = remaining / 60;
        int hours = totalMinutes / 60;
        int minutes = totalMinutes - (hours * 60);
        int seconds = remaining - (totalMinutes * 60);
        this.LabelTimer.text = $"{hours:00}:{minutes:00}:{seconds:00}";
    }

    /// <summary>
    /// Adjusts one sprite of a placeholder by its name. newCurrentPartLock says whether this
    /// placeholder starts a run.
    /// </summary>
    private void ManipulateSprites(UISprite sprite, int i, int partsItemWidth, bool newCurrentPartLock)
    {
        if (sprite.name == "rarity")
        {
            // The rarity badge is capped at slot width + 2 and kept square; GDC parts hide it.
            if (sprite.width > (partsItemWidth + 2))
            {
                sprite.width = partsItemWidth + 2;
            }
            sprite.height = sprite.width;
            if (this.Item.Parts[i].Rarity == CollectionRarity.Normal)
            {
                sprite.color = new Color(0.75f, 0.75f, 0.75f);
            }
            if (this.Item.Parts[i].Rarity == CollectionRarity.Gold)
            {
                sprite.color = new Color(1f, 0.8f, 0.25f);
            }
            if (this.Item.Parts[i].Rarity == CollectionRarity.GDC)
            {
                sprite.gameObject.SetActive(false);
            }
        }
        // The first placeholder of a run sets the shared BG to one slot wide, with its left edge
        // at -w/2 + 2 (w = 75 gives -35). Each later part in the run adds w to that width.
        if (sprite.name == "BG")
        {
            if (newCurrentPartLock)
            {
                this.m_curentPartLockBG.width = partsItemWidth;
                this.m_curentPartLockBG.transform.localPosition = new Vector3((float) ((-partsItemWidth / 2) + 2), sprite.transform.localPosition.y, 0f);
                sprite.alpha = 0.8627451f;
            }
            else
            {
                this.m_curentPartLockBG.width += partsItemWidth;
            }
        }
        // The left-edge shadow is kept only at the start of a run that is not the first slot; it
        // sits at -w/2 - 3.
        if (sprite.name == "Split_Shadow_Right")
        {
            if (newCurrentPartLock && (i != 0))
            {
                sprite.transform.localPosition = new Vector3((float) (((-partsItemWidth / 2) - 2) - 1), sprite.transform.localPosition.y, 0f);
            }
            else
            {
                UnityEngine.Object.Destroy(sprite.gameObject);
            }
        }
        // The divider is kept only between parts inside a run, so the run's first part drops it.
        if (sprite.name == "Split")
        {
            if (newCurrentPartLock)
            {
                UnityEngine.Object.Destroy(sprite.gameObject);
            }
            else
            {
                sprite.transform.localPosition = new Vector3((float) (((-partsItemWidth / 2) - 2) - 1), sprite.transform.localPosition.y, 0f);
            }
        }
        // Only the run's first part keeps its right shadow; PutRightBorder later positions it or
        // removes it.
        if (sprite.name == "Split_Shadow")
        {
            if (!newCurrentPartLock)
            {
                UnityEngine.Object.Destroy(sprite.gameObject);
            }
        }
    }

    /// <summary>
    /// Moves the run's right shadow to BG width + BG x + 4; for example, a two-slot run with
    /// 75-wide slots gives 150 - 35 + 4 = 119. Passing false removes the shadow instead. It does
    /// nothing when no run is open.
    /// </summary>
    private void PutRightBorder(bool enable)
    {
        if (this.m_curentPartObj != null)
        {
            foreach (UISprite sprite in this.m_curentPartObj.GetComponentsInChildren<UISprite>())
            {
                if (sprite.name == "Split_Shadow")
                {
                    if (enable)
                    {
                        sprite.transform.localPosition = new Vector3(((float) this.m_curentPartLockBG.width) + this.m_curentPartLockBG.transform.localPosition.x, sprite.transform.localPosition.y, 0f) + new Vector3(4f, 0f, 0f);
                        continue;
                    }
                    UnityEngine.Object.Destroy(sprite.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Pins a medal, title or skin only when the ID is numeric and the item is owned. A potion is
    /// activated only when it is not already active: its initial time is set, and the start stamp
    /// uses realtimeSinceStartup, which ignores time scale. Needs a GridCollection ancestor to
    /// refresh the pinned list.
    /// </summary>
    public void ClicEquipButton()
    {
        if (this.Item.CollecType == CollectionType.GradeMedal)
        {
            int result = 0;
            if (int.TryParse(this.Item.ID, out result) && CollectionManager.HasItem(result, true))
            {
                GameTools.Player.SwitchPinMedal(result);
            }
        }
        else if (this.Item.CollecType == CollectionType.Title)
        {
            int num2 = 0;
            if (int.TryParse(this.Item.ID, out num2) && CollectionManager.HasItem(num2, true))
            {
                GameTools.Player.SwitchPinTitle(num2);
            }
        }
        else if ((this.Item.CollecType == CollectionType.Skin) || (this.Item.CollecType == CollectionType.Skin_Premium))
        {
            int num3 = 0;
            if (int.TryParse(this.Item.ID, out num3) && CollectionManager.HasItem(num3, true))
            {
                GameTools.Player.SwitchSkin(num3, true);
            }
        }
        if ((this.Item.CollecType == CollectionType.Potion) && !this.GetEquipState())
        {
            int result = 0;
            if (int.TryParse(this.Item.ID, out result))
            {
                NetworkWrapper.Instance.ActivateBoost(this.Item.ID, null);
                if (this.Item.ID == "100")
                {
                    GameTools.Player.BoostXPInitialTime = 0x15180;
                    SuccesManager.Instance.SetVarData("AP023", 1);
                }
                else if (this.Item.ID == "101")
                {
                    GameTools.Player.BoostGoldInitialTime = 0x15180;
                    SuccesManager.Instance.SetVarData("AP024", 1);
                }
                else if (this.Item.ID == "102")
                {
                    GameTools.Player.BoostChanceInitialTime = 900;
                    SuccesManager.Instance.SetVarData("AP003", 1);
                }
                GameTools.Player.TimerBoostStart = Time.realtimeSinceStartup;
            }
        }
        base.GetComponentInParent<GridCollection>().ChangePinnedList();
    }

    /// <summary>
    /// Returns false for non-numeric IDs and for any type not listed, such as Mercenary or Boss.
    /// </summary>
    public bool GetEquipState()
    {
        switch (this.Item.CollecType)
        {
            case CollectionType.GradeMedal:
            {
                int result = 0;
                if (int.TryParse(this.Item.ID, out result))
                {
                    if (GameTools.Player.IsMedalPinned(result))
                    {
                        return true;
                    }
                    return false;
                }
                break;
            }
            case CollectionType.Title:
            {
                int num2 = 0;
                if (int.TryParse(this.Item.ID, out num2))
                {
                    if (GameTools.Player.IsTitlePinned(num2))
                    {
                        return true;
                    }
                    return false;
                }
                break;
            }
            case CollectionType.Skin:
            {
                int num3 = 0;
                if (int.TryParse(this.Item.ID, out num3))
                {
                    if (GameTools.Player.IsSkinPinned(num3))
                    {
                        return true;
                    }
                    return false;
                }
                break;
            }
            case CollectionType.Skin_Premium:
            {
                int num4 = 0;
                if (int.TryParse(this.Item.ID, out num4))
                {
                    if (GameTools.Player.IsSkinPinned(num4))
                    {
                        return true;
                    }
                    return false;
                }
                break;
            }
            case CollectionType.Potion:
            {
                int num5 = 0;
                if (int.TryParse(this.Item.ID, out num5))
                {
                    if (GameTools.Player.IsBoostActivated(num5))
                    {
                        return true;
                    }
                    return false;
                }
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// An incomplete item shows its price; a complete one shows the price only for Mercenary and is
    /// blank otherwise.
    /// </summary>
    public string GetButtonText(bool complete)
    {
        if (!complete)
        {
            int num = this.GetPrice(false);
            return num.ToString();
        }
        switch (this.Item.CollecType)
        {
            case CollectionType.Mercenary:
                return this.GetPrice(false).ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Sums the prices of parts not yet owned. When RealCostRemaining is false, just-unlocked parts
    /// still count until their cards are collected. Example: one locked Normal part, one
    /// just-unlocked Gold part and one owned part give SilverPrice + GoldPrice for false, and
    /// SilverPrice for true.
    /// </summary>
    public int GetPrice(bool RealCostRemaining = false)
    {
        int num = 0;
        for (int i = 0; i < this.Item.Parts.Count; i++)
        {
            if (!GameTools.Player.Collection.GetPartState(this.Item.ID + "_" + this.Item.Parts[i].ID) || (this.Item.Parts[i].JustUnlocked && !RealCostRemaining))
            {
                num += GetPartPrice(this.Item.Parts[i]);
            }
        }
        return num;
    }

    /// <summary>
    /// Compares hard currency with the real remaining cost; when it is short, the shop popup opens
    /// and the caller gets false.
    /// </summary>
    public bool CheckMoneyAmong()
    {
        int num = this.GetPrice(true);
        if (GameTools.Player.HardCurrency < num)
        {
            this.OpenShopPopup();
            return false;
        }
        return true;
    }

    /// <summary>
    /// In the popup, refusing closes it and confirming goes to the shop through OnShopCall.
    /// </summary>
    private void OpenShopPopup()
    {
        GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        obj2.name = "OpenShopCurrencyPack";
        obj2.GetComponent<OpenShopCurencyPage>().Initialise(0, 0, null, true);
        obj2.GetComponent<OpenShopCurencyPage>().RefuseAction = new ButtonValidate.PressedAction(this.DestroyShopPopup);
        obj2.GetComponent<OpenShopCurencyPage>().ValidateAction = new ButtonValidate.PressedAction(this.OnShopCall);
    }

    /// <summary>
    /// Gathers one shop index for each part not yet owned, keyed by item ID and rarity value + 1
    /// (Normal gives 1 when it is the enum's first value), and sends them in a single Buy request.
    /// </summary>
    public void OnBuyAll()
    {
        if (this.CheckMoneyAmong())
        {
            List<int> ItemsIndex = new List<int>();
            for (int i = 0; i < this.Item.Parts.Count; i++)
            {
                if (!GameTools.Player.Collection.GetPartState(this.Item.ID + "_" + this.Item.Parts[i].ID))
                {
                    string key = $"TACTILEWARS_{this.Item.ID}_{((int) this.Item.Parts[i].Rarity) + 1}";
                    Logger.LogError(key, LogLevel.Info, "NONE");
                    ItemsIndex.Add(ShopInfo.Instance.DictionaryCards[key]);
                }
            }
            NetworkWrapper.Instance.Buy(ItemsIndex, new Action<HttpServiceJSONCall.ConnectionState, SimpleJSON.JSONNode>(this.BuyReceived));
        }
    }

    /// <summary>
    /// On error the retry is cancelled and the JSON reason is compared in its quoted string form;
    /// on success the cards are handed out.
    /// </summary>
    private void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            string str = jsonNode["reason"].ToString();
            if (str == "\"PAIDFAILED\"")
            {
                Logger.LogError(" ! PAIDFAILED !", LogLevel.Info, "NONE");
            }
        }
        else
        {
            this.ProcessBuyCards();
        }
    }

    /// <summary>
    /// Only an Ok status continues; the 0.3 s wait delays ProcessBuyCards.
    /// </summary>
    public void UnlockGatling(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Ok)
        {
            base.StartCoroutine(this.WaitBeforProcessCard());
        }
    }

    private IEnumerator WaitBeforProcessCard()
    {
        yield return new WaitForSeconds(0.3f);
        this.ProcessBuyCards();
    }

    /// <summary>
    /// The order matters: the price is read before UnlockFullItem marks the parts as owned, because
    /// after that both GetPrice(true) and the GetPartState checks below would see nothing left.
    /// Expects at least one part, since the slot width divides by the count.
    /// </summary>
    public void ProcessBuyCards()
    {
        int num = this.GetPrice(true);
        this.SetButtonState();
        this.m_Illu = base.transform.FindChild("CollectionIllu").gameObject;
        this.m_illuWidth = (int) (this.m_Illu.GetComponentInChildren<UITexture>().width * this.m_Illu.transform.localScale.x);
        this.m_illuWidth += 2;
        int num2 = this.m_illuWidth / this.Item.Parts.Count;
        for (int i = 0; i < this.Item.Parts.Count; i++)
        {
            if (!GameTools.Player.Collection.GetPartState(this.Item.ID + "_" + this.Item.Parts[i].ID))
            {
                this.CreateNewCardMenu(num2, i, this.Item.Parts[i], true);
            }
        }
        // Placeholders are destroyed after the cards are created, so the strip never shows an
        // empty gap.
        foreach (GameObject obj2 in this.m_partList)
        {
            UnityEngine.Object.Destroy(obj2);
        }
        this.m_partList.Clear();
        LevelCreation.Instance.ModifyPlayerHardMoney(-num, true);
        GameTools.Player.Collection.UnlockFullItem(this.Item);
        this.CollectButton.SetActive(false);
        base.GetComponentInParent<GridCollection>().UpdateProgress();
    }

    /// <summary>
    /// Both objects are found by name; "OpenShopCurrencyPack" matches the name given in
    /// OpenShopPopup.
    /// </summary>
    public void DestroyShopPopup()
    {
        Destroy(GameObject.Find("Popup"));
        Destroy(GameObject.Find("OpenShopCurrencyPack"));
    }

    /// <summary>
    /// The coroutine runs on LevelCreation so it keeps going if this board is deactivated by the
    /// switch to the shop.
    /// </summary>
    public void OnShopCall()
    {
        this.DestroyShopPopup();
        LevelCreation.Instance.OnHideFrontMenu();
        LevelCreation.Instance.CollectionToShop();
        LevelCreation.Instance.StartCoroutine(this.ShopCallCoroutine());
    }

    /// <summary>
    /// Waits 0.1 s so the shop root exists. If the shop cannot open, the view goes back to the
    /// collection; otherwise a CollectionShopListener is attached to the shop.
    /// </summary>
    private IEnumerator ShopCallCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject shopRoot = GameObject.Find("ShopRoot");
        OpenShopButton shopButton = shopRoot.GetComponent<MenuDisableOtherTask>().ShopButton;
        shopButton.PageToOpen = "TresorGridHardOnly";
        bool tryShopCallResult = shopButton.TryOpenShop();
        if (tryShopCallResult)
        {
            shopRoot.AddComponent<CollectionShopListener>();
            DisabledManager.Instance.StartCoroutine(GenericTool.FadeAndFakeScreenOutEnumerator());
        }
        else
        {
            LevelCreation.Instance.ShopToCollection();
        }
    }

    /// <summary>
    /// Builds one clickable card in slot index, renaming the board while cards are pending;
    /// OnUICardCollected restores the name. UpdateSucces is passed on to JustUnlockedPart: it is
    /// true from ProcessBuyCards and false from Initialise.
    /// </summary>
    private void CreateNewCardMenu(int partsItemWidth, int index, CollectionPart part, bool UpdateSucces)
    {
        base.gameObject.name = "AA_ForceTop_" + this.Item.ID;
        if (this.Item.ID == "13")
        {
            base.gameObject.name = "A_ForceTop_" + this.Item.ID;
        }
        GameObject item = UnityEngine.Object.Instantiate(this.NewCardMenuPrefab) as GameObject;
        this.m_UICardList.Add(item);
        item.transform.parent = this.CollectionCache.transform;
        item.transform.localScale = Vector3.one;
        // The click area matches the slot width.
        Vector3 size = (item.collider as BoxCollider).size;
        (item.collider as BoxCollider).size = new Vector3((float) partsItemWidth, size.y, size.z);
        // Slots narrower than 96 use the small card art, except for GDC parts.
        bool flag = partsItemWidth < 0x60;
        foreach (UISprite sprite in item.GetComponentsInChildren<UISprite>())
        {
            // Every sprite is first widened to slot + 4. The logo is then capped at 160, switches
            // to the small logo if it is still taller than wide, and is made square.
            sprite.width = (partsItemWidth + 2) + 2;
            int num = this.GetRarityToInt(part);
            if (sprite.name == "Card_logo")
            {
                sprite.width = Math.Min(sprite.width, 160);
                sprite.height = Math.Min(sprite.height, 160);
                if (sprite.height > sprite.width)
                {
                    sprite.spriteName = "card_logo_small";
                }
                sprite.height = sprite.width;
                if (part.Rarity == CollectionRarity.Normal)
                {
                    sprite.color = Color.white;
                }
                if (part.Rarity == CollectionRarity.Platinium)
                {
                    sprite.color = Color.black;
                }
                if (part.Rarity == CollectionRarity.GDC)
                {
                    sprite.color = Color.black;
                }
            }
            if (sprite.name == "BG")
            {
                if (flag && (part.Rarity != CollectionRarity.GDC))
                {
                    sprite.GetComponent<UISprite>().spriteName = "card_" + num + "_small";
                }
                else
                {
                    sprite.GetComponent<UISprite>().spriteName = "card_" + num;
                }
            }
            if (sprite.name == "Shadow")
            {
                sprite.width += 12;
            }
        }
        // Same slot centre as a placeholder, so the card replaces it in place.
        item.transform.localPosition = new Vector3((float) ((partsItemWidth / 2) + (index * partsItemWidth)), 0f, 0f);
        item.GetComponent<NewCardInUI>().Part = part;
        item.GetComponent<NewCardInUI>().Parent = this;
        CollectionManager.JustUnlockedPart(part.Parent.ID + "_" + part.ID, part.Rarity, UpdateSucces);
    }

    /// <summary>
    /// Entries already destroyed compare equal to null in Unity and are skipped.
    /// </summary>
    private bool HasCardMenu(CollectionPart part)
    {
        foreach (GameObject card in this.m_UICardList)
        {
            if ((card != null) && (card.GetComponent<NewCardInUI>().Part == part))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps rarity to the number used in card sprite names; an unknown rarity falls back to 1.
    /// </summary>
    private int GetRarityToInt(CollectionPart part)
    {
        if (part.Rarity == CollectionRarity.Normal)
        {
            return 1;
        }
        if (part.Rarity == CollectionRarity.Gold)
        {
            return 2;
        }
        if (part.Rarity == CollectionRarity.Platinium)
        {
            return 3;
        }
        if (part.Rarity == CollectionRarity.GDC)
        {
            return 4;
        }
        return 1;
    }

    /// <summary>
    /// Starts or extends the price countdown, then drops the card. The countdown starts at
    /// GetPrice() + the part price and stops at that value minus the part price, e.g. 250 down to
    /// 200 for a 50-price part. A card collected while it runs only lowers the target. When the
    /// last card goes and no placeholders remain, the completion runs; the name is restored either
    /// way.
    /// </summary>
    public void OnUICardCollected(GameObject card, CollectionPart part)
    {
        BuyCardButton componentInChildren = base.GetComponentInChildren<BuyCardButton>();
        if (componentInChildren != null)
        {
            if (!this.m_moneyAnimation)
            {
                this.m_moneyValue = this.GetPrice() + GetPartPrice(part);
                this.m_moneyDestination = this.m_moneyValue - GetPartPrice(part);
                base.StartCoroutine(this.MoneyAnimation(componentInChildren, part));
            }
            else
            {
                this.m_moneyDestination -= GetPartPrice(part);
            }
        }
        this.m_UICardList.Remove(card);
        if (this.m_UICardList.Count <= 0)
        {
            if (this.m_partList.Count == 0)
            {
                this.ApplyCompleteCollection();
            }
            base.gameObject.name = "Collection_" + $"{this.Item.index:000}";
        }
    }

    /// <summary>
    /// After 0.7 s, shows a "-price" label that is destroyed after 1 s. It then lowers the shown
    /// price by 1 every 0.1 s, so a drop of 50 takes 5 s. On each step the first two keys of the
    /// prism tween's curve are dropped and replaced with 0, 1, 0 keys, so the scale pulses out and
    /// back.
    /// </summary>
    private IEnumerator MoneyAnimation(BuyCardButton cardButon, CollectionPart part)
    {
        this.m_moneyAnimation = true;
        yield return new WaitForSeconds(0.7f);
        GameObject costFeedback = UnityEngine.Object.Instantiate(cardButon.Feedback, base.GetComponentInChildren<BuyCardButton>().Feedback.transform.position, Quaternion.identity) as GameObject;
        GenericTool.SetParentNGUI(costFeedback, base.GetComponentInChildren<BuyCardButton>().Feedback.transform.parent.gameObject);
        costFeedback.GetComponent<UILabel>().text = "-" + GetPartPrice(part).ToString();
        costFeedback.SetActive(true);
        UnityEngine.Object.Destroy(costFeedback, 1f);
        UILabel moneyLabel = base.GetComponentInChildren<BuyCardButton>().BuySprites.GetComponentInChildren<UILabel>();
        while (this.m_moneyValue > this.m_moneyDestination)
        {
            this.m_moneyValue--;
            TweenScale tween = TweenScale.Begin(base.GetComponentInChildren<BuyCardButton>().SpritePrism.gameObject, 0.1f, (Vector3.one * 1.5f));
            tween.animationCurve.RemoveKey(0);
            tween.animationCurve.RemoveKey(0);
            tween.animationCurve.AddKey(0f, 0f);
            tween.animationCurve.AddKey(0.5f, 1f);
            tween.animationCurve.AddKey(1f, 0f);
            moneyLabel.text = this.m_moneyValue.ToString();
            yield return new WaitForSeconds(0.1f);
        }
        this.m_moneyAnimation = false;
    }

    /// <summary>
    /// For Mercenary and Boss items the stamp shrinks from 1.3 towards 0.91, with its curve
    /// overshooting to 1.2 at 0.8 of the way through. After 0.85 s a completion text is placed
    /// under the illustration at -0.5 times the illustration's x and z and -0.9 times its y; then
    /// the jingle plays and the completion is reported.
    /// </summary>
    private IEnumerator PlayCompletionAnimation()
    {
        if ((this.Item.CollecType == CollectionType.Mercenary) || (this.Item.CollecType == CollectionType.Boss))
        {
            TweenScale shockAllCards = TweenScale.Begin(this.MercsValid, 0.2f, (Vector3.one * 0.91f));
            shockAllCards.from = 1.3f * Vector3.one;
            List<Keyframe> shockCurveValues = new List<Keyframe>();
            shockCurveValues.Add(new Keyframe(0f, 0f));
            shockCurveValues.Add(new Keyframe(0.8f, 1.2f));
            shockCurveValues.Add(new Keyframe(1f, 1f));
            shockAllCards.animationCurve.keys = shockCurveValues.ToArray();
        }
        yield return new WaitForSeconds(0.85f);
        GameObject collectionCompleteObject = GameObjectExtension.Instantiate("Feedbacks/CollectionCompleteText", Vector3.zero, Quaternion.identity);
        Transform collectionIllu = base.gameObject.transform.Find("CollectionIllu");
        GenericTool.SetParentNGUI(collectionCompleteObject, collectionIllu.gameObject);
        Vector3 newPosition = -0.5f * collectionIllu.localPosition;
        newPosition.y = -0.9f * collectionIllu.localPosition.y;
        collectionCompleteObject.transform.localPosition = newPosition;
        AudioController.Play("Mus_Jingle_CompleteCollection");
        Analytics.Instance.CompleteCardCollection(this.Item.Title);
    }

    /// <summary>
    /// Grants the reward for each type, then SetButtonState, which now takes the fully-owned
    /// branch.
    /// </summary>
    private void ApplyCompleteCollection()
    {
        base.StartCoroutine(this.PlayCompletionAnimation());
        switch (this.Item.CollecType)
        {
            case CollectionType.Mercenary:
                GameTools.Player.UnlockMercenary(MercenariesManager.Instance.GetMercenaryId(this.Item.Title));
                break;

            case CollectionType.Title:
                SuccesManager.Instance.AddVarData("AP022", 1);
                DailyQuestSingleton.Instance.PushDailyQuest("M3025", 1);
                break;

            case CollectionType.GradeMedal:
                DailyQuestSingleton.Instance.PushDailyQuest("M3021", 1);
                SuccesManager.Instance.AddVarData("AP021", 1);
                break;

            case CollectionType.Skin:
                SuccesManager.Instance.AddVarData("AP034", 1);
                Analytics.Instance.GetSkin(this.Item.ID, false);
                break;

            case CollectionType.Skin_Premium:
                SuccesManager.Instance.AddVarData("AP034", 1);
                Analytics.Instance.GetSkin(this.Item.ID, true);
                break;

            case CollectionType.Boss:
                SuccesManager.Instance.AddVarData("AP037", 1, true);
                break;
        }
        this.SetButtonState();
    }

    /// <summary>
    /// GDC parts are free; a rarity not listed costs 1000.
    /// </summary>
    public static int GetPartPrice(CollectionPart collectionPart)
    {
        if (collectionPart.Rarity == CollectionRarity.Normal)
        {
            return SilverPrice;
        }
        if (collectionPart.Rarity == CollectionRarity.Gold)
        {
            return GoldPrice;
        }
        if (collectionPart.Rarity == CollectionRarity.Platinium)
        {
            return PlatiniumPrice;
        }
        if (collectionPart.Rarity == CollectionRarity.GDC)
        {
            return 0;
        }
        return 0x3e8;
    }

    /// <summary>
    /// Although called on one board, it writes the static prices shared by all boards.
    /// </summary>
    public void SetPrices(int silverPrice, int goldPrice, int platiniumPrice)
    {
        SilverPrice = silverPrice;
        GoldPrice = goldPrice;
        PlatiniumPrice = platiniumPrice;
    }

    public void ShowInformationWindow()
    {
        this.ShowInformationWindow(true);
    }

    public void HideInformationWindow()
    {
        this.ShowInformationWindow(false);
    }

    /// <summary>
    /// While the window is open, placeholder labels are made transparent and pending cards are
    /// deactivated; closing reverses both.
    /// </summary>
    public void ShowInformationWindow(bool showWindow)
    {
        this.InformationWindow.SetActive(showWindow);
        foreach (GameObject obj2 in this.m_partList)
        {
            foreach (UILabel label in obj2.GetComponentsInChildren<UILabel>())
            {
                label.alpha = !showWindow ? 1f : 0f;
            }
        }
        foreach (GameObject obj3 in this.m_UICardList)
        {
            obj3.SetActive(!showWindow);
        }
        if (showWindow)
        {
            this.InformationWindow.GetComponentInChildren<UILabel>().text = this.Item.Description;
            AudioController.Play("Gui_Collection_Popup_Description_In");
        }
        else
        {
            AudioController.Play("Gui_Click_Gen");
        }
    }
}
