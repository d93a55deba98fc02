/*
 * Runs the boss workshop screen. Opening it loads the saved boss into two copies, fills the
 * inventory and the module slots, and spawns a preview model rendered into a UI texture.
 * CurrentData takes every slot choice, while BossData takes a choice only when the collection
 * reports it owned. Picking a module goes through RebuildBoss(EquipedModuleInfo, ...), which then
 * calls RebuildBoss(BossSaveData, BossSaveData). That overload compares snapshots, swaps only the
 * changed parts on the model, saves, recolours unowned parts and publishes the boss once all six
 * parts are owned. Activation, test fights and tutorial steps also run from here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BossPartCannonType = BossMonoBehavior.BossPartCannonType;
using SimpleJSON;

public class BossWorkShopRoot : MonoBehaviour
{
    public UITexture BossViewTexture;
    public BossInventory Inventory;
    public BossModuleRoot ModuleRoot;
    public GameObject PreviewPanel;
    public BossCollectionData CollectionDatas;
    public GameObject BossRealViewBG;
    public GameObject BossRealViewRoot;
    public GameObject RightPanel;
    public GameObject RightPanelTuto;
    public GameObject ButtonRoot;
    public GameObject UpgradeRoot;
    public GameObject EquipeButton;
    public GameObject PreviewParent;
    public GameObject CloseButton;
    public BossSaveData BossData;
    /// <summary>
    /// Editable copy that takes every selection, including modules or upgrades not yet unlocked;
    /// the inventory and EquipeButton follow this copy.
    /// </summary>
    public BossSaveData CurrentData;
    /// <summary>
    /// An empty delegate by default, so Close can invoke it without a null check.
    /// </summary>
    public Action OnClose = delegate
    {
    };

    public GameObject ButtonActivate;
    public UILabel ActivatePriceLabel;
    public GameObject ActivatedButton;

    /// <summary>
    /// Overwritten from the shop token price in OnOpenWorkshop; ActiveBoss does nothing while it is
    /// below 1.
    /// </summary>
    public int ActivatePrice = 5;
    
    private BossInfoContainer m_bossInfos;
    private BossModuleInfo m_moduleInfo;
    private GameObject m_bossGameObject;
    private bool m_tutoMode = false;
    /// <summary>
    /// Set while a buy request is pending so repeated ActiveBoss calls return early;
    /// BuyActivateReceived clears it.
    /// </summary>
    private bool m_waitResponse = false;

    /// <summary>
    /// Start calls this only when GameTools.Player is null. It rebuilds all workshop state from
    /// scratch. The data copies must exist before the inventory and slots are initialised, and
    /// BuildBoss must come after them because it reads both BossData and CurrentData.
    /// </summary>
    public void OnOpenWorkshop()
    {
        ActivatePrice = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.BossActivation);
        // A zero or negative price leaves the label's existing text untouched.
        if (ActivatePrice > 0)
        {
            ActivatePriceLabel.text = ActivatePrice.ToString();
        }
        
        RightPanelTuto.SetActive(m_tutoMode);
        EquipeButton.GetComponent<EquipeModuleButton>().Clear();

        if (GameTools.Player != null)
        {
            // A copy, so workshop edits reach the player's save data only when SaveBoss or
            // UnlockModule assign it back.
            BossData = new BossSaveData(GameTools.Player.SaveBossData);
        }
        else
        {
            BossData = new BossSaveData();
            BossData.Load();
        }
        // Both copies match on open; they diverge once a locked module is previewed.
        CurrentData = new BossSaveData(BossData);

        FindBossRoot();
        GetModuleInfo();

        CollectionDatas = new BossCollectionData();
        CollectionDatas.Initialise();
		// In tutorial mode BossData is swapped to the empty data after CurrentData was copied. The
		// slots and the model then start empty, while CurrentData and the inventory still hold the
		// loaded boss.
		if(m_tutoMode)
		{
			BossData = BossSaveData.EmptyData;
			CollectionDatas.CreateDefault();
		}

        Inventory.Initialise(m_moduleInfo,CurrentData, CollectionDatas);

        ModuleRoot.LongModule.OnOpening();
        ModuleRoot.ShortModuleLeft.OnOpening();
        ModuleRoot.ShortModuleRight.OnOpening();
        ModuleRoot.MoveModule.OnOpening();
        ModuleRoot.BackModule.OnOpening();
        ModuleRoot.FrontModule.OnOpening();
        // The slots load from BossData, not CurrentData, so they show the owned configuration.
        ModuleRoot.Load(BossData, m_moduleInfo);
        
        if (GameTools.Player != null)
        {
            if (GameTools.Player.BossStatus == NetworkPlayer.BossState.Destroyed)
            {
                ActivatedButton.SetActive(false);
                ButtonActivate.SetActive(true);
                
            }
            else if (GameTools.Player.BossStatus == NetworkPlayer.BossState.Active)
            {
                ActivatedButton.SetActive(true);
                ButtonActivate.SetActive(false);
                ButtonActivate.GetComponent<UIButton>().enabled = false;
            }
            else
            {
                // For the remaining state only the activated marker is hidden; ButtonActivate
                // keeps whatever state it already had.
                ActivatedButton.SetActive(false);
            }

            // Grants the full-boss achievement on opening when every part is already owned, in
            // case it was missed earlier.
            if (CurrentData.IsBossFull(CollectionDatas))
            {

                SuccesManager.Instance.AddVarData("AP029", 1, true);

            }
        }

        BuildBoss();
		// BuildBoss has just set EquipeButton from CurrentData; this overrides it, so the workshop
		// always opens with it hidden.
		EquipeButton.SetActive(false);
		BossGenericMonoBehavior bgmb = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();

		// Legs can be absent; when present, their Animator is switched off for the preview.
		if(bgmb.Legs != null)
		{
			Animator anim = bgmb.Legs.GetComponent<Animator> ();
			if(anim != null)
				anim.enabled = false;
		}
		bgmb.CheckColors ();
    }

    void Start()
    {
        if (GameTools.Player == null)
        {
            OnOpenWorkshop();
        }
    }
    
    public void Close()
    {
        OnClose();
    }

    /// <summary>
    /// Writes the empty boss save and clears the tutorial progress; GameTools.Player must not be
    /// null here.
    /// </summary>
    public void Reset()
    {
        BossSaveData.EmptyData.Save();
        GameTools.Player.BossTutoStep = 0;
        PlayerPrefs.SetInt("NeedTutoFinish", 0);
    }

    void GetModuleInfo()
    {
        m_moduleInfo = BossModuleInfo.GetModuleInfo();
    }
    
    /// <summary>
    /// Rebuilds BossData from the slots and publishes it to BossGeneric and to the player as a
    /// fresh copy. It does not persist BossData itself; RebuildBoss calls Save just before invoking
    /// this.
    /// </summary>
    public void SaveBoss()
    {
        var previousBossData = new BossSaveData(BossData);

        BossData = ModuleRoot.GetSaveData(BossData,CollectionDatas);
        BossGeneric.BossData = BossData;

        if (GameTools.Player != null)
        {
            GameTools.Player.SaveBossData = new BossSaveData(BossData);
        }

        Inventory.SetSaveData(CurrentData);
    }

    /// <summary>
    /// After unlocking, the inventory and the model colours are refreshed for CurrentData. BossData
    /// is then recomputed from the slots and saved. The player receives the same BossData instance
    /// here rather than a copy.
    /// </summary>
    public void UnlockModule(EquipedModuleInfo module, int upgradeIndex)
    {
        CollectionDatas.UnlockModule(module.Info.ID, upgradeIndex);

        Inventory.ResetCollection(CollectionDatas);
        Inventory.ResetCategory(module.Info.ModuleType, module);

        // Needs a built model: SetModuleColor reads the component from m_bossGameObject.
        SetModuleColor(CurrentData);

        var bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        bossBehaviour.CheckColors();

        BossData = ModuleRoot.GetSaveData(BossData, CollectionDatas);
        BossData.Save();

        BossGeneric.BossData = BossData;

        if (GameTools.Player != null)
        {
            GameTools.Player.SaveBossData = BossData;
        }
        
        CollectionManager.SetUpgradeIndex(module.Info.ID,upgradeIndex);

        CheckUnlockSucces();
    }

    void CheckUnlockSucces()
    {
        if (CurrentData.IsBossFull(CollectionDatas))
        {
            SuccesManager.Instance.AddVarData("AP029", 1, true);
        }
    }

    public void TutoUnlockModule(int moduleID, int upgradeIndex)
    {
        CollectionDatas.UnlockModule(moduleID, upgradeIndex);

        Inventory.ResetCollection(CollectionDatas);
    }

    /// <summary>
    /// Applies the chosen module to every outlined slot. The snapshot taken first lets the second
    /// overload detect what changed. CurrentData always takes the module, but BossData takes it
    /// only when the collection has it. The long slot checks the exact upgrade with HasUpgrade; the
    /// other slots accept any non-negative GetUpgrades result.
    /// </summary>
    public void RebuildBoss(EquipedModuleInfo currentModule,BossPartCannonType upgrade)
    {
        var previousBossData = new BossSaveData(CurrentData);

        if (ModuleRoot.LongModule.Outlined)
        {
            ModuleRoot.LongModule.SetModule(currentModule);
            CurrentData.LongCannon.ChangeModule(currentModule);
            CurrentData.LongCannon.Upgrade = upgrade;

            // EquipeButton and the preview are toggled only for the cannon slots; an Id of 0 hides
            // them.
            EquipeButton.SetActive(CurrentData.LongCannon.Id != 0);
            PreviewParent.SetActive(CurrentData.LongCannon.Id != 0);

            ModuleRoot.LongModule.SetModule(currentModule);

            if (CollectionDatas.HasUpgrade(currentModule.Info.ID, (int)upgrade))
            {
                BossData.LongCannon.ChangeModule(currentModule);
                BossData.LongCannon.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.LONG, currentModule);
        }
        if (ModuleRoot.ShortModuleLeft.Outlined)
        {
            CurrentData.Cannon1.ChangeModule(currentModule);
            CurrentData.Cannon1.Upgrade = upgrade;

            EquipeButton.SetActive(CurrentData.Cannon1.Id != 0);
            PreviewParent.SetActive(CurrentData.Cannon1.Id != 0);

            ModuleRoot.ShortModuleLeft.SetModule(currentModule);

            if (CollectionDatas.GetUpgrades(currentModule.Info.ID) >= 0)
            {
                BossData.Cannon1.ChangeModule(currentModule);
                BossData.Cannon1.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.SHORT, currentModule);
        }
        if (ModuleRoot.ShortModuleRight.Outlined)
        {
            CurrentData.Cannon0.ChangeModule(currentModule);
            CurrentData.Cannon0.Upgrade = upgrade;

            EquipeButton.SetActive(CurrentData.Cannon0.Id != 0);
            PreviewParent.SetActive(CurrentData.Cannon0.Id != 0);

            ModuleRoot.ShortModuleRight.SetModule(currentModule);
            
            if (CollectionDatas.GetUpgrades(currentModule.Info.ID) >= 0)
            {
                BossData.Cannon0.ChangeModule(currentModule);
                BossData.Cannon0.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.SHORT, currentModule);
        }
        if (ModuleRoot.MoveModule.Outlined)
        {
            // Legs and both deco slots leave CurrentData's Upgrade unchanged, although the
            // BossData branch below still copies it.
            CurrentData.Legs.ChangeModule(currentModule);
            
            ModuleRoot.MoveModule.SetModule(currentModule);

            if (CollectionDatas.GetUpgrades(currentModule.Info.ID) >= 0)
            {
                BossData.Legs.ChangeModule(currentModule);
                BossData.Legs.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.MOVE, currentModule);
        }
        if (ModuleRoot.BackModule.Outlined)
        {
            CurrentData.BackDeco.ChangeModule(currentModule);
            
            ModuleRoot.BackModule.SetModule(currentModule);

            if (CollectionDatas.GetUpgrades(currentModule.Info.ID) >= 0)
            {
                BossData.BackDeco.ChangeModule(currentModule);
                BossData.BackDeco.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.BACK_DECO, currentModule);
        }
        if (ModuleRoot.FrontModule.Outlined)
        {
            CurrentData.FrontDeco.ChangeModule(currentModule);
            
            ModuleRoot.FrontModule.SetModule(currentModule);

            if (CollectionDatas.GetUpgrades(currentModule.Info.ID) >= 0)
            {
                BossData.FrontDeco.ChangeModule(currentModule);
                BossData.FrontDeco.Upgrade = upgrade;
            }

            Inventory.ResetCategory(ModuleType.FRONT_DECO, currentModule);
        }

        // With no model, both data copies are already updated and only the visual diff is skipped.
        if (m_bossGameObject == null)
        {
            return;
        }

        RebuildBoss(CurrentData, previousBossData);
    }

    /// <summary>
    /// Cannon slots are checked at their chosen upgrade and deco slots at upgrade 0. Cannon0's
    /// result is passed second and Cannon1's third. The method returns true only when all six are
    /// owned; for example, a LongCannon set to an upgrade not yet unlocked makes it return false.
    /// </summary>
    private bool SetModuleColor(BossSaveData data)
    {
        bool legsUnlocked = CollectionDatas.HasUpgrade(data.Legs.Id, (int)data.Legs.Upgrade);
        bool backUnlocked = CollectionDatas.HasUpgrade(data.Cannon0.Id, (int)data.Cannon0.Upgrade);
        bool frontUnlocked = CollectionDatas.HasUpgrade(data.Cannon1.Id, (int)data.Cannon1.Upgrade);
        bool longUnlocked = CollectionDatas.HasUpgrade(data.LongCannon.Id, (int)data.LongCannon.Upgrade);
        bool backDecoUnlocked = CollectionDatas.HasUpgrade(data.BackDeco.Id, 0);
        bool frontDecoUnlocked = CollectionDatas.HasUpgrade(data.FrontDeco.Id, 0);

        var bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();

        bossBehaviour.SetOwnedModule(legsUnlocked, backUnlocked, frontUnlocked, longUnlocked, backDecoUnlocked, frontDecoUnlocked);

        return legsUnlocked && backUnlocked && frontUnlocked && longUnlocked && backDecoUnlocked && frontDecoUnlocked;
    }
    
    /// <summary>
    /// Only parts whose Id differs are re-instantiated. For cannons with an unchanged Id, a changed
    /// Upgrade just replays the upgrade effect, with true meaning Basic. Legs and decos ignore
    /// upgrade changes.
    /// </summary>
    public void RebuildBoss(BossSaveData data,BossSaveData oldData)
    {
        if (m_bossGameObject == null)
        {
            return;
        }

        var bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        if (data.BackDeco.Id != oldData.BackDeco.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                // Any part swap stops the preview's AutoRotate before the change.
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeBack(data.BackDeco.PrefabPath);
        }
        if (data.FrontDeco.Id != oldData.FrontDeco.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeFront(data.FrontDeco.PrefabPath);
        }
        if (data.Legs.Id != oldData.Legs.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeLegsSpeed(data.Legs.PrefabPath);
        }
        if (data.Cannon0.Id != oldData.Cannon0.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeLeft(data.Cannon0.PrefabPath, 
                data.Cannon0.Upgrade == BossPartCannonType.Basic);
        }
        else if (data.Cannon0.Upgrade != oldData.Cannon0.Upgrade)
        {
            bossBehaviour.PlayUpgradeCannon0(data.Cannon0.Upgrade == BossPartCannonType.Basic);
        }

        if (data.Cannon1.Id != oldData.Cannon1.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeRight(data.Cannon1.PrefabPath,
                data.Cannon1.Upgrade == BossPartCannonType.Basic);
        }
        else if (data.Cannon1.Upgrade != oldData.Cannon1.Upgrade)
        {
            bossBehaviour.PlayUpgradeCannon1(data.Cannon1.Upgrade == BossPartCannonType.Basic);
        }

        if (data.LongCannon.Id != oldData.LongCannon.Id)
        {
            if (m_bossGameObject.GetComponent<AutoRotate>() != null)
            {
                m_bossGameObject.GetComponent<AutoRotate>().Stop();
            }
            bossBehaviour.ChangeTop(data.LongCannon.PrefabPath, 
                data.LongCannon.Upgrade == BossPartCannonType.Basic);
        }
        else if (data.LongCannon.Upgrade != oldData.LongCannon.Upgrade)
        {
            bossBehaviour.PlayUpgradeLong(data.LongCannon.Upgrade == BossPartCannonType.Basic);
        }

        // Persists BossData, which the first overload updated only for owned modules.
        BossData.Save();

        CheckUnlockSucces();

        // Recolouring uses the passed data, normally CurrentData, so parts that are previewed but
        // not owned are marked.
        bool valid = SetModuleColor(data);

        Inventory.SetSaveData(CurrentData);

        // SaveBoss runs only when every part is owned, so the published boss never contains a
        // locked module.
        if (valid)
        SaveBoss();
    }

    /// <summary>
    /// Replaces the preview model while keeping the old model's local rotation, so a rebuild keeps
    /// the current orientation. The model is built from BossData and parented under the render
    /// spawn, whose camera target texture feeds BossViewTexture.
    /// </summary>
    void BuildBoss()
    {
        FindBossRoot();

        GameObject bossRenderGO = m_bossInfos.BossRenderSpawn;

        BossViewTexture.mainTexture = bossRenderGO.GetComponent<BossRender>().RenderCamera.targetTexture;

        Quaternion previousRotation = Quaternion.identity;

        if (m_bossGameObject != null)
        {
            previousRotation = m_bossGameObject.transform.localRotation;

            Destroy(m_bossGameObject);
        }

        // Spawned at the render spawn's position, then parented; the local scale is reset to one
        // after parenting.
        m_bossGameObject = Instantiate(Resources.Load("BossGeneric/BossGeneric"), bossRenderGO.transform.position, Quaternion.identity) as GameObject;
        BossGeneric.BuildBossModel(m_bossGameObject, BossData, true);
        m_bossGameObject.transform.parent = bossRenderGO.transform;
        m_bossGameObject.transform.localScale = Vector3.one;

        GameTools.SetLayerMask(m_bossGameObject.transform, "BossRender");

        m_bossGameObject.transform.localRotation = previousRotation;
        m_bossGameObject.AddComponent<AutoRotate>();

        var bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();

        // None means no upgrade effect is played; the flag passed is true for Basic.
        if(BossData.Cannon0.Upgrade != BossPartCannonType.None)
        {
            bossBehaviour.PlayUpgradeCannon0(BossData.Cannon0.Upgrade == BossPartCannonType.Basic);
        }
        if(BossData.Cannon1.Upgrade != BossPartCannonType.None)
        {
            bossBehaviour.PlayUpgradeCannon1(BossData.Cannon1.Upgrade == BossPartCannonType.Basic);
        }
        if(BossData.LongCannon.Upgrade != BossPartCannonType.None)
        {
            bossBehaviour.PlayUpgradeLong(BossData.LongCannon.Upgrade == BossPartCannonType.Basic);
        }

        // CurrentData can still be null when PrepareForTuto calls this before the workshop has
        // been opened.
        EquipeButton.SetActive(CurrentData != null && CurrentData.LongCannon.Id != 0);
        PreviewParent.SetActive(CurrentData != null && CurrentData.LongCannon.Id != 0);

        // Without legs, the body is placed at a fixed local Y of 6.
        if(bossBehaviour.Legs == null)
        {
            bossBehaviour.Body.transform.localPosition = new Vector3(0,6,0);
        }
	}

    /// <summary>
    /// Checks run in order: a pending request or a price below 1, then the tooltip flag at index 8,
    /// then an incomplete boss, then status. A Destroyed boss must be paid for; an Inactive one
    /// activates for free; an Active one does nothing.
    /// </summary>
    public void ActiveBoss()
    {
        bool isTrue = true;
        if (m_waitResponse || ActivatePrice < 1)
        {
            return;
        }

        // The Count > 8 check keeps the index-8 read in range.
        bool needTips = GameTools.Player != null 
             && GameTools.Player.ToolTipsNeeded != null 
             && GameTools.Player.ToolTipsNeeded.Count > 8 
             && GameTools.Player.ToolTipsNeeded[8] == isTrue;
        if (needTips)
        {
            LevelCreation.Instance.DrawTips(null,8,0.3f,new string[] {"Tuto_83"});
            return;
        }
        if (!CurrentData.IsBossFull(CollectionDatas))
        {
            LevelCreation.Instance.DrawTipText(0.3f,new string[]{"Tuto_86"});
            return;
        }

        if (GameTools.Player != null && GameTools.Player.BossStatus == NetworkPlayer.BossState.Destroyed)
        {
            // Disables the button and blocks re-entry until the buy callback answers.
            if (GameTools.Player.HardCurrency >= ActivatePrice)
            {
                m_waitResponse = true;
                ButtonActivate.GetComponent<UIButton>().enabled = false;
                
                NetworkWrapper.Instance.Buy(new List<int>(){8103},BuyActivateReceived);
               
            }
            else
            {
                // Too little currency opens the currency shop popup instead. Its name is set so
                // DestroyShopPopup can find it by name.
                GameObject shopPack = Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
                shopPack.name = "OpenShopCurrencyPack";

                (shopPack.GetComponent<OpenShopCurencyPage>()).RefuseAction = DestroyShopPopup;
                (shopPack.GetComponent<OpenShopCurencyPage>()).Initialise(0, 0, null, true);
            }
            return;
        }

        if (GameTools.Player != null && GameTools.Player.BossStatus == NetworkPlayer.BossState.Inactive)
        {
            ActivateBossInternal();
        }
    }

    public void DestroyShopPopup()
    {       
       Destroy(GameObject.Find("Popup"));
       Destroy(GameObject.Find("OpenShopCurrencyPack"));    
    }

    /// <summary>
    /// m_waitResponse is cleared in both outcomes. On error the button is re-enabled and retrying
    /// is cancelled; otherwise the boss is activated.
    /// </summary>
    void BuyActivateReceived(HttpServiceJSONCall.ConnectionState connectionState,JSONNode jsonNode)
    {
        m_waitResponse = false;

        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            ButtonActivate.GetComponent<UIButton>().enabled = true;
            
            connectionState.CancelRetry = true;

            return;
        }

        ActivateBossInternal();
    }

    /// <summary>
    /// Sets the local status to Active, so a later ActiveBoss call passes every check and does
    /// nothing; GameTools.Player must not be null.
    /// </summary>
    void ActivateBossInternal ()
    {
        AudioController.Play("Gui_Button_Attack");
        NetworkWrapper.Instance.ActivateBoss ();
        SuccesManager.Instance.AddVarData("AD023", 1, true);

        ButtonActivate.GetComponent<UIButton>().enabled = false;
        ActivatedButton.SetActive(true);
        ButtonActivate.SetActive(false);
		GameTools.Player.BossStatus = NetworkPlayer.BossState.Active;
    }

    /// <summary>
    /// Builds a temporary opponent from the player's own level, tech tree and boss.
    /// Random.Range(1,5) on ints gives 1 to 4, so the enemy colour index is never the player's. For
    /// example, with ColorID 2 it becomes 3, 4, 5 or 0.
    /// </summary>
    public void TestBoss()
    {
        AudioController.Play("Gui_Button_Fight");
        TutoMacroManager.WaitPlayerInput = false;

        LevelAttack.PlayerToAttack = new NetworkPlayer("TEMP");
        LevelAttack.PlayerToAttack.Level = GameTools.Player.Level;
        LevelAttack.PlayerToAttack.TechTree = GameTools.Player.TechTree;
        LevelAttack.PlayerToAttack.SaveBossData = GameTools.Player.SaveBossData;
       
        int randomColor = (GameTools.Player.ColorID + UnityEngine.Random.Range(1,5))%6;
        GameTools.EnemyColor = ColorTool.GetColorFromIndex(randomColor);
        LevelAttack.PlayerToAttack.Color = GameTools.EnemyColor;

        BossGeneric.BossData = GameTools.Player.SaveBossData;

        ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Test;
        LevelCreation.ComeFrom = LevelCreation.ToCreationMap.BossTest;

        // The fade starts first; the coroutine waits 0.3 seconds before loading the BOSS level.
        CameraFade.ShowFade(CameraFade.AnimationType.Fade);

        StartCoroutine(StartTestCoroutine());
    }

    IEnumerator StartTestCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        LoadingScreen.LoadLevel("BOSS");
    }

    /// <summary>
    /// Caches the container from the object tagged BossRender on first use; later calls reuse it.
    /// </summary>
    void FindBossRoot()
    {
        if (m_bossInfos == null)
        {
            m_bossInfos = GameObject.FindGameObjectWithTag("BossRender").GetComponent<BossInfoContainer>();
        }
    }
    
    /// <summary>
    /// Must run before OnOpenWorkshop for the tutorial flag to take effect there. It persists the
    /// empty boss and builds the preview from it.
    /// </summary>
    public void PrepareForTuto()
    {
        BossData = BossSaveData.EmptyData;
        BossData.Save();
        m_tutoMode = true;

        BuildBoss();

        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();        
    }
    
    /// <summary>
    /// Each TutoSet method unlocks one fixed module ID at upgrade 0 and swaps the model part using
    /// BossData's current prefab path; BossData itself is not changed.
    /// </summary>
    public void TutoSetMoveModule()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        CollectionDatas.UnlockModule(800, 0);
        bossBehaviour.ChangeLegsSpeed(BossData.Legs.PrefabPath);
    }
    
    public void TutoSetShortModuleLeft()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        CollectionDatas.UnlockModule(851, 0);
        bossBehaviour.ChangeLeft(BossData.Cannon0.PrefabPath, true);
    }
    
    public void TutoSetShortModuleRight()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        CollectionDatas.UnlockModule(850, 0);
        bossBehaviour.ChangeRight(BossData.Cannon1.PrefabPath, true);
    }
    
    public void TutoSetDecoFrontModule()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        CollectionDatas.UnlockModule(880, 0);
        bossBehaviour.ChangeFront(BossData.FrontDeco.PrefabPath);
    }
    
    public void TutoSetDecoBackModule()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();
        
        CollectionDatas.UnlockModule(860, 0);
        bossBehaviour.ChangeBack(BossData.BackDeco.PrefabPath);
    }

    public void TutoSetLongModule()
    {
        BossGenericMonoBehavior bossBehaviour = m_bossGameObject.GetComponent<BossGenericMonoBehavior>();

        CollectionDatas.UnlockModule(900, 0);
        bossBehaviour.ChangeTop(BossData.LongCannon.PrefabPath, true);
    }

    /// <summary>
    /// Coroutine: hides the editing UI, waits half a second, then fades the normal right panel in
    /// and the tutorial panel out. It then forces fixed visuals on every slot.
    /// </summary>
    public IEnumerator TutoSlideToLeft()
    {
        EquipeButton.SetActive(false);
        Inventory.gameObject.SetActive(false);
        PreviewPanel.SetActive(false);
        
        yield return new WaitForSeconds(0.5f);

        TweenAlpha.Begin(RightPanel, 0.2f, 1);
        TweenAlpha.Begin(RightPanelTuto, 0.2f, 0);
        TweenAlpha.Begin(Inventory.Panel.gameObject, 0.2f, 1);

        BossRealViewBG.SetActive(true);
        
        ModuleRoot.LongModule.ForceVisual("MissileLauncher_P1");
        ModuleRoot.ShortModuleLeft.ForceVisual("LightCannon_P1");
        ModuleRoot.ShortModuleRight.ForceVisual("MineLauncher_P1");
        ModuleRoot.MoveModule.ForceVisual("CaterpillarTracks_P1");
        ModuleRoot.FrontModule.ForceVisual("FrontDeco_01_P1");
        ModuleRoot.BackModule.ForceVisual("BackDeco_01_P1");

        yield return new WaitForSeconds(0.5f);
    }
}
