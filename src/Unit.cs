/*
 * Abstract base for a game unit that lives in a Squad and carries life, position, drawing and
 * animation state; subclasses supply movement, radius and spacing. Damage goes through Hit, which
 * clamps against MinimumLife, applies the team's ShootProtection and calls Kill when life runs
 * out. Kill marks the unit dead and runs the InternalKill hook, and Destroy later removes it from
 * its squad and destroys its GameObject and Flag. Animations in two lists are stepped each frame
 * and dropped once their Update returns false. Two comparers order units by distance from a point
 * or by position along a direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Unit : IComparable<Unit>
{
    private const float spriteSizeX = 64.0f; // Size of one sprite in the basic spritesheet
    private const float spriteSizeY = 80.0f;
    public string State = "None";
    /// <summary>
    /// Index comes from a static counter, so each Unit built in this run gets a new one. OrderId is
    /// the sort key used by CompareTo.
    /// </summary>
    public int Index, OrderId;

    public Animable Animable;
    public List<UnitAnimation> Animations = new List<UnitAnimation>();
    public List<UnitAnimation> LateUpdateAnimations = new List<UnitAnimation>();
    public string AreaToDefend;
    public Vector3 Destination;
    public GameObject GameObject;
    public bool IsDead, IsLeader, IsParalyzed, KillOnTouch = true, Targetable = true;
    public int Life = 10000;
    public int InitialLife = 100000;
    /// <summary>
    /// Hit never takes Life below this value.
    /// </summary>
    public int MinimumLife = -1;
    public Vector3 OriginalOffset;
    public Vector3 Position;
    public float Rotation;
    public bool UpdateRotation;
    public Vector3 DrawingOffset, InitialDrawingOffset;
    public PushUnit PushForce;
    public float ShootTimer;
    public Squad Squad;
    public Unit Target;
    public int ShootParameter;
    public bool Invulnerable;
    public bool InvulnerableTuto;
    public bool Focusable = true;
    public Vector3 DrawingDirection;
    public Vector3 OffsetFromWantedPosition;
    public float TimeNextTargetCheck;
    public bool CanMove = true;
    public bool Inactive;
    public string TextureOverride;
    public float CylinderSize;
   
    public float UnitSizeX = 2.4f;
    public float UnitSizeY = 3f;
    public float UnitDefaultSizeX = 2.4f;
    public float UnitDefaultSizeY = 3f;

    public Vector3 FlagOffset = Vector3.zero;

    public bool GiveReserve = true;

    /// <summary>
    /// Named snapshots of Position, written by SavePosition and read by GetSavedPosition.
    /// </summary>
    private Dictionary<string, Vector3> m_savedPosition = new Dictionary<string, Vector3>();

    public abstract float Spacing { get; }
    public abstract float Radius { get; }
    public abstract bool HasDestination { get; }

    public abstract bool UpdateInternal(bool stopMove);
    public abstract void Stop();

    protected float KillTimer;
    protected TeamInformation m_teamInformation;
    private static GameObject s_shootParent;
    private bool m_removeFromSquad;
    protected AudioObject m_soundLoop;
    private static int s_nextIndex;

    protected Unit()
    {
        Index = s_nextIndex++;
    }

    // Virtual pour ne pas avoir a l'implementer ailleur que sur les vehicules
    public virtual bool IgnoreCenterOfMass
    {
        get //added for vehicle implementation
        {
            return false;
        }
    }

    public virtual bool IsMoving()
    {
        Logger.LogError("IsMoving : not implemented !!", LogLevel.Error, "NONE");
        return false;
    }

    public virtual void ChangeUnitMonoBehaviorUpdatePosition(bool updatePosition)
    {
        Logger.LogError("ChangeUnitMonoBehaviorUpdatePosition : not implemented !!", LogLevel.Error, "NONE");
    }

    public virtual bool LookForTarget { get { return true; } set { } }

    /// <summary>
    /// Both properties need Squad to be set, unless m_teamInformation has been given.
    /// </summary>
    public int Team => Squad.Team;

    public TeamInformation TeamInformation => m_teamInformation ?? Squad.TeamInformation;

    public GameObject Flag { get; set; }

    public GameObject Prisonner { get; set; }

    public float PrisonnerTimer { get; set; }

    public bool HardDeath { get; set; }

    public virtual Vector3 TargetPosition { get { return this.Position; } set { } }

    public virtual bool IsSpecialUnit => false;
    public virtual Vector3 GetHitPosition()
    {
        // A CylinderSize of zero means a point target. Otherwise the hit lands on a random point
        // of a circle of that radius around Position in the XZ plane; for example, size 2 at angle
        // 0 gives Position + (2, 0, 0).
        if (Math.Abs(CylinderSize) < 0.00001f)
        {
            return Position;
        }
        float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        return Position + new Vector3(CylinderSize * Mathf.Cos(angle), 0f, CylinderSize * Mathf.Sin(angle));
    }

    public virtual void StartEventFeedback(UnitEvent unitEvent)
    {
    }

    public virtual void StopEventFeedback(UnitEvent unitevent)
    {
    }

    public int CompareTo(Unit other)
    {
        return OrderId.CompareTo(other.OrderId);
    }

    public virtual void Initialize()
    {
    }

    public virtual void InitializePosition(Vector3 position)
    {
        Position = position;
        // Y is forced to 0, so the unit stays on the ground plane.
        Position.y = 0;
    }

    public virtual void LateUpdate()
    {
    }

    public virtual void SetTeamInformation(TeamInformation teamInfos)
    {
    }

    public virtual void ShowWarning()
    {
    }

    public virtual void ForceTextureUpdate()
    {
    }

    public virtual string GetCurrentState()
    {
        return string.Empty;
    }

    internal virtual void Hide()
    {
    }

    internal virtual void Show()
    {
    }

    public virtual bool SetDestination(ref Vector3 destination)
    {
        return false;
    }

    public void Hit(int damage)
    {
        // During a boss fight, hits are ignored while the object tagged BossRender plays its phase
        // animation.
        GameObject bossRenderObject = GameObject.FindGameObjectWithTag("BossRender");

        if (bossRenderObject != null)
        {
            BossGenericMonoBehavior genericMonoBehavior = bossRenderObject.GetComponent<BossGenericMonoBehavior>();

            if (BossGeneric.IsBossFighting && genericMonoBehavior.GetAnimationState() == BossGeneric.AnimationState.PhaseAnimation)
            {
                return;
            }
        }

        // Example: Life 5, MinimumLife -1 and damage 10 give -5, which is below -1, so damage
        // becomes 6. A unit already at MinimumLife ignores the hit.
        if ((Life - damage) < MinimumLife)
        {
            if (Life == MinimumLife)
            {
                return;
            }
            damage = Life - MinimumLife;
        }


        // Leaders are captured before the dead and invulnerability checks below, so even a hit
        // that does no damage resets PrisonnerTimer.
        if (IsLeader)
        {
            CaptureLeader();
        }

        // A unit with Life already below 0 ignores further hits.
        if (IsDead || Invulnerable || !Focusable || damage == 0 || Life < 0)
        {
            return;
        }

        //Protection bonus
        damage = Mathf.Max(1, damage - TeamInformation.ShootProtection);
        
        // Protection is applied after the MinimumLife clamp and never lowers damage below 1.
        // Damage 10 with ShootProtection 3 deals 7; with ShootProtection 15 it deals 1.
        Life -= damage;
        InternalHit();

        // A leader at zero life is only flagged dead. It skips Kill, so InternalKill does not run
        // and it keeps its squad membership.
        if (Life <= 0 && !IsDead)
        {
            if (IsLeader)
            {
                IsDead = true;
            }
            else
            {
                Kill(true);
            }
        }
    }

    public void SavePosition(string saveName)
    {
        m_savedPosition[saveName] = Position;
    }

    public void RemoveSavedPosition(string saveName)
    {
        m_savedPosition.Remove(saveName);
    }

    public Vector3 GetSavedPosition(string saveName)
    {
        if (!m_savedPosition.ContainsKey(saveName))
        {
            // An unknown name returns the current Position.
            return Position;
        }
        return m_savedPosition[saveName];
    }

    private void CaptureLeader()
    {
        // Resets the capture timer to 1 and, when a prisoner object exists, its PrisonnerSoldier
        // timer too.
        PrisonnerTimer = 1f;

        if (Prisonner != null)
        {
            Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }

    public void Kill(bool removeFromSquad, float killTimer=0)
    {
        if (Invulnerable)
        {
            return;
        }
        // In the tutorial the unit survives with 1 life instead of dying.
        if (this.InvulnerableTuto)
        {
            Life = 1;
            return;
        }
        // KillTimer is stored for subclasses. The squad's DeathPosition takes its current centre
        // of mass before InternalKill runs.
        KillTimer = killTimer;
        IsDead = true;
        m_removeFromSquad = removeFromSquad;
        Squad.DeathPosition = Squad.CenterOfMass;
        InternalKill();
    }

    public void Destroy()
    {
        // Only a unit killed with removeFromSquad set to true leaves its squad here.
        if (m_removeFromSquad)
        {
            Squad.Remove(this);
        }

        if (GameObject != null)
        {
            UnityEngine.Object.Destroy(GameObject);
        }

        if (Flag != null)
        {
            UnityEngine.Object.Destroy(Flag);
        }

        if (Prisonner != null)
        {
            Prisonner = null;
        }
    }

    public virtual void Shoot()
    {
    }

    public virtual void FindTarget(List<Squad> squadsInRange)
    {
    }

    protected virtual void InternalHit()
    {
    }

    protected virtual void InternalKill()
    {
    }

    protected void ShowWarningUI()
    {
    }

    protected void UpdateLateAnimations()
    {
        // Iterating backwards keeps indices valid when a finished animation is removed.
        for (int i = LateUpdateAnimations.Count - 1; i >= 0; i--)
        {
            if (!LateUpdateAnimations[i].Update(this, Time.deltaTime))
            {
                LateUpdateAnimations.RemoveAt(i);
            }
        }
    }

    protected void UpdateAnimations()
    {
        for (int i = Animations.Count - 1; i >= 0; i--)
        {
            if (!Animations[i].Update(this, Time.deltaTime))
            {
                Animations.RemoveAt(i);
            }
        }
    }

    public virtual void Select()
    {
    }

    public virtual void UnSelect()
    {
    }


    /// <summary>
    /// Returns the first animation of type T in Animations; LateUpdateAnimations is not searched.
    /// </summary>
    public T GetAnimation<T>() where T : class
    {
        if (Animations == null)
        {
            return null;
        }
        for (int i = 0; i < Animations.Count; i++)
        {
            var anim = Animations[i];
            T test = anim as T;
            if (test != null)
            {
                return anim as T;
            }
        }
        return null;
    }

    /// <summary>
    /// First match by name in Animations only, or null.
    /// </summary>
    public UnitAnimation GetAnimation(string animationName)
    {
        foreach(UnitAnimation anim in Animations)
        {
            if(anim.Name == animationName)
            {
                return anim;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every match from both lists, with Animations first.
    /// </summary>
    public List<UnitAnimation> GetAllAnimations(string animationName)
    {
        List<UnitAnimation> res = new List<UnitAnimation>();
        foreach (UnitAnimation anim in Animations)
        {
            if (anim.Name == animationName)
            {
                res.Add(anim);
            }
        }
        foreach (UnitAnimation anim2 in LateUpdateAnimations)
        {
            if (anim2.Name == animationName)
            {
                res.Add(anim2);
            }
        }
        return res;
    }
    protected void OnKillArmoredUnit()
    {
        // The success counter only moves outside boss fights, while the gauge bonus is added
        // either way.
        if (!BossGeneric.IsBossFighting)
        {
            SuccesManager.Instance.AddVarData("AA012", 1, false, true);
        }
        ClassicGameplay.Instance.AddGauge(GlobalsVariables.UBGaugeBonus, false);
    }

    protected void ResetColorVehicle()
    {
        // Resets _AddColor to opaque black on every MeshRenderer under the unit.
        MeshRenderer[] renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer renderer in renderers)
        {
            renderer.material.SetColor("_AddColor", new Color(0, 0, 0, 1));
        }

    }
}

/// <summary>
/// Squared distances give the same order as distances, without a square root.
/// </summary>
internal class UnitDistanceComparer : IComparer<Unit>
{
    public Vector3 StartPosition;

    public int Compare(Unit x, Unit y)
    {
        var fx = (x.Position - StartPosition).sqrMagnitude;
        var fy = (y.Position - StartPosition).sqrMagnitude;
        return fx.CompareTo(fy);
    }
}

/// <summary>
/// Orders units by the XZ dot product with Direction, so units further along Direction sort later;
/// y is ignored.
/// </summary>
internal class UnitXZComparer : IComparer<Unit>
{
    public Vector3 Direction;

    public int Compare(Unit x, Unit y)
    {
        var fx = Direction.x * x.Position.x + Direction.z * x.Position.z;
        var fy = Direction.x * y.Position.x + Direction.z * y.Position.z;
        return fx.CompareTo(fy);
    }
}
