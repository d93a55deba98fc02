/*
 * Drives a boss model built from swappable modules (legs, two side cannons, a long top cannon,
 * back and front decorations) and plays the animations that swap or upgrade them. A Change method
 * stores one deferred request, and Update runs it when no animation is active. Each Apply method
 * then drops queued upgrades, starts a swap coroutine and, for cannons, queues that cannon's
 * upgrade. The m_upgrading flag acts as a single lock: swap coroutines wait on it and then set it,
 * Update sets it before starting a queued upgrade, and every coroutine clears it when it ends.
 * Module tint comes from ModulesColorsOwned and the two stored colors, applied through
 * SetModuleColor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Unit this behaviour holds is the BossGeneric made in CreateUnit. GetRemainingLifePercent and
/// GetAnimationState read from it.
/// </summary>
public class BossGenericMonoBehavior: UnitMonoBehaviour {

    public BossBodyMonoBehavior PrefabBody;
    [HideInInspector]
    public BossBodyMonoBehavior Body;
    [HideInInspector]
    public BossLegsMonoBehavior Legs;
    [HideInInspector]
    public BossCannonMonoBehavior LongCannon;
    [HideInInspector]
    public BossCannonMonoBehavior[] Cannons;
    [HideInInspector]
    public GameObject BackDeco;
    [HideInInspector]
    public GameObject FrontDeco;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeCannon0;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeCannon1;
    [HideInInspector]
    public BossMonoBehavior.BossPartCannonType UpgradeLongCannon;
    public GameObject PrefabBossLoot;

    /// <summary>
    /// Holds one flag per module slot, in the order SetOwnedModule writes them: 0 legs, 1
    /// Cannons[0], 2 Cannons[1], 3 LongCannon, 4 back deco, 5 front deco. True tints the module
    /// with the stored colors and false tints it neutral. Every flag starts true, so modules are
    /// tinted as owned until SetOwnedModule says otherwise.
    /// </summary>
    [HideInInspector]
    private bool[] ModulesColorsOwned = new bool[] { true, true, true, true, true, true };

    public int MinSoldierRef = 15;
    public int MaxSoldierRef = 50;

    public float MinSoldierPercentDamage = 2f;
    public float MaxSoldierPercentDamage = 0.4f;

    protected override Unit CreateUnit()
    {
        return new BossGeneric();
    }
	
	/// <summary>
	/// Returns a 0..1 ratio, not a 0..100 percent. For example, Life 30 of InitialLife 120 gives
	/// 0.25. Both values are cast to float first, so an InitialLife of 0 gives infinity or NaN
	/// rather than throwing.
	/// </summary>
	public float GetRemainingLifePercent()
    {
        return ((float)this.Unit.Life)/((float)this.Unit.InitialLife);
    }

    /// <summary>
    /// These colors are read only when SetModuleColor tints an owned module. SetColors replaces
    /// them, and the change shows at the next tint call.
    /// </summary>
    private Color m_playerColor;
    private Color m_enemyColor;

    /// <summary>
    /// Acts as the single lock shared by all swap and upgrade coroutines. While it is true, Update
    /// starts nothing and each swap coroutine keeps polling.
    /// </summary>
    private bool m_upgrading = false;
    /// <summary>
    /// Holds queued upgrade starts in FIFO order. Update runs one per frame, from index 0. The list
    /// is created on first use, so null and empty both mean nothing is queued.
    /// </summary>
    private List<System.Action> m_pendingUpgrade;

    /// <summary>
    /// Holds only one slot, so while an animation runs, a later Change call overwrites an earlier
    /// one that Update has not yet run.
    /// </summary>
    private System.Action m_nextModuleChange = null;

    // Use this for initialization
    public void Awake()
    {
        m_playerColor = GameTools.EnemyColor;
        m_enemyColor = GameTools.PlayerColor;
    }

    /// <summary>
    /// A stored module change takes priority over queued upgrades. At most one action starts per
    /// frame, and only when no animation holds the lock.
    /// </summary>
    public void Update()
    {
        if (!m_upgrading)
        {
            if (m_nextModuleChange != null)
            {
                m_nextModuleChange();
                m_nextModuleChange = null;
            }

            else if (m_pendingUpgrade != null && m_pendingUpgrade.Count > 0)
            {
                // The flag is set before the action runs because the upgrade coroutines never wait
                // on or set it themselves. They only clear it when they finish.
                m_upgrading = true;
                m_pendingUpgrade[0].Invoke();
                m_pendingUpgrade.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Appends to the queue without starting anything. Update picks the action up once m_upgrading
    /// is false.
    /// </summary>
    private void AddPendingAction(System.Action action)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Add(action);
    }

    public void SetColors(Color myColor, Color theirColor)
    {
        m_playerColor = myColor;
        m_enemyColor = theirColor;
    }

    /// <summary>
    /// The arguments map to ModulesColorsOwned indexes 0 to 5 in the order given. Nothing is
    /// repainted here; CheckColors or the next swap or upgrade applies the new flags.
    /// </summary>
    public void SetOwnedModule(bool legs, bool cannon0, bool cannon1, bool longModule, bool backDeco, bool frontDeco)
    {
        ModulesColorsOwned[0] = legs;
        ModulesColorsOwned[1] = cannon0;
        ModulesColorsOwned[2] = cannon1;
        ModulesColorsOwned[3] = longModule;
        ModulesColorsOwned[4] = backDeco;
        ModulesColorsOwned[5] = frontDeco;
    }

    /// <summary>
    /// Reapplies the ownership tint to every module present. Cannons must already hold at least two
    /// slots, because both indexes are read without a length check.
    /// </summary>
    public void CheckColors()
    {
        if (Legs != null)
            SetModuleColor(Legs.gameObject, ModulesColorsOwned[0]);
        if (Cannons[0] != null)
            SetModuleColor(Cannons[0].gameObject, ModulesColorsOwned[1]);
        if (Cannons[1] != null)
            SetModuleColor(Cannons[1].gameObject, ModulesColorsOwned[2]);
        if (LongCannon != null)
            SetModuleColor(LongCannon.gameObject, ModulesColorsOwned[3]);
        if (BackDeco != null)
            SetModuleColor(BackDeco.gameObject, ModulesColorsOwned[4]);
        if (FrontDeco != null)
            SetModuleColor(FrontDeco.gameObject, ModulesColorsOwned[5]);
    }

    /// <summary>
    /// Returns None when Unit is not a BossGeneric, including when it is null.
    /// </summary>
    public BossGeneric.AnimationState GetAnimationState()
    {
        BossGeneric boss = Unit as BossGeneric;
        if (boss != null)
            return boss.GetAnimationState();
        return BossGeneric.AnimationState.None;
    }

    /// <summary>
    /// Only records the request. The swap starts from Update once no animation is running.
    /// </summary>
    public void ChangeBack(string prefabPath)
    {
        m_nextModuleChange = () => ApplyBackChange(prefabPath);
    }

    /// <summary>
    /// Clears queued upgrades before starting the swap. StartCoroutine runs the coroutine up to its
    /// first yield, so when the lock was free, m_upgrading is already true on return.
    /// </summary>
    public void ApplyBackChange(string prefabPath)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeBackAnimation(prefabPath));
    }

    public void ChangeFront(string prefabPath)
    {
        m_nextModuleChange = () => ApplyFrontChange(prefabPath);
    }

    public void ApplyFrontChange(string prefabPath)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeFrontAnimation(prefabPath));
    }

    /// <summary>
    /// No upgrade is queued after a leg swap, unlike the cannon swaps.
    /// </summary>
    public void ChangeLegsSpeed(string leftPath)
    {
        m_nextModuleChange = () => ApplyMoveChange(leftPath);
    }
    public void ApplyMoveChange(string leftPath)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeLegAnimationSpeed(leftPath));
    }

    public void ChangeLeft(string leftPath, bool reversed)
    {
        m_nextModuleChange = () => ApplyLeftChange(leftPath, reversed);
    }

    /// <summary>
    /// Clearing the queue first means an upgrade requested before this swap is not played
    /// afterwards.
    /// </summary>
    public void ApplyLeftChange(string leftPath, bool reversed)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeLeftAnimationSpeed(leftPath));
        // Queued after the swap coroutine starts. Update will not run it until the swap clears
        // m_upgrading, so the upgrade targets the new cannon. reversed is passed on, so true
        // plays the downgrade.
        AddPendingAction(() => StartUpgradeLeft(reversed));
    }

    public void ChangeRight(string rightPath, bool reversed)
    {
        m_nextModuleChange = () => ApplyRightChange(rightPath, reversed);
    }

    public void ApplyRightChange(string rightPath, bool reversed)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeRightAnimationSpeed(rightPath));
        // Because the swap coroutine has already taken the lock, this upgrade waits in the queue
        // until the new right cannon is in place.
        AddPendingAction(() => StartUpgradeRight(reversed));
    }

    public void ChangeTop(string topPath, bool reversed)
    {
        m_nextModuleChange = () => ApplyTopChange(topPath, reversed);
    }

    public void ApplyTopChange(string topPath, bool reversed)
    {
        if (m_pendingUpgrade == null)
            m_pendingUpgrade = new List<System.Action>();
        m_pendingUpgrade.Clear();
        StartCoroutine(ChangeTopAnimationSpeed(topPath));
        // As with the side cannons, reversed is passed straight on.
        AddPendingAction(() => StartUpgradeLong(reversed));
    }

    /// <summary>
    /// Queues an upgrade for the current long cannon without swapping it. It runs after any
    /// animation in progress.
    /// </summary>
    public void PlayUpgradeLong(bool reversed)
    {
        AddPendingAction(() => StartUpgradeLong(reversed));
    }

    private void StartUpgradeLong(bool reversed)
    {
        StartCoroutine(UpgradeLongCoroutine(reversed));
    }

    /// <summary>
    /// First tints the cannon, then pauses 0.2 s. When not reversed, it plays the upgrade only from
    /// Basic and then marks the cannon UpgradeA. When reversed, it plays the reverse only when the
    /// cannon is not Basic and then marks it Basic. Either way, the type ends at the target even
    /// when no animation ran.
    /// </summary>
    IEnumerator UpgradeLongCoroutine(bool reversed)
    {
        if (LongCannon != null)
            SetModuleColor(LongCannon.gameObject, ModulesColorsOwned[3]);
        yield return new WaitForSeconds(0.2f);
        if (LongCannon != null)
        {
            if (!reversed)
            {
                // For example, a cannon already at UpgradeA skips the animation here and is simply
                // set to UpgradeA again.
                if (LongCannon.CannonType == BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(LongCannon.UpgradeCannon(false));
                LongCannon.CannonType = BossMonoBehavior.BossPartCannonType.UpgradeA;
            }
            else
            {
                if (LongCannon.CannonType != BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(LongCannon.UpgradeCannonReversed());
                LongCannon.CannonType = BossMonoBehavior.BossPartCannonType.Basic;
            }
        }
        yield return new WaitForSeconds(0.2f);
        // Resumes the idle rotation that the swap coroutines stopped. The GetComponent check lets
        // bosses without AutoRotate run the same path.
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        // The lock is released even when LongCannon is null, so a missing cannon does not stall
        // the queue.
        m_upgrading = false;
    }

    public void PlayUpgradeCannon0(bool reversed)
    {
        AddPendingAction(() => StartUpgradeLeft(reversed));
    }

    private void StartUpgradeLeft(bool reversed)
    {
        StartCoroutine(UpgradeCannon0Coroutine(reversed));
    }

    /// <summary>
    /// Mirrors UpgradeLongCoroutine for the slot at Cannons[0], using ownership index 1.
    /// </summary>
    IEnumerator UpgradeCannon0Coroutine(bool reversed)
    {
        if (Cannons[0] != null)
            SetModuleColor(Cannons[0].gameObject, ModulesColorsOwned[1]);
        yield return new WaitForSeconds(0.2f);
        if (Cannons[0] != null)
        {
            if (!reversed)
            {
                if (Cannons[0].CannonType == BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(Cannons[0].UpgradeCannon(false));
                Cannons[0].CannonType = BossMonoBehavior.BossPartCannonType.UpgradeA;
            }
            else
            {
                if (Cannons[0].CannonType != BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(Cannons[0].UpgradeCannonReversed());
                Cannons[0].CannonType = BossMonoBehavior.BossPartCannonType.Basic;
            }
        }
        yield return new WaitForSeconds(0.2f);
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    public void PlayUpgradeCannon1(bool reversed)
    {
        AddPendingAction(() => StartUpgradeRight(reversed));
    }

    private void StartUpgradeRight(bool reversed)
    {
        StartCoroutine(UpgradeCannon1Coroutine(reversed));
    }

    /// <summary>
    /// Mirrors UpgradeLongCoroutine for the slot at Cannons[1], using ownership index 2.
    /// </summary>
    IEnumerator UpgradeCannon1Coroutine(bool reversed)
    {
        if (Cannons[1] != null)
            SetModuleColor(Cannons[1].gameObject, ModulesColorsOwned[2]);
        yield return new WaitForSeconds(0.2f);
        if (Cannons[1] != null)
        {
            if (!reversed)
            {
                if (Cannons[1].CannonType == BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(Cannons[1].UpgradeCannon(false));
                Cannons[1].CannonType = BossMonoBehavior.BossPartCannonType.UpgradeA;
            }
            else
            {
                if (Cannons[1].CannonType != BossMonoBehavior.BossPartCannonType.Basic)
                    yield return StartCoroutine(Cannons[1].UpgradeCannonReversed());
                Cannons[1].CannonType = BossMonoBehavior.BossPartCannonType.Basic;
            }
        }
        yield return new WaitForSeconds(0.2f);
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Writes to the first MeshRenderer found under the module, through sharedMaterial. The change
    /// therefore reaches every renderer that shares that material, not just this module. An unowned
    /// module gets the neutral color in both slots.
    /// </summary>
    private void SetModuleColor(GameObject module, bool ownModule)
    {
        module.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", ownModule ? m_playerColor : ColorTool.NeutralColor);
        module.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", ownModule ? m_enemyColor : ColorTool.NeutralColor);
    }

    /// <summary>
    /// Swaps the legs while the body stays in view. The body is lifted off the old legs and the new
    /// legs slide in from one side as the old ones slide out the other. The body is then seated on
    /// the new legs' PositionBody anchor. The whole swap takes about 0.7 s after the lock is taken.
    /// </summary>
    public IEnumerator ChangeLegAnimationSpeed(string legsPath)
    {
        // Polls every 0.01 s until no other swap or upgrade holds the lock.
        while (m_upgrading) {
            yield return new WaitForSeconds(0.01f);
        }
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Bottom");
        m_upgrading = true;
        // Turns the whole boss to a fixed angle before the swap. Each module uses its own angle:
        // legs and top 20, back 120, front 30, left 10, right -10 degrees.
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 20f, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newLegPrefab = Resources.Load(legsPath) as GameObject;
        GameObject objNewLegs = Instantiate(newLegPrefab) as GameObject;
        Animator animatorNewLeg = objNewLegs.GetComponent<Animator>();
        // The new legs' Animator is switched off as soon as they are created.
        if (animatorNewLeg != null)
            animatorNewLeg.enabled = false;
        SetModuleColor(objNewLegs, ModulesColorsOwned[0]);
        GameTools.SetLayerMask(objNewLegs.transform, "BossRender");
        objNewLegs.transform.parent = transform;
        objNewLegs.transform.localScale = Vector3.one;
        // The new legs start 30 units left of the root in local space and tween to the origin,
        // while the old legs leave toward +30.
        objNewLegs.transform.localPosition = new Vector3(-30, 0, 0);
        objNewLegs.transform.localRotation = Quaternion.identity;
        // Moving Body under the root detaches it from the old legs. Without this step, Body would
        // be destroyed along with them.
        TweenPosition.Begin(Body.gameObject, 0.1f, new Vector3(0,9,0));
        Body.transform.parent = objNewLegs.transform.parent;
        TweenRotation.Begin(Body.gameObject, 0.1f, Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        if (Legs != null) {
            TweenPosition.Begin(Legs.gameObject, 0.2f, new Vector3(30, 0, 0));
        }
        TweenPosition.Begin(objNewLegs, 0.3f, new Vector3(0, 0, 0));
        yield return new WaitForSeconds(0.3f);
        if (Legs != null)
            Destroy(Legs.gameObject);
        Legs = objNewLegs.GetComponent<BossLegsMonoBehavior>();
        // Body is re-parented under the new legs before its tween, so it follows them from now on.
        Body.transform.parent = objNewLegs.transform;
        TweenGlobalPosition.Begin(Body.gameObject, 0.1f, Legs.PositionBody.position);
        yield return new WaitForSeconds(0.1f);
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Swaps the back decoration under Body. The new piece starts 30 scaled units behind the
    /// PositionBackDeco anchor. The old one backs off 15 local units and is destroyed. The new
    /// piece then closes to 3 units behind the anchor and settles on it. With an old deco present,
    /// this takes about 1.05 s after the lock.
    /// </summary>
    public IEnumerator ChangeBackAnimation(string PrefabPath)
    {
        while (m_upgrading)
        {
            yield return new WaitForSeconds(0.01f);
        }
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Back");
        m_upgrading = true;
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 120f, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newBackPrefab = Resources.Load(PrefabPath) as GameObject;
        GameObject objNewBack = Instantiate(newBackPrefab) as GameObject;
        SetModuleColor(objNewBack, ModulesColorsOwned[4]);
        GameTools.SetLayerMask(objNewBack.transform, "BossRender");
        Transform posModule = Body.PositionBackDeco;
        objNewBack.transform.parent = Body.transform;
        objNewBack.transform.localScale = Vector3.one;
        // Worked example: with an anchor facing +z and a lossyScale.z of 2, the new deco starts 60
        // world units behind the anchor.
        objNewBack.transform.position = posModule.position - (30 * posModule.forward * posModule.lossyScale.z);
        objNewBack.transform.localRotation = Quaternion.Euler(0, 0, 0);
        if (BackDeco != null)
        {
            TweenPosition.Begin(BackDeco.gameObject, 0.1f, BackDeco.transform.localPosition - new Vector3(0, 0, 15));
            yield return new WaitForSeconds(0.1f);
            Destroy(BackDeco.gameObject);
        }
        // This first approach stops 3 scaled units short of the anchor, and the next tween closes
        // the gap.
        TweenGlobalPosition.Begin(objNewBack, 0.2f, posModule.position - (3 * posModule.forward * posModule.lossyScale.z));
        yield return new WaitForSeconds(0.35f);
        TweenGlobalPosition.Begin(objNewBack, 0.3f, posModule.position);
        yield return new WaitForSeconds(0.4f);
        BackDeco = objNewBack;
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Mirrors ChangeBackAnimation at PositionFrontDeco, except that the old front deco is pushed
    /// +15 along local z before it is destroyed.
    /// </summary>
    public IEnumerator ChangeFrontAnimation(string PrefabPath)
    {
        while (m_upgrading)
        {
            yield return new WaitForSeconds(0.01f);
        }
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Front");
        m_upgrading = true;
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 30, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newFrontPrefab = Resources.Load(PrefabPath) as GameObject;
        GameObject objNewFront = Instantiate(newFrontPrefab) as GameObject;
        SetModuleColor(objNewFront, ModulesColorsOwned[5]);
        GameTools.SetLayerMask(objNewFront.transform, "BossRender");
        Transform posModule = Body.PositionFrontDeco;
        objNewFront.transform.parent = Body.transform;
        objNewFront.transform.localScale = Vector3.one;
        objNewFront.transform.position = posModule.position - (30 * posModule.forward * posModule.lossyScale.z);
        objNewFront.transform.localRotation = Quaternion.Euler(0, 0, 0);
        if (FrontDeco != null)
        {
            TweenPosition.Begin(FrontDeco.gameObject, 0.1f, FrontDeco.transform.localPosition + new Vector3(0, 0, 15));
            yield return new WaitForSeconds(0.1f);
            Destroy(FrontDeco.gameObject);
        }
        TweenGlobalPosition.Begin(objNewFront, 0.2f, posModule.position - (3 * posModule.forward * posModule.lossyScale.z));
        yield return new WaitForSeconds(0.35f);
        TweenGlobalPosition.Begin(objNewFront, 0.3f, posModule.position);
        yield return new WaitForSeconds(0.4f);
        FrontDeco = objNewFront;
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Swaps Cannons[0] at Body.PositionCanons[0]. The new cannon enters from +15 scaled world x,
    /// pauses 1 unit off the anchor, then settles. The old cannon leaves toward -15 local x.
    /// Cannons[0] is reassigned only at the end, so the queued upgrade sees the new cannon.
    /// </summary>
    public IEnumerator ChangeLeftAnimationSpeed(string leftPath)
    {
        while (m_upgrading)
        {
            yield return new WaitForSeconds(0.01f);
        }
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Left");
        m_upgrading = true;
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 10f, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newLeftCannonPrefab = Resources.Load(leftPath) as GameObject;
        GameObject objNewLeftCannon = Instantiate(newLeftCannonPrefab) as GameObject;
        SetModuleColor(objNewLeftCannon, ModulesColorsOwned[1]);
        GameTools.SetLayerMask(objNewLeftCannon.transform, "BossRender");
        Transform posModule = Body.PositionCanons[0];
        objNewLeftCannon.transform.parent = Body.transform;
        objNewLeftCannon.transform.localScale = Vector3.one;
        // The offset is along world x, scaled by the anchor's lossyScale.x. A scale of 2, for
        // example, starts the cannon 30 units to the side.
        objNewLeftCannon.transform.position = posModule.position + new Vector3(15 * posModule.lossyScale.x, 0, 0);
        // The new left cannon gets a fixed 180-degree local yaw, while the right one copies its
        // anchor's local rotation.
        objNewLeftCannon.transform.localRotation = Quaternion.Euler(0, 180, 0);
        if (Cannons[0] != null)
        {
            TweenPosition.Begin(Cannons[0].gameObject, 0.1f, Cannons[0].transform.localPosition + new Vector3(-15, 0, 0));
            yield return new WaitForSeconds(0.1f);
            Destroy(Cannons[0].gameObject);
        }
        TweenGlobalPosition.Begin(objNewLeftCannon, 0.2f, posModule.position + new Vector3(1 * posModule.lossyScale.x, 0, 0));
        yield return new WaitForSeconds(0.35f);
        TweenGlobalPosition.Begin(objNewLeftCannon, 0.3f, posModule.position);
        yield return new WaitForSeconds(0.4f);
        Cannons[0] = objNewLeftCannon.GetComponent<BossCannonMonoBehavior>();
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Mirrors ChangeLeftAnimationSpeed on the other side. The new cannon enters from -30 scaled
    /// world x, and the old one slides +30 local x and waits 0.2 s, rather than 0.1 s, before it is
    /// destroyed.
    /// </summary>
    public IEnumerator ChangeRightAnimationSpeed(string rightPath)
    {
        while (m_upgrading)
        {
            yield return new WaitForSeconds(0.01f);
        }
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Right");
        m_upgrading = true;
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, -10f, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newRightCannonPrefab = Resources.Load(rightPath) as GameObject;
        GameObject objNewRightCannon = Instantiate(newRightCannonPrefab) as GameObject;
        SetModuleColor(objNewRightCannon, ModulesColorsOwned[2]);
        GameTools.SetLayerMask(objNewRightCannon.transform, "BossRender");
        Transform posModule = Body.PositionCanons[1];
        objNewRightCannon.transform.parent = Body.transform;
        objNewRightCannon.transform.localScale = Vector3.one;
        objNewRightCannon.transform.position = posModule.position + new Vector3(-30 * posModule.lossyScale.x, 0, 0);
        objNewRightCannon.transform.localRotation = posModule.localRotation;
        if (Cannons[1] != null)
        {
            TweenPosition.Begin(Cannons[1].gameObject, 0.1f, Cannons[1].transform.localPosition + new Vector3(30, 0, 0));
            yield return new WaitForSeconds(0.2f);
            Destroy(Cannons[1].gameObject);
        }
        TweenGlobalPosition.Begin(objNewRightCannon, 0.2f, posModule.position + new Vector3(-1 * posModule.lossyScale.x, 0, 0));
        yield return new WaitForSeconds(0.35f);
        TweenGlobalPosition.Begin(objNewRightCannon, 0.3f, posModule.position);
        yield return new WaitForSeconds(0.4f);
        Cannons[1] = objNewRightCannon.GetComponent<BossCannonMonoBehavior>();
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }

    /// <summary>
    /// Swaps the long cannon at Body.PositionMainCanon. This coroutine takes the lock before
    /// stopping rotation, though like the others it does so before its first yield.
    /// </summary>
    public IEnumerator ChangeTopAnimationSpeed(string topPath)
    {
        while (m_upgrading)
        {
            yield return new WaitForSeconds(0.01f);
        }
        m_upgrading = true;
        AudioController.Play("Gui_Boss_Menu_ChangeModule_Top");
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Stop();
        TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 20f, 0f));
        yield return new WaitForSeconds(0.2f);
        GameObject newTopCannonPrefab = Resources.Load(topPath) as GameObject;
        GameObject objNewTopCannon = Instantiate(newTopCannonPrefab) as GameObject;
        SetModuleColor(objNewTopCannon, ModulesColorsOwned[3]);
        GameTools.SetLayerMask(objNewTopCannon.transform, "BossRender");
        Transform posModule = Body.PositionMainCanon;
        // The new cannon goes under the old cannon's parent when one exists, keeping the same
        // hierarchy, and under Body otherwise.
        if (LongCannon != null)
            objNewTopCannon.transform.parent = LongCannon.transform.parent;
        else
            objNewTopCannon.transform.parent = Body.transform;
        objNewTopCannon.transform.localScale = Vector3.one;
        // The new cannon starts 15 scaled units to the side and 3 scaled units up. It drops to 3
        // units above the anchor and then onto it.
        objNewTopCannon.transform.position = posModule.position + new Vector3(15 * posModule.lossyScale.x, 3f * posModule.lossyScale.y, 0);
        objNewTopCannon.transform.localRotation = posModule.localRotation;
        if (LongCannon != null)
        {
            // The old cannon is lifted 3 local units. The second tween reads its localPosition
            // again 0.1 s later, so its 15-unit slide starts from wherever the lift has reached.
            TweenPosition.Begin(LongCannon.gameObject, 0.1f, LongCannon.transform.localPosition + new Vector3(0, 3, 0));
            yield return new WaitForSeconds(0.1f);
            TweenPosition.Begin(LongCannon.gameObject, 0.1f, LongCannon.transform.localPosition + new Vector3(15, 0, 0));
        }
        TweenGlobalPosition.Begin(objNewTopCannon, 0.1f, posModule.position + new Vector3(0, 3f * posModule.lossyScale.y, 0));
        yield return new WaitForSeconds(0.2f);
        // The old cannon is destroyed 0.2 s after its slide begins, while the new one is still 3
        // units above the anchor.
        if (LongCannon != null)
            Destroy(LongCannon.gameObject);
        TweenGlobalPosition.Begin(objNewTopCannon, 0.1f, posModule.position);
        yield return new WaitForSeconds(0.2f);
        LongCannon = objNewTopCannon.GetComponent<BossCannonMonoBehavior>();
        if (GetComponent<AutoRotate>())
            GetComponent<AutoRotate>().Play();
        m_upgrading = false;
    }
}
