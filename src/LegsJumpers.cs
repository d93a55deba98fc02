/*
 * Moves a jumping boss one leap at a time instead of walking waypoints. While m_state is None,
 * UpdatePrepareMoving picks the landing point, crouches the legs and works out the jump speed and
 * duration. After 0.8 s of accumulated calls it launches into Jumping. UpdateMoving then carries
 * the boss horizontally toward m_destination on a sine arc up to 20 units high and fades the
 * shadow near the apex. It switches to EndingJump 0.2 s before the planned landing for a squash
 * pose. On arrival it snaps down, restores scale, legs and rotation, shakes the camera and sets
 * m_state back to None. The waypoints array only gates the jump and is cleared on landing; its
 * entries are not read.
 */
using System;
using UnityEngine;

public class LegsJumpers : BossLegsMonoBehavior
{
    public GameObject LegsFront;
    public GameObject LegsBack;
    private BossGeneric m_boss;
    private float m_timerTeleporting;
    private Vector3 m_destination;
    private TeleportState m_state;
    private float m_timerJumping;
    private float m_baseY;
    private Quaternion m_rotation;
    private Vector3 m_initialScale;
    /// <summary>
    /// Nullable so the legs' rest position is captured only on the first preparation, before the
    /// crouch offset; the launch, the landing and SetPhase2 restore it.
    /// </summary>
    private Vector3? m_initialPosition;
    /// <summary>
    /// Kept so the landing can disable the squash tween before resetting the scale.
    /// </summary>
    private TweenScale m_scale;
    private Vector3 m_lastDestination;
    private float m_timeToJump;
    /// <summary>
    /// Shared material of the shadow renderer; its alpha is rewritten each jump frame, so every
    /// renderer sharing that material sees the change.
    /// </summary>
    private Material m_shadowMaterial;
    public float TimerToDisappear = 0.8f;
    public float TimerToAppear = 0.5f;
    /// <summary>
    /// Horizontal speed of the current jump, reduced from Speed for short hops.
    /// </summary>
    private float m_currentSpeed;
    public float Speed = 80f;

    #region Properties override

    public override string Name { get { return "Boss_name_3"; } }

    #endregion

    #region Methods override

    public override void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
    {
        if (m_state == TeleportState.None)
        {
            AudioController.Play("Fol_Boss_Jumper_Jump");

            // A destination closer than 20 units is replaced by a random heading and a distance
            // from the integer overload of Random.Range, so 15 to 24 units.
            if (Vector3.Distance(boss.Position, destination) < 20)
            {
                var direction2 = UnityEngine.Random.Range(0, Mathf.PI * 2);
                var distance = UnityEngine.Random.Range(15, 25);
                destination = boss.Position + new Vector3(Mathf.Cos(direction2) * distance, 0, Mathf.Sin(direction2) * distance);
            }

            m_destination = destination;
            m_lastDestination = m_destination;

            m_shadowMaterial = boss.BossMonoBehavior.Body.Shadow.renderer.sharedMaterial;
            m_shadowMaterial.SetColor("_Color", new Color(1, 1, 1, 1));
            m_timerTeleporting = 0;
            m_rotation = boss.GameObject.transform.rotation;
            
            m_initialScale = boss.GameObject.transform.localScale;
            var rotationtime = 0.6f;
            TweenRotation tween = TweenRotation.Begin(LegsFront, rotationtime, Quaternion.Euler(50, 0, 0));
            TweenRotation tween2 = TweenRotation.Begin(LegsBack, rotationtime, Quaternion.Euler(-45, 0, 0));
            tween.animationCurve = GetEaseCurve();
            tween2.animationCurve = GetEaseCurve();
            TweenRotation.Begin(boss.GameObject, 0.3f, Quaternion.Euler(boss.GameObject.transform.eulerAngles.x, boss.GameObject.transform.eulerAngles.y, boss.GameObject.transform.eulerAngles.z - 5));
            
            if (m_initialPosition == null)
                m_initialPosition = boss.BossMonoBehavior.Legs.transform.localPosition;
            // Crouch: the legs sink 1.7 units over the same 0.6 s as the leg swing.
            TweenPosition movement = TweenPosition.Begin(boss.BossMonoBehavior.Legs.gameObject, rotationtime, new Vector3(boss.BossMonoBehavior.Legs.transform.localPosition.x, boss.BossMonoBehavior.Legs.transform.localPosition.y - 1.7f, boss.BossMonoBehavior.Legs.gameObject.transform.localPosition.z));
            movement.animationCurve = GetEaseCurve();
            
            m_state = TeleportState.PrepareJump;
            
            var directionTemp = m_destination - boss.Position;
            directionTemp.y = 0;
            var distanceTemp = directionTemp.magnitude;
            m_currentSpeed = Speed;
            // Short jumps get a lower speed so they last longer. With Speed 80, 15 units takes
            // 0.1875 s, under 0.25, so speed becomes about 26.7 and the jump lasts 0.5625 s. 30
            // units takes 0.375 s, so speed becomes 40 and the jump lasts 0.75 s.
            m_timeToJump = distanceTemp / m_currentSpeed;
            if (m_timeToJump < 0.25f)
            {
                m_currentSpeed = Speed / 3;
                m_timeToJump = distanceTemp / m_currentSpeed;
            }
            else if (m_timeToJump < 0.5f)
            {
                m_currentSpeed = Speed / 2;
                m_timeToJump = distanceTemp / m_currentSpeed;
            }

            // Keeps the jump duration at no less than 0.1 s for very short hops.
            if (m_timeToJump < 0.1f)
            {
                m_timeToJump = 0.1f;
                m_currentSpeed = m_timeToJump * distanceTemp;
            }
        }


        // Runs on every call, including the first, so the launch comes on the first frame after
        // 0.8 s of crouching.
        m_timerTeleporting += Time.deltaTime;
        if (m_state == TeleportState.PrepareJump && m_timerTeleporting > 0.8f)
        {
            var duration = 0.15f;
            // The boss cannot be focused from launch until landing.
            boss.Focusable = false;
            boss.BossMonoBehavior.Legs.transform.localPosition = m_initialPosition.Value;
            TweenRotation.Begin(boss.GameObject, 0.3f, Quaternion.Euler(boss.GameObject.transform.eulerAngles.x, boss.GameObject.transform.eulerAngles.y, 0));
            TweenRotation.Begin(LegsFront, duration, Quaternion.Euler(-60, 0, 0));
            TweenRotation.Begin(LegsBack, duration, Quaternion.Euler(70, 0, 0));

            m_state = TeleportState.Jumping;
            boss.SetAnimation(BossGeneric.AnimationState.Moving);
            m_timerTeleporting = 0;
            m_timerJumping = 0;
        }
    }

    public override bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint)
    {
        // Without a path, this returns false before touching any state.
        if (waypoints == null) return false;
        // Stored for SetPhase2, which therefore needs at least one UpdateMoving call first.
        m_boss = boss;
        
        if (waypoints != null && waypoints.Length > 0)
        {
            var maxDistanceAlpha = 0.2f;
            // Shadow alpha is 1 - sin(pi * t / T), floored at 0.2: fully opaque at takeoff and
            // landing, about 0.29 at t = T/4, and 0.2 around mid-jump.
            var alpha = Mathf.Max(maxDistanceAlpha, 1 - Mathf.Sin(m_timerJumping / m_timeToJump * Mathf.PI));
            m_shadowMaterial.SetColor("_Color", new Color(1, 1, 1, alpha));

            // Runs once per jump, since the state leaves Jumping: the boss tilts back toward its
            // saved rotation, squashes and swings its legs forward ahead of touchdown.
            if (m_state == TeleportState.Jumping && m_timerJumping >= m_timeToJump - 0.2f)
            {
                m_state = TeleportState.EndingJump;
                var rotation = m_rotation.eulerAngles;
                TweenRotation.Begin(boss.GameObject, 0.1f, Quaternion.Euler(rotation.x - 5, rotation.y, rotation.z - 5));
                // Starting from scale 1, the squash target is about (0.917, 1.2, 0.917).
                m_scale = TweenScale.Begin(boss.GameObject, 0.1f, new Vector3(boss.GameObject.transform.localScale.x * 5.5f/6, boss.GameObject.transform.localScale.y * 6f/5, boss.GameObject.transform.localScale.z * 5.5f/6));
                TweenRotation tween = TweenRotation.Begin(LegsFront, 0.2f, Quaternion.Euler(50, 0, 0));
                TweenRotation tween2 = TweenRotation.Begin(LegsBack, 0.2f, Quaternion.Euler(-45, 0, 0));
                tween.animationCurve = GetEaseCurve();
                tween2.animationCurve = GetEaseCurve();
            }
            
            var destination = m_destination;
            var direction = destination - boss.Position;
            direction.y = 0;
            var distance = direction.magnitude;
            direction.Normalize();

            // Moves one frame step along the normalized horizontal direction; a step that would
            // reach or pass the destination takes the landing branch instead.
            if (m_currentSpeed * Time.deltaTime < distance)
            {
                boss.Position += m_currentSpeed * direction * Time.deltaTime;
            }
            else
            {
                // Landing puts the boss on the ground at the destination and undoes every change
                // made at launch.
                boss.Position = new Vector3(destination.x, 0, destination.z);
                m_state = TeleportState.None;
                waypoints = null;
                boss.Focusable = true;
                ShowSmoke(boss.GameObject.transform);
                TweenRotation.Begin(boss.GameObject, 0.1f, m_rotation);
                // The camera shake runs as a one-node behavior tree handed to AIManager.
                BehaviorTree tree = new BehaviorTree();
                CameraShake b = new CameraShake(0.3f, 2f);
                tree.AddChild(b);
                AIManager.Instance.AddBehaviorTree(tree);
                // Disables the squash tween first so it cannot overwrite the restored scale.
                if (m_scale != null)
                    m_scale.enabled = false;
                boss.GameObject.transform.localScale = m_initialScale;
                TweenRotation tween = TweenRotation.Begin(LegsFront, 0.2f, Quaternion.Euler(0, 0, 0));
                TweenRotation tween2 = TweenRotation.Begin(LegsBack, 0.2f, Quaternion.Euler(0, 0, 0));
                tween.animationCurve = GetEaseCurve();
                tween2.animationCurve = GetEaseCurve();
                boss.BossMonoBehavior.Legs.transform.localPosition = m_initialPosition.Value;
                boss.SetAnimation(BossGeneric.AnimationState.None);
                AudioController.Play("Fol_Boss_Jumper_Land");
                return true;
            }

            // Height is |sin(pi * t / T)| * 20, sampled before the timer advances: 0 at takeoff
            // and 20 at t = T/2. It replaces the Y left by the horizontal move above.
            var currentJumpingHeight = Mathf.Abs(Mathf.Sin((m_timerJumping * Mathf.PI)/m_timeToJump) * 20);
            m_timerJumping += Time.deltaTime;
            boss.Position = new Vector3(boss.Position.x, currentJumpingHeight, boss.Position.z);

			// Spins the visual one full turn per second about its local Y while airborne.
			Visual.transform.localEulerAngles = new Vector3(Visual.transform.localEulerAngles.x, Visual.transform.localEulerAngles.y + Time.deltaTime * 360, Visual.transform.localEulerAngles.z);
        }
        
        return true;
    }
    
    /// <summary>
    /// Puts the legs back at their captured rest position, using the boss stored by UpdateMoving
    /// and the position captured by UpdatePrepareMoving.
    /// </summary>
    public override void SetPhase2()
    {
        m_boss.BossMonoBehavior.Legs.transform.localPosition = m_initialPosition.Value;
    }
    
    #endregion
    
    /// <summary>
    /// Spawns a ground-impact effect parented at the boss origin and grows it to 6 times its size
    /// over 2 s.
    /// </summary>
    void ShowSmoke (Transform parent)
    {
        var smoke = GameObjectExtension.Instantiate("Feedbacks/TurretHitGround", Vector3.zero, Quaternion.identity);
        smoke.transform.parent = parent;
        smoke.transform.localPosition = Vector3.zero;
        smoke.transform.localScale = Vector3.one * 6;
        
        TweenScale.Begin(smoke, 0, Vector3.zero);
        TweenScale scale = TweenScale.Begin(smoke, 2, Vector3.one * 6);
        // Removes the tween's first two curve keys and adds new ones, so the effect reaches 30% of
        // its size in the first 10% of the time and then eases to full size.
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.AddKey(0, 0);
        scale.animationCurve.AddKey(0.1f, 0.3f);
        scale.animationCurve.AddKey(1, 1);
    }
    
    /// <summary>
    /// Builds a new overshoot curve on each call: it reaches 1.2 at 60%, dips to 0.9, rebounds to
    /// 1.05 and settles at 1, giving the leg tweens a springy finish.
    /// </summary>
    private AnimationCurve GetEaseCurve ()
    {
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0, 0);
        curve.AddKey(0.4f, 0.6f);
        curve.AddKey(0.6f, 1.2f);
        curve.AddKey(0.75f, 0.9f);
        curve.AddKey(0.95f, 1.05f);
        curve.AddKey(1, 1);
        return curve;
    }

    /// <summary>
    /// None lets UpdatePrepareMoving start a new jump; PrepareJump is the 0.8 s crouch; Jumping is
    /// the flight; EndingJump covers the last 0.2 s before landing.
    /// </summary>
    private enum TeleportState
    {
        None,
        PrepareJump,
        Jumping,
        EndingJump
    }
}
