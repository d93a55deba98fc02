/*
 * Drives a tracked boss base through a turn-then-drive cycle. UpdatePrepareMoving straightens the
 * body and turns the root toward the travel direction. Once the heading is within 5 degrees, it
 * drops a track mark, queues a BossPrepareMoveAnimation and rocks the body into a forward lean.
 * UpdateMoving then follows the waypoints on the ground plane, scrolling the track texture and
 * slowing on the approach to the last waypoint. The two flags carry state across calls:
 * m_prepareStarted makes the turn sound play once per preparation and is cleared by UpdateMoving,
 * and m_isSlowing makes the braking feedback fire once and is cleared by UpdatePrepareMoving.
 */
using UnityEngine;

public class LegsCaterpillarTrack : BossLegsMonoBehavior
{
    public GameObject Tracks;
    /// <summary>
    /// Top speed in units per second, and the fixed speed used toward every waypoint except the
    /// last.
    /// </summary>
    public float Speed = 20f;
    /// <summary>
    /// Lower bound of the approach speed toward the last waypoint.
    /// </summary>
    public float SpeedSlow = 5f;
    /// <summary>
    /// Multiplier applied to the spawned track mark's scale.
    /// </summary>
    public float ScaleTracks = 3f;
    private bool m_isSlowing;
    private bool m_prepareStarted;

    
    #region Properties override
    
    public override float DistanceMaxFromCenter { get { return 180f; } }

    public override string Name { get { return "Boss_name_1"; } }
    
    #endregion

    #region Methods override

    public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
    {
        if (!m_prepareStarted)
            AudioController.Play("Fol_Boss_Gen_TurnBeforeRun");
        m_prepareStarted = true;
        
        m_isSlowing = false;
        // Straightens the body back to its neutral local rotation at RotationSpeed degrees per
        // second while the root turns.
        if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5f)
        {
            boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * RotationSpeed);
        }

        // The root turns toward the travel direction until the signed angle around world up is
        // within 5 degrees; only then does the else branch start the run.
        if (Mathf.Abs(direction.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5)
        {
            boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * RotationSpeed);
        }
        else
        {
            // The track mark sits 0.1 above the boss position, laid flat by the 90 degree X
            // rotation and aligned to the boss heading minus 90 degrees.
            var track = GameObjectExtension.Instantiate("Feedbacks/Track", boss.Position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, boss.GameObject.transform.rotation.eulerAngles.y - 90, 0));
            track.transform.localScale = track.transform.localScale * ScaleTracks;
            
            // UpdateMoving moves only while GetAnimation<BossPrepareMoveAnimation>() returns null,
            // so this queued animation holds the boss in place until it is gone.
            boss.Animations.Add(new BossPrepareMoveAnimation());
            boss.SetAnimation(BossGeneric.AnimationState.Moving);
            
            var q = Quaternion.Euler(-10, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.z);
            var duration = 0.3f;
            TweenRotation tween = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, duration, q);
            // Removing the end key and adding keys at (0.3, 1) and (1, 0) makes the body reach the
            // -10 degree pitch at 30% of the 0.3 s and return to its start by the end, a quick
            // rock instead of a held tilt.
            tween.animationCurve.RemoveKey(1);
            tween.animationCurve.AddKey(0.3f, 1);
            tween.animationCurve.AddKey(1, 0);
            // Stops the turn sound after the same 0.3 s the lean takes.
            Invoke("EndPrepareMove", duration);
            
            AudioController.Play("Fol_Boss_Caterpillar_Run_Lp");
        }
    }

    void EndPrepareMove()
    {
        AudioController.Play("Fol_Boss_Gen_TurnBeforeRun_Stop");
    }

    public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
    {
        m_prepareStarted = false;
        bool waitTarget = false;

        // With a target set, the method returns false and leaves the waypoints and index
        // untouched.
        if (boss.Target != null)
        {
            return false;
        }

        if (waypoints != null && currentWaypoint < waypoints.Length)
        {
            Vector3 nextWaypoint = waypoints[currentWaypoint];
            var direction = nextWaypoint - boss.Position;
            direction.y = 0;

            if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5)
            {
                boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * RotationSpeed);
            }
        }

        if (!waitTarget || boss.Target == null)
        {
            // Movement also waits until at least 1 second has passed since boss.DontMoveTimer.
            if (waypoints != null && (Time.time - boss.DontMoveTimer) >= 1 && boss.GetAnimation<BossPrepareMoveAnimation>() == null)
            {
                // An index already past the end clears the path and idles the animation without
                // moving.
                if (currentWaypoint >= waypoints.Length)
                {
                    waypoints = null;
                    boss.SetAnimation(BossGeneric.AnimationState.None);
                }
                else
                {
                    // Together with the scroll in UpdateMovingAnimation, the track texture's V
                    // offset advances by 11 per second while driving.
                    UpdateMovingAnimation();
                    var offset = Tracks.renderer.material.GetTextureOffset("_MainTex");
                    Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0, Time.deltaTime * 10));
                    
                    Vector3 nextWaypoint = waypoints[currentWaypoint];
                    var direction = nextWaypoint - boss.Position;
                    direction.y = 0;
                
                    if (Mathf.Abs(boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y) > 5)
                    {
                        boss.BossMonoBehavior.Body.transform.localRotation = Quaternion.RotateTowards(boss.BossMonoBehavior.Body.transform.localRotation, Quaternion.identity, Time.deltaTime * RotationSpeed);
                    }
                
                    // The boss advances only when it faces the waypoint within 5 degrees;
                    // otherwise the frame is spent turning.
                    if (Mathf.Abs(direction.AngleSigned(boss.GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5)
                    {
                        boss.GameObject.transform.rotation = Quaternion.RotateTowards(boss.GameObject.transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * RotationSpeed);
                    }
                    else
                    {
                        var distance = direction.magnitude;
                        // Braking fires once, within 5 units of the current waypoint: it adds an
                        // end animation, plays a stop sound and rocks the body 10 degrees forward
                        // using the same curve as the start lean.
                        if (distance < 5 && !m_isSlowing)
                        {
                            boss.Animations.Add(new BossEndMoveAnimation());
                            AudioController.Play("Fol_Boss_Gen_Run_Stop");
                            var q = Quaternion.Euler(10, boss.BossMonoBehavior.Body.transform.localRotation.eulerAngles.y, boss.BossMonoBehavior.transform.localRotation.eulerAngles.z);
                            TweenRotation tween = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 0.3f, q);
                            tween.animationCurve.RemoveKey(1);
                            tween.animationCurve.AddKey(0.3f, 1);
                            tween.animationCurve.AddKey(1, 0);
                            m_isSlowing = true;
                        }
                
                        {
                            {
                                // Approach speed is twice the remaining distance, clamped to
                                // [SpeedSlow, Speed]. With the defaults, 4 units gives 8, 1 unit
                                // gives 5 and 20 units gives 20. The next line restores Speed for
                                // every waypoint but the last.
                                var speed = Mathf.Max(SpeedSlow, Mathf.Min(Speed, distance * 2));
                                if (currentWaypoint != waypoints.Length - 1) speed = Speed;
                                var normalizedSpeed = speed *  Time.deltaTime;
                                // Compares squared horizontal distance with the squared frame
                                // step, so the boss snaps onto the waypoint instead of
                                // overshooting it.
                                var distanceQuaranted = GenericTool.GetDistanceWithoutYSq(nextWaypoint, boss.Position);
                                if (distanceQuaranted > normalizedSpeed * normalizedSpeed)
                                {
                                    // direction is not normalized, so scaling it by step /
                                    // distance gives a move exactly one step long; Y is pinned to
                                    // 0.
                                    var ratio = normalizedSpeed / distance;
                                    boss.Position = new Vector3(boss.Position.x + ratio * direction.x, 0, boss.Position.z + ratio * direction.z);
                                }
                                else
                                {
                                    // Snaps onto the waypoint and advances the index; passing the
                                    // final one ends the path and switches to the idle loop sound.
                                    boss.Position = new Vector3(nextWaypoint.x, 0, nextWaypoint.z);
                                    currentWaypoint++;
                
                                    if (currentWaypoint >= waypoints.Length)
                                    {
                                        waypoints = null;
                                        boss.SetAnimation(BossGeneric.AnimationState.None);
                                        AudioController.Play("Fol_Boss_Caterpillar_Static_Lp");
                                    }
                                }                        
                            }
                        }
                    }
                }
            }
        }
        // Returns true whenever there is no target, whether the boss moved, turned or waited.
        return true;
    }

    /// <summary>
    /// Plays the same idle loop that starts on arrival.
    /// </summary>
    public override void PlayLoop()
    {
        AudioController.Play("Fol_Boss_Caterpillar_Static_Lp");
    }
    
    #endregion
    
    /// <summary>
    /// Slow base scroll of the track texture; UpdateMoving adds a faster scroll on top each driving
    /// frame.
    /// </summary>
    void UpdateMovingAnimation ()
    {   
        var offset = Tracks.renderer.material.GetTextureOffset("_MainTex");
        Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0, Time.deltaTime * 1));
    }
}
