/*
 * Homing missile aimed at a turret's cork. It launches along InitialDirection, turned by a random
 * angle of up to 60 degrees either way, speeds up to a cap and turns toward the cork each frame,
 * leaving a smoke trail. m_position holds the flat path, while the child visual bobs above it.
 * When the missile comes within half the target's cylinder size of the cork, or the target is gone
 * or has no life, Explode enables the cork for CorkCooldown, gives the turret a short squash
 * bounce and spawns an explosion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletAntiTurret : MonoBehaviour
{
    public Unit Target;
    public Vector3 InitialDirection;
    public float CorkCooldown;

    private float m_noForceTimer;
    private float m_speed;
    private Vector3 m_position;

    private float m_offsetPositionTimer;

    private Vector3 m_lastCrossDistance;
    private GameObject m_visual;

    private float m_angle;
    private float m_angleSpeed;
    private float m_timerSmoke;

    /// <summary>
    /// Holds each target's scale from the first time it is hit, shared by all missiles. A new
    /// bounce then restarts from that scale rather than from one an earlier tween has left
    /// stretched.
    /// </summary>
    private static Dictionary<Unit, Vector3> s_initialScales = new Dictionary<Unit, Vector3>();

    private void Start()
    {
        m_angle = Mathf.Atan2(InitialDirection.z, InitialDirection.x);
        // Random spread of up to pi/3 radians on either side of the launch heading.
        m_angle += UnityEngine.Random.Range(-(float)(System.Math.PI) / 3, (float)(System.Math.PI) / 3);

        // The integer overload of Random.Range is used here, so the start speed is a whole number
        // from 30 to 44.
        m_speed = UnityEngine.Random.Range(30, 45);

        m_noForceTimer = 0;

        m_position = transform.position;

        m_visual = transform.FindChild("Visual").gameObject;

        m_angleSpeed = 1;
        SetRotation();
    }

    private void Update()
    {
        m_timerSmoke -= Time.deltaTime;

        if (m_timerSmoke < 0)
        {
            // A new puff comes every 0.01 to 0.03 seconds, but at most one per frame.
            m_timerSmoke = UnityEngine.Random.Range(0.01f, 0.03f);

            var smoke = GameObjectExtension.Instantiate("Mercenaries/AntiTankSmoke", m_visual.transform.position, Quaternion.Euler(0, 0, 0));
            smoke.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1.3f);
        }

        SetRotation();

        m_noForceTimer -= Time.deltaTime;

        // Speed grows by 5 per second and is capped at 55, so a start of 30 reaches the cap after
        // 5 seconds. Turn speed grows by 1 per second with no cap, so a missile that keeps missing
        // turns ever tighter.
        m_speed += Time.deltaTime * 5;
        m_angleSpeed += Time.deltaTime;

        if (m_speed > 55)
        {
            m_speed = 55;
        }

        Vector3 direction = new Vector3(Mathf.Cos(m_angle), 0, Mathf.Sin(m_angle));

        m_position = m_position + (Time.deltaTime * m_speed) * direction;

        // The visual bobs between heights 1 and 3 on a sine of m_offsetPositionTimer, which
        // advances only in the steering branch.
        m_visual.transform.localPosition = new Vector3(m_visual.transform.localPosition.x, Mathf.Sin(m_offsetPositionTimer * 2) + 2, m_visual.transform.localPosition.z);

        if (m_noForceTimer > 0)
        {
            transform.position = m_position;
            
        }
        else
        {
            m_offsetPositionTimer += Time.deltaTime * 1.5f * Mathf.PI;

            if (Target == null || Target.Life == 0)
            {
                Explode();
                return;
            }

            // Homing and the hit test use the turret's cork object, not the unit's own position.
            GameObject cork = (Target as Turret).MTurret.Cork;
            Vector3 distance = cork.transform.position - (transform.position - m_lastCrossDistance);
            float distanceMag = GenericTool.GetDistanceWithoutY(cork.transform.position, transform.position - m_lastCrossDistance);

            transform.position = m_position;

            // The hit test is horizontal only. A cylinder size of 4 triggers the explosion inside
            // 2 units of the cork.
            if (distanceMag < Target.CylinderSize / 2.0f)
            {
                Explode();
            }
            else
            {
                distance.Normalize();

                float angleTarget = Mathf.Atan2(distance.z, distance.x);

                // The missile turns toward the sign of the difference at 1.5 pi rad/s times
                // m_angleSpeed. It holds its heading once within 0.1 rad, so it does not keep
                // swinging across the target line.
                float angleDiff = GenericTool.GetDistanceAngle(angleTarget, m_angle);
                if (Math.Abs(angleDiff) > 0.1f)
                {
                    m_angle += Mathf.PI * Time.deltaTime * Mathf.Sign(angleDiff) * 1.5f * m_angleSpeed;
                }
            }
        }        
    }

    private void SetRotation()
    {
        // Fixed 30/45 view tilt, with the z spin matching the heading minus 45 degrees.
        m_visual.transform.localRotation = Quaternion.Euler(30, 45, (m_angle - Mathf.PI / 4.0f) * Mathf.Rad2Deg);
    }

    private void Explode()
    {
      
		AudioController.Play ("Fight_Merc_CrocTourelles_Impact");
        if (Target != null)
        {
            Turret turret = Target as Turret;
            turret.OnCorkEnabled(CorkCooldown);

            if (!s_initialScales.ContainsKey(Target))
            {
                s_initialScales[Target] = Target.GameObject.transform.localScale;
            }
            else
            {
                Target.GameObject.transform.localScale = s_initialScales[Target];
            }

            Vector3 distortScale = s_initialScales[Target];
            distortScale.y *= 1.2f;
            TweenScale tweenScale = TweenScale.Begin(Target.GameObject, 0.05f, distortScale);
            // PingPongOnce stretches the turret 20 percent taller over 0.05 seconds and then
            // brings it back.
            tweenScale.style = UITweener.Style.PingPongOnce;
        }

        Vector3 position = transform.position;
        // The explosion sits at the fixed height 4.3 above the missile's flat position.
        position = new Vector3(position.x, 4.3f, transform.position.z);

        GameObject boom = GameObjectExtension.Instantiate("Feedbacks/Explosion", position, Quaternion.Euler(new Vector3(30, 45, 0)));

        boom.transform.localScale *= 2;
        boom.transform.FindChild("SpriteObject").localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
        boom.transform.FindChild("SpriteObject").localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 1.0f);

        Destroy(gameObject);
    }
}
