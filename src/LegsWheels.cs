/*
 * Drives a wheeled boss with a three-state machine held in WheelState. In Move it turns toward its
 * destination at a capped rate while its speed flips sign every 3 seconds; when the target point
 * lies within 2 units of its forward ray it picks a random side, lights indicators on that side
 * and enters Rush. Rush waits 0.3 s, tilts the body and starts the pipe effects, then drives until
 * UpdateMovement reports arrival or a growing distance, turns toward the chosen side and enters
 * Break. Break decelerates and ends the move by clearing the waypoints. Timer, Speed and the
 * indicator instances are shared across these steps.
 */
using UnityEngine;
using System;

public class LegsWheels : BossLegsMonoBehavior
{
    #region Inspector

    [Header("GameDesign")]
    public float TurnLimitSpeed = 0.7f;
    public float SlowdownFactor = 0.1f;
    public float MoveSpeed = 6f;
    public float RushSpeed = 6f;
    public float RushDistance = 50f;
    public float BreakTimer = 0.5f;
    public bool GarnelorMode_NoobProof = true;
    [Header("Visual")]
    public AnimationCurve RushCurve;
    public AnimationCurve BreakCurve;
    public GameObject Tracks;
    public GameObject[] ClignoRight;
    public GameObject[] ClignoLeft;
    [Header("FX")]
    public GameObject PipeFX;
    public GameObject LeftPipe;
    public GameObject RightPipe;
    public ParticleSystem LeftPipeFX;
    public ParticleSystem RightPipeFX;

    #endregion

    #region Private & Protected Members

    /// <summary>
    /// Sign applied to MoveSpeed in Move; set to -1 when a move starts, so the boss first runs with
    /// negative speed.
    /// </summary>
    private float SpeedDirection = 1;

    #endregion

    #region Public Members

    [NonSerialized, HideInInspector]
    public float Speed;
    [NonSerialized, HideInInspector]
    public WheelStats WheelState;
    [NonSerialized, HideInInspector]
    public float Timer = 0.0f;

    #endregion

    #region Private & Protected Members
    private GameObject LeftFX;
    private GameObject RightFX;
    /// <summary>
    /// -1 or +1, chosen when a rush starts; selects the indicator side and the side of the final
    /// turn.
    /// </summary>
    private int m_rushDirection;
    /// <summary>
    /// Two slots for spawned indicator instances, so KillClignos can find and destroy them.
    /// </summary>
    private GameObject[] m_clignos = new GameObject[2];

    #endregion

    #region Public Methods

    /// <summary>
    /// Distance maximum from the boss center.
    /// </summary>
    public override float DistanceMaxFromCenter { get { return 30; } }

    public override string Name { get { return "Boss_name_2"; } }

    public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
    {
        // Resets for a new move; the 0.4 s tween returns the body to identity rotation, clearing
        // any tilt or roll left by earlier rush, brake or turn tweens.
        Timer = 3;
        boss.SetAnimation(BossGeneric.AnimationState.Moving);
        WheelState = WheelStats.Move;
        SpeedDirection = -1;
        float duration = 0.4f;
        TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, duration, Quaternion.identity);
        AudioController.Play("Fol_Boss_Wheels_Run_Lp");
    }

    public override void PlayLoop()
    {
        AudioController.Play("Fol_Boss_Wheels_Static_Lp");
    }

    /// <summary>
    /// Returns true if still moving
    /// </summary>
    public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
    {
        // Returns false, ending the move, without waypoints or while the boss has a target.
        // Otherwise it returns true even on the frame Break clears the waypoints, so the next call
        // is the one that returns false.
        if (waypoints == null || waypoints.Length == 0) return false;
        if (boss.Target != null) return false;

        switch (WheelState)
        {
            case WheelStats.Move:
                UpdateMoveState(boss, ref waypoints);
                UpdateMovement(boss);
                break;
            case WheelStats.Rush:
                if (UpdateRushState(boss, ref waypoints))
                {
                    if (!UpdateMovement(boss))
                    {
                        // The rush is over: aim 5 units ahead, pushed sideways along the
                        // perpendicular (z, 0, -x) of forward on the rush side, and brake for at
                        // most BreakTimer seconds.
                        Vector3 direction = boss.GameObject.transform.forward;
                        direction += new Vector3(direction.z, 0, -direction.x) * m_rushDirection;
                        PlayTurnAnimation(boss, (int)Mathf.Sign(m_rushDirection));
                        Vector3 newDestination = boss.Position + direction * 5;
                        boss.ChangeDestination(ref newDestination);
                        WheelState = WheelStats.Break;
                        AudioController.Play("Fol_Boss_Gen_Run_Stop");
                        Timer = BreakTimer;
                    }
                }
                break;
            case WheelStats.Break:
                Timer -= Time.deltaTime;
                UpdateBreakState(boss, ref waypoints);
                UpdateMovement(boss);
                if (Speed <= 0 || Timer < 0)
                {
                    boss.SetAnimation(BossGeneric.AnimationState.None);
                    AudioController.Play("Fol_Boss_Wheels_Static_Lp");
                    PlayBreakAnimation(boss);
                    waypoints = null;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Returns false without acting when squad 0 or its first unit is missing.
    /// </summary>
    bool UpdateMoveState(BossGeneric boss, ref Vector3[] waypoints)
    {
        if (SoldiersManager.Instance.GetSquad(0) == null ||
            SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
            return false;

        Timer -= Time.deltaTime;
        // Every 3 seconds, starting with the initial 3, the sign of SpeedDirection flips.
        if (Timer < 0)
        {
            Timer = 3;
            SpeedDirection *= -1;
        }

        var direction = boss.GameObject.transform.forward;
		var destination = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
        // With GarnelorMode_NoobProof set, the boss steers toward the last waypoint instead of the
        // first player unit, and its destination is not overwritten.
        if (GarnelorMode_NoobProof)
            destination = waypoints[waypoints.Length - 1];
        else boss.ChangeDestination(ref destination);
        var playerDir = boss.Destination - boss.Squad.CenterOfMass;
        var angleDiff = GenericTool.AngleSigned(playerDir, direction, Vector3.up);

        // Per-frame turn cap: 180 × TurnLimitSpeed × deltaTime, so 0.7 gives 126 per second.
        var turnSpeed = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;

        // Without NoobProof, steering above already used the player position; the destination is
        // then moved 10 units ahead of the centre of mass.
        destination = boss.Squad.CenterOfMass + direction * 10;

        if (!GarnelorMode_NoobProof)
            boss.Destination = destination;

        Speed = MoveSpeed * SpeedDirection;
        // Turns by at most the cap per frame; a smaller difference is removed in one step.
        if (Mathf.Abs(angleDiff) > turnSpeed)
        {

            var targetAngle = boss.GameObject.transform.localEulerAngles.y - Mathf.Sign(angleDiff) * turnSpeed;
            boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, targetAngle, boss.GameObject.transform.localEulerAngles.z);
        }
        else
        {
            var targetAngle = boss.GameObject.transform.localEulerAngles.y - angleDiff;
            boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, targetAngle, boss.GameObject.transform.localEulerAngles.z);
        }

        var playerPosition = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
        if (GarnelorMode_NoobProof)
            playerPosition = boss.Destination;

        // GetDistanceToLine returns float.MaxValue for points behind the boss, so only a target
        // ahead can trigger a rush.
        if (GetDistanceToLine(boss, playerPosition, boss.Position, boss.Position + direction * 1000) < 2)
        {
            // Unity's Mathf.Sign returns +1 for zero, so the result is -1 or +1 with roughly even
            // odds.
            m_rushDirection = (int)Mathf.Sign(UnityEngine.Random.value - 0.5f);

            KillClignos();
            for (int i = 0; i < ClignoLeft.Length; ++i)
            {
                var clignoGo = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);
                if (m_rushDirection < 0)
                {
                    clignoGo.transform.parent = ClignoLeft[i].transform;
                }
                else
                {
                    clignoGo.transform.parent = ClignoRight[i].transform;
                }
                clignoGo.transform.localPosition = Vector3.zero;
                clignoGo.transform.localScale = Vector3.one * 3;

                m_clignos[i] = clignoGo;
            }
            WheelState = WheelStats.Rush;
            // Speed is set now, but UpdateMovement is not called during the 0.3 s wind-up.
            var newDestination = boss.Position + direction * RushDistance;
            boss.ChangeDestination(ref newDestination);
            Timer = 0.3f;
            Speed = RushSpeed;
        }

        return true;
    }

    /// <summary>
    /// Turns at twice the Move cap and lowers Speed by SlowdownFactor per call, clamped at zero, so
    /// braking is per frame, not per second: 6 at 0.1 takes 60 calls.
    /// </summary>
    bool UpdateBreakState(BossGeneric boss, ref Vector3[] waypoints)
    {
        if (SoldiersManager.Instance.GetSquad(0) == null ||
           SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
            return false;

        var direction = boss.GameObject.transform.forward;
        var playerDir = boss.Destination - boss.Squad.CenterOfMass;
        var angleDiff = GenericTool.AngleSigned(playerDir, direction, Vector3.up);
        var turnSpeed = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed * 2.0f;
        Speed -= SlowdownFactor;
        Speed = Mathf.Max(Speed, 0);
        if (Mathf.Abs(angleDiff) > turnSpeed)
        {
            var targetAngle = boss.GameObject.transform.localEulerAngles.y - Mathf.Sign(angleDiff) * turnSpeed;
            boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, targetAngle, boss.GameObject.transform.localEulerAngles.z);
        }
        else
        {
            var targetAngle = boss.GameObject.transform.localEulerAngles.y - angleDiff;
            boss.GameObject.transform.localEulerAngles = new Vector3(boss.GameObject.transform.localEulerAngles.x, targetAngle, boss.GameObject.transform.localEulerAngles.z);
        }
        return true;
    }

    /// <summary>
    /// Returns false during the wind-up, fires the rush animation only on the call where Timer
    /// crosses zero, and returns true on every later call.
    /// </summary>
    bool UpdateRushState(BossGeneric boss, ref Vector3[] waypoints)
    {
        var oldTimer = Timer;
        Timer -= Time.deltaTime;
        if (Timer > 0)
        {
            return false;
        }

        if (Timer <= 0 && oldTimer > 0)
        {
            PlayRushAnimation(boss);
        }

        return true;
    }

    /// <summary>
    /// Tilts the body to -30 degrees about x over 1 s along RushCurve and starts both pipe effects.
    /// </summary>
    void PlayRushAnimation(BossGeneric boss)
    {
        AudioController.Play("Fol_Boss_Wheels_Reactors_Lp");
        var axis = new Vector3(boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
        var rotation = Quaternion.Euler(-30 * new Vector3(1f, 0, 0));
        var animation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1.0f, rotation);
        animation.animationCurve = RushCurve;
        LeftPipeFX.Play();
        RightPipeFX.Play();
    }

    /// <summary>
    /// Tilts to +30 degrees about x, also along RushCurve, after stopping the pipe effects.
    /// </summary>
    void PlayBreakAnimation(BossGeneric boss)
    {
        LeftPipeFX.Stop();
        RightPipeFX.Stop();
        var axis = new Vector3(boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
        var rotation = Quaternion.Euler(30 * new Vector3(1f, 0, 0));
        var animation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1.0f, rotation);
        animation.animationCurve = RushCurve;
    }

    /// <summary>
    /// Rolls the body 15 degrees about z, with the sign of the rush side.
    /// </summary>
    void PlayTurnAnimation(BossGeneric boss, int direction)
    {
        Debug.Log(direction);
        var axis = new Vector3(boss.BossMonoBehavior.Body.transform.forward.z, 0, boss.BossMonoBehavior.Body.transform.forward.x);
        var rotation = Quaternion.Euler(direction * 15 * new Vector3(0f, 0, 1f));
        var animation = TweenRotation.Begin(boss.BossMonoBehavior.Body.gameObject, 1f, rotation);
        animation.animationCurve = RushCurve;
    }

    /// <summary>
    /// Update the boss position according the boss and destination position
    /// </summary>
    /// <returns>returns false if destination reached</returns>
    public bool UpdateMovement(BossGeneric boss)
    {
        // Steps along the horizontal forward vector, not straight at the destination, and forces y
        // to 0. If the step would reach the destination it snaps there, destroys the indicators
        // and returns false; it also returns false when the step increased the distance, which
        // covers overshoot and reverse motion.
        UpdateMovingAnimation();
        Vector3 position = boss.Position;
        Vector3 direction = boss.GameObject.transform.forward;
        direction.y = 0;

        float distance = (boss.Destination - position).magnitude;
        float speed = boss.TeamInformation.SoldierSpeed * Time.deltaTime * Speed;

        if (distance > speed)
        {
            float x = speed;
            float z = speed;
            position.x += x * direction.x;
            position.y = 0;
            position.z += z * direction.z;

            boss.Position = position;

            float newDistance = (boss.Destination - position).magnitude;
            if (newDistance > distance)
            {
                return false;
            }
            return true;
        }
        KillClignos();
        position.x = boss.Destination.x;
        position.y = 0;
        position.z = boss.Destination.z;

        boss.Position = position;
        return false;
    }
    /// <summary>
    /// Unity destroyed objects compare equal to null, so later calls skip the stale references left
    /// in the array.
    /// </summary>
    private void KillClignos()
    {
        foreach (var c in m_clignos)
        {
            if (c != null)
            {
                Destroy(c);
            }
        }
    }
    /// <summary>
    /// Returns float.MaxValue when the point lies behind the body's horizontal forward. Otherwise
    /// it gives the XZ distance from the point to the infinite line z = a·x + b through both
    /// points. Example: start (0,0,0), end (10,0,10), point (5,0,7) gives a = 1, b = 0 and |5 − 7|
    /// / √2 ≈ 1.41.
    /// </summary>
    public float GetDistanceToLine(BossGeneric boss, Vector3 pointPosition, Vector3 startPoint, Vector3 endPoint)
    {
        Vector3 direction = endPoint - startPoint;
        Vector3 forward = boss.BossMonoBehavior.Body.transform.forward;
        Vector2 newDirection = new Vector2(pointPosition.x - startPoint.x, pointPosition.z - startPoint.z);
        Vector2 newForward = new Vector2(forward.x, forward.z);
        Debug.DrawRay(startPoint, forward * 10, Color.red, 3.0f);

        newDirection.Normalize();
        newForward.Normalize();

        float dot = Vector2.Dot(newDirection, newForward);
        if (dot < 0) return float.MaxValue;


        // A nearly vertical line in XZ (|dx| < 0.01) would make the slope blow up, so the x offset
        // from the end point is used instead.
        if (Mathf.Abs(direction.x) < 0.01f)
            return Mathf.Abs(pointPosition.x - endPoint.x);
        var a = direction.z / direction.x;
        var b = endPoint.z - a * endPoint.x;
        float distance = Mathf.Abs(a * pointPosition.x - pointPosition.z + b);
        float temp = Mathf.Sqrt(a * a + 1);
        float distance2D = distance / temp;

        direction.Normalize();

        float length = (startPoint - endPoint).magnitude + 0.5f;
        float dist = (pointPosition - endPoint).magnitude;

        dot = Vector2.Dot(pointPosition - endPoint, pointPosition - startPoint);

        // When the point is farther from the end than the segment length plus 0.5 and the dot test
        // is positive, the direct distance to the end point replaces the line distance.
        if (dist > length && dot > 0)
        {
            distance2D = (pointPosition - endPoint).magnitude;
        }
        return distance2D;
    }

    private void UpdateMovingAnimation()
    {
        // Scrolls the track texture's main offset along v by one unit per second while moving.
        var offset = Tracks.renderer.material.GetTextureOffset("_MainTex");
        Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0f, Time.deltaTime * 1f));
    }
    #endregion
}
