/*
 * Mortar-style shot that sits at a fixed offset from Mercenary while WaitTimer counts down, then
 * flies in a flat straight line toward where Target stood when the wait ended, spinning its inner
 * ball on the way. Start places it and plays the pop-in tween. Update runs the wait, a one-time
 * Initialize and the flight. Explode hits every unit of the target's squad within AOERange of
 * Target and then destroys the shot.
 */
using UnityEngine;

public class BulletAntiTriangle : MonoBehaviour
{
    public Unit Target;
    public Unit Mercenary;
    public float Speed;
    public float AOERange;
    public int Damage;
    public float WaitTimer;

    private GameObject m_visual;
    private Vector3 m_direction;
    private float   m_lifeTime;
    private float   m_initialLifeTime;
    private float m_waitTimer;
    private bool m_initialized;
    private GameObject m_visualChild;

    public readonly Vector3 OffsetBomb = new Vector3(2, 0, 2);

    private void Start()
    {
        transform.position = Mercenary.Position + OffsetBomb;

        m_visual = transform.FindChild("Visual").gameObject;

        // Y scale starts at zero so the tween grows the visual out of a flat disc to 1.5. The
        // added keys push the curve above and then below one, which gives a bounce.
        m_visual.transform.localScale = new Vector3(1.5f, 0, 1.5f);
        TweenScale tweenScale = TweenScale.Begin(m_visual, 0.25f, Vector3.one * 1.5f);
        tweenScale.animationCurve.AddKey(0.6f, 1.4f);
        tweenScale.animationCurve.AddKey(0.9f, 0.9f);

        TweenColor.Begin(m_visual, 0.3f, Color.black);

        m_waitTimer = WaitTimer;
        m_visualChild = transform.FindChild("TW_CannonBallA").gameObject;

        m_visualChild.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_visualChild.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
    }

    private void Initialize()
    {
        m_initialized = true;

        // Direction and flight time are fixed once, when the wait ends, and the Y part is dropped.
        // The shot does not follow a target that moves afterwards.
        m_direction = Target.Position - transform.position;
        m_direction.y = 0;
        float distance = m_direction.magnitude;
        if(distance > 0)
        {
            m_direction /= distance;
        }

        // Flight time is distance over Speed, so 20 units at 10 per second gives 2 seconds. At
        // zero distance the lifetime goes negative in the same Update and the shot explodes at
        // once.
        m_lifeTime = distance / Speed;
        m_initialLifeTime = m_lifeTime;
    }

    private void Update()
    {
        if(m_waitTimer > 0)
        {
            transform.position = Mercenary.Position + OffsetBomb;
            m_waitTimer -= Time.deltaTime;
            return;
        }
        else if (!m_initialized)
        {
            Initialize();
        }

        m_lifeTime -= Time.deltaTime;
        
        transform.position += m_direction * Speed * Time.deltaTime;

        // Spin is tied to the remaining lifetime, so the ball turns once for each second of
        // flight.
        m_visualChild.transform.rotation = Quaternion.Euler(new Vector3(m_lifeTime * 360, 0, 0));

        if(m_lifeTime < 0)
        {
            Explode();
        }
    }

    private void Explode()
    {
		AudioController.Play ("Fight_Merc_AntiTriangle_Target");
        if(Target != null)
        {
            foreach (Unit unit in Target.Squad.Units)
            {
                // Only horizontal distance counts. Comparing squared values avoids a square root,
                // so a range of 3 hits units whose squared distance is under 9.
                Vector3 distance = unit.Position - Target.Position;
                distance.y = 0;

                if(distance.sqrMagnitude < AOERange * AOERange)
                {
                    unit.Hit(Damage);
                }
            }
        }

        Destroy(gameObject);
    }
}
