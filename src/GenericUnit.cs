/*
 * Drives a configurable enemy unit whose settings come from a GenericUnitMonoBehavior on its
 * GameObject. FinalizeInitialization must run before any update, because it fetches that component
 * and creates the timers, local variables and path wrapper the other methods use. Each frame
 * UpdateInternal mutes or restores the sounds registered by StartEventFeedback as the unit leaves
 * or enters the view, advances every timer and steps Position toward Destination, which
 * SetDestination sets to the first navmesh corner past the start. On death, InternalKill stops
 * sounds and starts DeadAnimation, which puts smoke at the outermost reference transforms.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using UnityEngine;
using Object = UnityEngine.Object;


public class GenericUnit : Unit
{
    /// <summary>
    /// Squared planar distance, so UpdateMovement counts the unit as arrived within 0.5 units.
    /// </summary>
    public const float ProximityThresholdSqr = 0.25f;

    /// <summary>
    /// Child transforms keyed by the names in ReferencableObjects; DeadAnimation scans them for
    /// smoke positions.
    /// </summary>
    public Dictionary<string, Transform> ReferencePositions = new Dictionary<string, Transform>();
    public List<Renderer> Renderers;
    public List<string> RepetitiveIndexes = new List<string>();
    public List<string> RepetitiveIndexesNotSelected = new List<string>();

    public Vector3 WantedDestination;
    public Vector3 Direction;

    public MercenaryType TargetOfMercenary;
    public Vector3 InitialPosition;
    public Vector3 TargetPoint;
    public float Speed = 1f;
    public int Level;

    public List<string> LoopingSounds = new List<string>();
    public Dictionary<String, float> Timers;
    public bool OnScreen;

    // Sound control
    private Dictionary<String, RunningSound> m_RunningSounds = new Dictionary<String, RunningSound>();
    /// <summary>
    /// Set when the slow-down sound plays and cleared once the unit is back at full speed, so the
    /// sound plays once per slow-down.
    /// </summary>
    private bool m_deceleratingSoundPlayed = false;

    private Dictionary<String, float> m_localVariables;

    private GenericUnitMonoBehavior m_monoBehaviour;
    private bool m_initialized;

    private NavMeshPathWrapper m_path;
    private Vector3[] m_waypoints;
    private float m_updateScreenTimer;


    public string AnimationRootName
    {
        get { return m_monoBehaviour.InitializationChildName; }
    }

    /// <summary>
    /// Loads the resource named itemName followed by upgradeIndex, so "Tank" and 2 load "Tank2",
    /// and spawns it at the scene object named worldTagName; returns null when that object is
    /// missing.
    /// </summary>
    public static Squad Create( string itemName, int upgradeIndex, string worldTagName )
    {
        var worldTagGameObject = GameObject.Find( worldTagName );
        if( worldTagGameObject == null )
        {
            Logger.LogError("can't find" + worldTagName);
            return null;
        }

        var item = Resources.Load( itemName + upgradeIndex );

        Squad squad = SoldiersManager.Instance.CreateASquadOf( item, 105, worldTagGameObject.transform.position, null );
        squad.DisableShoot = true;
        squad.FirstUnit.AreaToDefend = worldTagName;
        // the generic unit need to know about it
        (squad.FirstUnit as GenericUnit).InitialPosition = worldTagGameObject.transform.position;
        (squad.FirstUnit as GenericUnit).Level = upgradeIndex;

        // Position and Destination both start at the tag, so the units stay put until given a
        // destination.
        foreach( var unit in squad.Units )
        {
            unit.InitializePosition( worldTagGameObject.transform.position );
        }

        return squad;
    }

    public void SetTarget( int column, int line )
    {
        GameObject dummy = null;

        // Special case : -1 column = no specified columns
        if (column == -1)
        {
            dummy = GameObject.Find("TargetCanon");
        }
        // Search a specified target by column and line
        else
        {
            dummy = GameObject.Find("TargetCanon_" + column + "_" + line);
        }


        // If the target is not found, we search with only column
        if( dummy == null )
        {
            dummy = GameObject.Find( "TargetCanon_" + column );
        }

        // If we still don't have any target, we just take the base one, and we log an error
        if ( dummy == null )
        {
            Logger.LogError("can't find TargetCanon_" + column + "_" + line);
            dummy = GameObject.Find( "TargetCanon" );
        }

        Transform TargetCanonTransform = dummy.transform;

        // The look vector keeps the height difference, so a marker above or below the unit tilts
        // it too.
        GameObject.transform.rotation = Quaternion.LookRotation( TargetCanonTransform.position - this.Position, Vector3.up );
    }

    public override float Spacing
    {
        get { return m_monoBehaviour.Spacing; }
    }

    public override float Radius
    {
        get { return m_monoBehaviour.Radius; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    static private Vector3 s_smokeOffset = new Vector3(-1.6f, 0.7f, -1.7f);

    public override void InitializePosition( Vector3 position )
    {
        GameObject.transform.position = position;
        Position = position;
        Destination = position;
    }

    public void SetGameObject( GameObject gameObject )
    {
        GameObject = gameObject;
    }

    /// <summary>
    /// Must run after SetGameObject, since it reads the GenericUnitMonoBehavior from that
    /// GameObject; m_initialized is set only at the very end.
    /// </summary>
    public void FinalizeInitialization()
    {
        m_monoBehaviour = GameObject.GetComponent<GenericUnitMonoBehavior>();

        Timers = new Dictionary<string, float>();
        m_localVariables = new Dictionary<string, float>();

        Squad.AddAI( m_monoBehaviour.AIName, 0.016f );

        var referencables = m_monoBehaviour.ReferencableObjects;

        // A duplicate name overwrites the earlier entry; names containing "Shadow" also get a
        // ShadowBehavior.
        foreach( var r in referencables )
        {
            ReferencePositions[r] = GenericTool.FindInChildren( GameObject.transform, r );

            if( r.Contains( "Shadow" ) )
            {
                ReferencePositions[r].gameObject.AddComponent<ShadowBehavior>();
            }
        }

        var renderers = m_monoBehaviour.ReferencableRenderers;

        Renderers = new List<Renderer>();

        foreach( var r in renderers )
        {
            var t = GenericTool.FindInChildren( GameObject.transform, r );
            var ren = t.GetComponent<Renderer>();

            Renderers.Add( ren );

            // Reading material gives each renderer its own instance, so these colours and the
            // alpha later set by UpdateLifeColor affect only this unit.
            ren.material.SetColor( "_TheirColor", GameTools.EnemyColor );
            ren.material.SetColor( "_MyColor", GameTools.PlayerColor );
        }

        LoopingSounds = new List<string>(m_monoBehaviour.AllLoppingSounds);

        if( m_monoBehaviour.PlayInitializationAnimationName && !string.IsNullOrEmpty( m_monoBehaviour.InitializationAnimationName ) )
        {
            UnitEventsManager.Instance.CallEvent( m_monoBehaviour.InitializationAnimationName, GameObject, m_monoBehaviour.InitializationChildName, this );
        }

        CylinderSize = m_monoBehaviour.Cylinder;

        m_path = new NavMeshPathWrapper();
        m_initialized = true;
    }

    protected override void InternalHit()
    {
        UpdateLifeColor();

        // A hit arriving while a hit animation is queued raises its count instead of queuing
        // another.
        var animationHit = GetAnimation<UnitAnimationHit>();
        if( animationHit != null )
        {
            ++animationHit.Count;
        }
        else
        {
            Animations.Add( new UnitAnimationHit( "Hit" ) );
        }

        base.InternalHit();
    }

    /// <summary>
    /// Registers each audio ID once, remembering its volume before a possible mute; a later sound
    /// with an ID already present is ignored, and a sound registered while off screen starts
    /// silent.
    /// </summary>
    public override void StartEventFeedback( UnitEvent unitEvent )
    {
        if( unitEvent == null )
            return;

        foreach( AudioObject a in unitEvent.Sounds )
        {
            if( a == null )
                continue;

            String id = a.audioID;

            if( !m_RunningSounds.ContainsKey( id ) )
            {
                RunningSound rs = new RunningSound();
                rs.Item = a;
                rs.RestoredVolume = a.volume;
                m_RunningSounds.Add( id, rs );

                if( !OnScreen )
                {
                    a.volume = 0f;
                }
            }
        }
    }

    public override void StopEventFeedback( UnitEvent unitevent )
    {
        // Unregistered names are skipped; removing a stopped sound lets StartEventFeedback
        // register it again.
        foreach( string s in unitevent.SoundsName )
        {
            RunningSound rs;
            if( m_RunningSounds.TryGetValue( s, out rs ) )
            {
                rs.Item.Stop();
                m_RunningSounds.Remove( s );
            }
        }
    }

    protected override void InternalKill()
    {
        Squad.AITree = null;
        UnitEventsManager.Instance.HardStopEvent( GameObject );

        StopAllLoopingSounds();

        if( m_monoBehaviour.ArmoredUnit )
        {
            OnKillArmoredUnit();
        }

        ResetColorVehicle();

        // The smoke sequence keeps running as a coroutine on m_monoBehaviour after
        // base.InternalKill returns.
        m_monoBehaviour.StartCoroutine(DeadAnimation());

        base.InternalKill();
    }

    public void StopAllLoopingSounds()
    {
        foreach( var Soundname in LoopingSounds )
            AudioController.Stop(Soundname);
    }

    /// <summary>
    /// Leaves the squad at once, then after 1.35 seconds puts smoke on the rightmost, highest x + z
    /// and leftmost reference transforms, 0.12 seconds apart.
    /// </summary>
    private IEnumerator DeadAnimation()
    {
        Squad.ComputeCenterOfMass();
        Squad.Remove( this );

        if( !string.IsNullOrEmpty( m_monoBehaviour.DeadAnimationName ) )
        {
            UnitEventsManager.Instance.CallEvent( m_monoBehaviour.DeadAnimationName, this.GameObject, m_monoBehaviour.InitializationChildName, this );
        }

        Transform left=null,up=null,right=null;
        float minX = float.PositiveInfinity, maxX = float.NegativeInfinity, maxSum = Single.NegativeInfinity;

        yield return new WaitForSeconds( 1.35f );

        foreach( var t in ReferencePositions.Values )
        {
            // The rightmost test is in the else branch, so a transform that lowers minX is not
            // tested for maxX; with one reference transform, right stays null and ShowSmoke skips
            // it.
            if( t.position.x < minX )
            {
                minX = t.position.x;
                left = t;
            }
            else if( t.position.x > maxX )
            {
                maxX = t.position.x;
                right = t;
            }

            if( t.position.x + t.position.z > maxSum )
            {
                maxSum = t.position.x + t.position.z;
                up = t;
            }
        }

        // The negative X scale mirrors the right-hand smoke; the top puff sits half a unit above
        // its transform instead of using s_smokeOffset.
        ShowSmoke( right, -0.8f );

        yield return new WaitForSeconds( 0.12f );

        ShowSmoke( up, 1.15f, false );

        yield return new WaitForSeconds( 0.12f );

        ShowSmoke( left );

        yield return new WaitForSeconds( 3f );
    }

    private void ShowSmoke( Transform parent, float scaleX = 1, bool addOffset = true )
    {
        if( parent == null )
            return;

        var smoke = GameObjectExtension.Instantiate( "Feedbacks/Smoke", Vector3.zero, Quaternion.identity );
        smoke.transform.position = addOffset ? parent.position + s_smokeOffset : parent.position + Vector3.up * 0.5f;
        smoke.transform.GetChild(0).localScale = new Vector3( scaleX, 1, 1 );

        // Scale snaps to zero, then tweens to one over two seconds; the curve's first two keys are
        // replaced so the smoke reaches 30 percent of its size in the first tenth of the tween.
        TweenScale.Begin( smoke, 0, Vector3.zero );
        var t = TweenScale.Begin( smoke, 2, Vector3.one );

        t.animationCurve.RemoveKey(0);
        t.animationCurve.RemoveKey(0);
        t.animationCurve.AddKey(0f, 0f);
        t.animationCurve.AddKey(0.1f, 0.3f);
        t.animationCurve.AddKey(1, 1);
    }

    private void UpdateLifeColor()
    {
        // Alpha follows remaining life, so 30 of 120 gives 0.25; only "_TheirColor" changes.
        float lifePercent = Life / ( float )m_monoBehaviour.InitialLife;
        Color color = GameTools.EnemyColor;
        color.a = lifePercent;
        foreach( var ren in Renderers )
        {
            ren.material.SetColor( "_TheirColor", color );
        }
    }


    public override bool UpdateInternal( bool stopMove )
    {
        UpdateScreenSound();

        UpdateAnimations();

        // Iterating a copy lets each timer be written back to Timers without invalidating the
        // enumerator.
        Dictionary<string, float> dict = new Dictionary<string, float>(Timers);

        foreach( var t in dict )
        {
            float time = t.Value + Time.deltaTime;
            Timers[t.Key] = time;
        }

        // True while the unit still travels, false once it has snapped onto Destination.
        bool result = UpdateMovement();

        return result;
    }

    public void SetLocalVar( string name, float value )
    {
        if( m_localVariables.ContainsKey( name ) )
        {
            m_localVariables[name] = value;
        }
        else
        {
            m_localVariables.Add( name, value );
        }
    }

    public float GetLocalVar( string name )
    {
        if( m_localVariables.ContainsKey( name ) )
        {
            return m_localVariables[name];
        }

        return 0;
    }

    void UpdateScreenSound()
    {
        m_updateScreenTimer -= Time.deltaTime;

        if( m_updateScreenTimer < 0 )
        {
            // The visible box reaches 0.15 below the view but 0.05 past the other edges; OnScreen
            // changes only on crossing it, so MuteSounds runs once per transition.
            var viewPoint = Camera.main.WorldToViewportPoint( Position );

            if( viewPoint.x > -0.05f && viewPoint.x < 1.05f && viewPoint.y < 1.05f && viewPoint.y > -0.15f )
            {
                if( !OnScreen )
                {
                    OnScreen = true;
                    MuteSounds( false );
                }
            }
            else
            {
                if( OnScreen )
                {
                    OnScreen = false;
                    MuteSounds( true );
                }
            }

            // The next check depends on viewport x: x = 0.5 gives 0.015 seconds, and since C# %
            // keeps the sign, x = -0.04 gives 0.0096.
            m_updateScreenTimer = 0.01f * ( 1 + viewPoint.x % 2 );
        }
    }

    void MuteSounds( bool mute )
    {
        foreach( RunningSound rs in m_RunningSounds.Values )
        {
            if( rs == null )
                continue;

            if( rs.Item != null )
            {
                rs.Item.volume = mute ? 0f : rs.RestoredVolume;
            }
        }
    }

    /// <summary>
    /// Computes a navmesh path, or a straight two-point path during a boss fight, then drops the
    /// start corner; corners A, B, C keep waypoints B, C and write B into destination and
    /// Destination.
    /// </summary>
    public override bool SetDestination( ref Vector3 destination )
    {
        WantedDestination = destination;
        m_path.ClearCorners();

        bool result;

        if( !BossGeneric.IsBossFighting )
        {
            result = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else
        {
            result = true;
            m_path = new NavMeshPathWrapper(new [] { Position, destination }, NavMeshPathStatus.PathComplete);
        }

        if( result )
        {
            if( m_path.corners.Length >= 2 )
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];

                // clear first corners because it's an approximation
                Array.Copy( m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1 );

                destination = m_waypoints[0];
            }
            else
            {
                m_waypoints = null;
                // A path with fewer than two corners counts as a failure.
                result = false;
            }
        }
        else
        {
            m_waypoints = null;
        }

        // On failure Destination takes the requested point unchanged, so UpdateMovement heads
        // straight for it.
        Destination = destination;
        return result;
    }

    public bool UpdateMovement()
    {
        // Height is ignored, and Position.y is forced to 0 below.
        Direction = Destination - Position;
        Direction.y = 0;

        float sqrDistance = Direction.sqrMagnitude;

        if( sqrDistance > ProximityThresholdSqr )
        {
            float distanceToMove = TeamInformation.SoldierSpeed * Time.deltaTime * Speed;

            if( m_monoBehaviour.EnableAccelerating )
            {
                // Speed is twice the remaining distance clamped between SpeedSlow and Speed: 10
                // units gives 20, 1 unit gives SpeedSlow, which plays the stop-run sound for the
                // level, so Level 2 plays "Fol_Veh_Rototank02_StopRun".
                float newSpeed = Mathf.Clamp( Mathf.Sqrt( sqrDistance ) * 2f, m_monoBehaviour.SpeedSlow, m_monoBehaviour.Speed );

                if( !m_deceleratingSoundPlayed && newSpeed == m_monoBehaviour.SpeedSlow )
                {
                    m_deceleratingSoundPlayed = true;

                    AudioController.Play( "Fol_Veh_Rototank0" + Level + "_StopRun" );
                }

                else if( m_deceleratingSoundPlayed && newSpeed == m_monoBehaviour.Speed )
                {
                    m_deceleratingSoundPlayed = false;
                }

                distanceToMove = newSpeed * Time.deltaTime;
            }

            // This frame's step as a fraction of the remaining distance scales Direction into the
            // move.
            float ratio = distanceToMove / Mathf.Sqrt( sqrDistance );

            //update position due to speed
            Position.x += ratio * Direction.x;
            Position.y = 0;
            Position.z += ratio * Direction.z;

            return true;
        }

        Position.x = Destination.x;
        Position.y = 0;
        Position.z = Destination.z;

        return false;
    }

    public int WayPointCount()
    {
        return m_waypoints.Length;
    }

    public override void Stop()
    {
    }
}

/// <summary>
/// Pairs a sound with the volume MuteSounds restores on unmute.
/// </summary>
public class RunningSound
{
    public AudioObject Item;
    public float RestoredVolume;
}
