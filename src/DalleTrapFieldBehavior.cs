/*
 * A trap that watches the units in its trigger and fires when any non-invulnerable one comes
 * within range on the XZ plane. Firing shakes the trap and waits half a second. It then picks the
 * units inside a six-corner footprint, ejects them and plays the jump. If a reactivation delay is
 * set, it comes back down, crushes whatever stands under it and resets. The atlases and texture
 * indices are static and shared by every instance; the first Start or Disable fills them.
 * m_isExecuting blocks a second firing until FinishAnimation clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DalleTrapFieldBehavior : TriggerBehavior
{
    /// <summary>
    /// Each instance adds itself in Start; ResetList swaps in a fresh empty list.
    /// </summary>
    public static List<DalleTrapFieldBehavior> DalleList = new List<DalleTrapFieldBehavior>();
    [Header("Gameplay Design")]
    public float AreaEffectSize = 1.9f;
    public float WaitingInAirDelayMin = 0.3f;
    public float WaitingInAirDelayMax = 0.6f;
    [Header("Animation Design")]
    public float SpeedIncrement = 20;
    public float AngleRandomAmplitudeMax = 0.1f;
    public float UpDuration = 0.5f;
    public float JumpingSpeed = 200;
    public float[] ScalesByLevel = {0, 1f, 1.25f,1.25f};
    public float HeightExplosion = 3f;
    public float MinStainSize = 1.5f;
    public float MaxStainSize = 2.5f;
    [Header("Object References")]
    public Vector3 Offset;
    public SpriteAnimable SpriteAnimableScript;
    public exSprite UnderSprite;
    public exSprite OnSprite;
    public string UnderTextureName;
    public string OnGroundTextureName;
    public string OnTextureName;
    public Transform[] ReferencePositions1;
    public GameObject SkullUnder;
    public GameObject SkullOn;
    public SpriteAnimable RivetAnimation;
    public Transform BurstSprite;
    public GameObject BurstHole;
    public const float AreaSplashErase = 25;
    private List<Unit> m_unitsToKill = new List<Unit>();
    private float m_x1;
    private float m_x2;
    private float m_z1;
    private float m_z2;
    /// <summary>
    /// Seconds before the end of the GoingDown animation at which the under sprite switches to the
    /// on-ground texture.
    /// </summary>
    const float CheatDelay = 0.55f;
    /// <summary>
    /// Shared by all instances and set once by InitializeIndexTextures, so every trap must use the
    /// same atlases and texture names as the first one initialised.
    /// </summary>
    private static int s_onGroundTextureIndex;
    private static int s_underTextureIndex;
    private static int s_onTextureIndex;
    private static exAtlas OnAtlas;
    private static exAtlas UnderAtlas;
    private static bool s_initialized = false;
    /// <summary>
    /// Holds the squared trigger radius so it can be compared with squared distances without a
    /// square root.
    /// </summary>
    private float m_areaEffectSize;
    private bool m_isExecuting;
    private float m_skullScale;
    /// <summary>
    /// False from the moment the trap fires until Jump ends its reset, and for good once
    /// DisableSelf is called.
    /// </summary>
    private bool m_disableable = true;
    private bool m_disabled = false;

    public bool Disableable
    {
        get
        {
            return m_disableable;
        }
    }

    protected override bool ManualExecute
    {
        get
        {
            return true;
        }
    }

    public static void ResetList()
    {
        DalleList = new List<DalleTrapFieldBehavior>();
    }

    void Start()
    {
        // Initialisation also pushes this trap's ejection settings into SoldierEjectionAnimation,
        // so the first trap to run sets them for all.
        if (!s_initialized)
        {
            InitializeIndexTextures();
            InitializeEjection();
        }

        SkullOn.renderer.enabled = false;
        int level = 1;
        
        
        if (LevelAttack.PlayerToAttack != null)
        {
            level = LevelAttack.PlayerToAttack.TechTreeBranchLevel("DalleTrapRoot");
        }
        
        // The branch level is shifted to a zero-based index, so with ScalesByLevel {0, 1, 1.25,
        // 1.25} level 2 gives scale 1 and level 5 is clamped to the last entry, 1.25.
        InitializeSkull(level -1);

        transform.localScale = Vector3.one * GlobalsVariables.DalleTrapSize;
        // With DalleTrapSize 1 this is 1.9, squared on the next line to 3.61.
        m_areaEffectSize = transform.localScale.x * AreaEffectSize;
        m_areaEffectSize *= m_areaEffectSize;
        DalleList.Add(this);
    }

    public void DisableSelf()
    {
        m_disableable = false;
        m_disabled = true;
    }

    public void Rivet()
    {
        Vector3 euler = BurstSprite.localRotation.eulerAngles;
        // The roll is rotated to a random multiple of 60 degrees.
        BurstSprite.localRotation = Quaternion.Euler(new Vector3(euler.x, euler.y, (int)(Random.value * 6f) * 60));
        // With the defaults the variation is 1, so each axis of the stain is drawn separately
        // between 1.5 and 2.5 and the stain may come out non-uniform.
        float variation = Mathf.Clamp(MaxStainSize - MinStainSize, 0, MaxStainSize);
        BurstSprite.localScale = new Vector3((Random.value * variation) + MinStainSize, (Random.value * variation) + MinStainSize, 0);
        BurstSprite.gameObject.SetActive(true);
        BurstHole.SetActive(true);
        RivetAnimation.gameObject.SetActive(false);
    }

    void InitializeSkull(int level)
    {
        if (level >= ScalesByLevel.Length)
        {
            m_skullScale = ScalesByLevel[ScalesByLevel.Length - 1];
        }
        else
        {
            m_skullScale = ScalesByLevel[level];
        }
        
        SkullOn.transform.localScale *= m_skullScale;
        SkullUnder.transform.localScale *= m_skullScale;
    }

    void InitializeEjection()
    {
        SoldierEjectionAnimation.InitializeAttributes(SpeedIncrement, UpDuration, WaitingInAirDelayMin, WaitingInAirDelayMax, AngleRandomAmplitudeMax, HeightExplosion);
    }

    void Update()
    {
        // After DisableSelf the trap stops running the base trigger bookkeeping as well.
        if (m_disabled)
        {
            return;
        }
        base.Update();
        // m_isExecuting also stays set while Jump runs, so a trap cannot fire again until
        // FinishAnimation.
        if (m_unitsInTrigger.Count < 1 || m_isExecuting)
        {
            return;
        }
        if (CheckForTrappedUnits())
        {
            m_disableable = false;
            StartCoroutine(Execute());
        }
    }

    bool CheckForTrappedUnits()
    {
        for (int i = 0; i < m_unitsInTrigger.Count; i++)
        {
            Unit firstUnit = m_unitsInTrigger[i];
            if (firstUnit.Invulnerable)
            {
                continue;
            }

            // One unit in range is enough to fire; which units get hurt is decided later by
            // IsUnitInTrap.
            if (GenericTool.GetDistanceWithoutYSq(this.transform.position, firstUnit.Position) < m_areaEffectSize)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the jump visuals and turns the collider off without selecting or harming any unit. It
    /// initialises the shared data itself because Start may not have run yet.
    /// </summary>
    public void Disable()
    {
        if(!s_initialized)
        {
            InitializeIndexTextures();
            InitializeEjection();
        }    
        PlayJumpAnimation();

        GetComponent<SphereCollider>().enabled = false;
    }

    IEnumerator Execute()
    {
        // Returns before m_isExecuting is set, so Update may try again on the next frame while the
        // power-up lasts.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            yield break;
        }

        m_isExecuting = true;
        SpriteAnimableScript.PlayAnimation("Shake");

        //Sound Shaking
        AudioController.Play("Fight_Veh_SlagTrap_Shaking_Lp");
        
        yield return new WaitForSeconds(0.5f);
        
        // DisableSelf during the shake cancels the firing. m_isExecuting stays true, so the trap
        // does not fire again.
        if (m_disabled == true)
        {
            SpriteAnimableScript.DisposeCurrentAnimation();
            yield break;
        }
        PrepareDamages();
        PlayJumpAnimation();
        StartCoroutine(Jump());
    }

    private void PlayJumpAnimation()
    {
        UnderSprite.SetSprite(UnderAtlas, s_underTextureIndex, false);
        OnSprite.enabled = true;
        SkullUnder.renderer.enabled = false;
        SkullOn.renderer.enabled = true;
        SpriteAnimableScript.PlayAnimation("Jump");
        //Sound Jumping
        AudioController.Play("Fight_Veh_SlagTrap_Launch");
    }

    bool IsUnitInTrap(Unit unit)
    {
        Transform[] references = ReferencePositions1;

        // Quick rejection: a unit beyond the x extent of corners 4 and 1 while inside the z band
        // of corners 0 and 3 lies outside the footprint.
        if ((unit.Position.x < references[4].position.x || unit.Position.x > references[1].position.x) &&
            (unit.Position.z > references[0].position.z && unit.Position.z < references[3].position.z))
        {
            return false;
        }

        // Walks the six edges 0-1, 1-2, and so on through 5-0. ReferencePositions1 must hold at
        // least six corners, ordered so that the side test in IsUnitOutOfArea faces outward on
        // every edge.
        for (int i = 0, j = 1; i < 6; i++, j = (j + 1) % 6)
        {
            if (IsUnitOutOfArea(unit, ReferencePositions1[i].position,
                                      ReferencePositions1[j].position) == true)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// For an edge that runs toward +x, the outside is above the line (greater z); otherwise it is
    /// below. For example, with corners (0,0) and (2,2) the line is z = x, so a unit at x 1, z 1.5
    /// is outside.
    /// </summary>
    private bool IsUnitOutOfArea(Unit unit, Vector3 pos1, Vector3 pos2)
    {
        m_x1 = pos1.x;
        m_x2 = pos2.x;
        m_z1 = pos1.z;
        m_z2 = pos2.z;

        // zOfCurrentCurve reads the edge from the fields set just above, so these assignments must
        // come first.
        float currentCurve = zOfCurrentCurve(unit.Position.x);
        if (m_x2 > m_x1)
        {
            if (unit.Position.z > currentCurve)
            {
                return true;
            }
        }
        else if (unit.Position.z < currentCurve)
        {
            return true;
        }
        return false;
    }

    public float zOfCurrentCurve(float x)
    {
        // Slope and intercept of the line through the two corners, evaluated at the unit's x.
        float alpha = (m_z2 - m_z1) / (m_x2 - m_x1);
        float beta = m_z1 - m_x1 * alpha;

        return alpha * x + beta;
    }

    void PrepareDamages()
    {
        // A new list each call, so the second call from KillUnder selects only the units under the
        // trap at landing time.
        m_unitsToKill = new List<Unit>();
        int tileIndex = -1;


        MacroItemInformation macroItem = GetComponent<MacroItemInformation>();
        if (macroItem!=null)
            tileIndex = macroItem.MacroTileIndex;


        // For a trap that has a macro tile, the loss count is reported once through
        // AddLoseSoldierFromItemAction. DisableLoseSoldier is switched on around the selection and
        // off after the report.
        if (tileIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }
        for (int i = 0; i < m_unitsInTrigger.Count; i++)
        {
            Unit firstUnit = m_unitsInTrigger[i];
            if (IsUnitInTrap(firstUnit))
            {
                m_unitsToKill.Add(firstUnit);
            }
        }

        int numberOfUnitsLost = m_unitsToKill.Count;

        if (tileIndex != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(numberOfUnitsLost, macroItem);
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }

    }

    void DoCrushDamages(bool ExplodeOnKill = true)
    {
        for (int i = 0; i < m_unitsToKill.Count; i++)
        {
            Unit currentUnitKilled = m_unitsToKill[i];
            if (currentUnitKilled is Soldier)
            {
                (currentUnitKilled as Soldier).ExplodeOnKill = ExplodeOnKill;
                AudioController.Play("Fight_Veh_SlagTrap_Sprouich");
            }

            // Units already at zero life are skipped. Others are hit for one more than their
            // remaining Life.
            if (currentUnitKilled.Life > 0)
            {
                currentUnitKilled.Hit(currentUnitKilled.Life + 1);
            }
        }
    }

    IEnumerator Jump()
    {
        // SoldierEjectionAnimation is reset with the indices of this firing's victims before their
        // ejection animations are added.
        List<int> unitIndexList = new List<int>();
        for (int i = 0; i < m_unitsToKill.Count; i++)
        {
            unitIndexList.Add(m_unitsToKill[i].Index);
        }
        SoldierEjectionAnimation.Reset(unitIndexList);
        for (int i = 0; i < m_unitsToKill.Count; i++)
        {
            Unit firstUnit = m_unitsToKill[i];

            // Every other unit is paralysed; a Mercenary is not.
            if (!(firstUnit is Mercenary))
            {
                firstUnit.IsParalyzed = true;
            }

            firstUnit.Animations.Add(new SoldierEjectionAnimation(firstUnit, "Ejection", JumpingSpeed));
            //Sound Ejection
            AudioController.Play("Fight_Veh_SlagTrap_SoldierEjection");
        }
        // The waits rely on the order of SpriteAnimableScript.Animations: entry 0 matches Jump, 1
        // matches GoingDown and 3 matches Transition.
        yield return new WaitForSeconds(SpriteAnimableScript.Animations[0].AnimDuration);

        // A delay of -1 leaves the trap raised with m_isExecuting still set, so it never fires
        // again.
        if (GlobalsVariables.DalleTrapReactivationDelay != -1)
        {
            yield return new WaitForSeconds(GlobalsVariables.DalleTrapReactivationDelay);
        }
        else
        {
            yield break;
        }
        SpriteAnimableScript.PlayAnimation("GoingDown");
        //Sound ActiveStep1
        AudioController.Play("Fight_Veh_SlagTrap_Reboot");
        // The GoingDown wait is split around CheatDelay. With a 1.2 s animation, the trap waits
        // 0.65 s, swaps the under sprite, then waits 0.55 s.
        yield return new WaitForSeconds(SpriteAnimableScript.Animations[1].AnimDuration - CheatDelay);
        UnderSprite.SetSprite(UnderAtlas, s_onGroundTextureIndex, false);
        yield return new WaitForSeconds(CheatDelay);
        OnSprite.SetSprite(UnderAtlas, s_onGroundTextureIndex, false);
        KillUnder();
        SpriteAnimableScript.PlayAnimation("Transition");
        yield return new WaitForSeconds(SpriteAnimableScript.Animations[3].AnimDuration);
        // m_disableable is restored only after the visuals and m_isExecuting are reset.
        FinishAnimation();
        m_disableable = true;
    }

    void InitializeIndexTextures()
    {
        s_underTextureIndex =  UnderSprite.atlas.GetIndexByName(UnderTextureName);
        s_onGroundTextureIndex =  UnderSprite.atlas.GetIndexByName(OnGroundTextureName);
        s_onTextureIndex = OnSprite.atlas.GetIndexByName(OnTextureName);

        s_initialized = true;

        OnAtlas = OnSprite.atlas;
        UnderAtlas = UnderSprite.atlas;
    }

    void FinishAnimation()
    {
        OnSprite.SetSprite(OnAtlas, s_onTextureIndex, false);
        OnSprite.enabled = false;
        SkullUnder.renderer.enabled = true;
        SkullOn.renderer.enabled = false;
        m_isExecuting = false;
    }

    void KillUnder()
    {
        // While invincibility is active, the landing crushes nobody.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }
        PrepareDamages();
        DoCrushDamages(false);
    }
}
