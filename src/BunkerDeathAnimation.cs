/*
 * Plays a bunker's death: smoke puffs at a fixed offset, then a fade of every mesh's _AddColor
 * alpha driven by a curve, and finally the unit is destroyed.
 */
using UnityEngine;

class BunkerDeathAnimation : UnitAnimation
{
    private AnimationCurve aCurve;

    private Vector3 m_position;
    private bool m_initialized;

    private float m_timer;

    private int m_step = 0;
    private bool secondSmoke = true;

    public BunkerDeathAnimation()
        : base("BunkerDeath", 0f)
    {
        // The curve rises from 0 to 1 over input 0 to 1, with an extra key at 0.15 giving 0.75, so
        // most of the fade happens early.
        aCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f),
                                                             new Keyframe(1f, 1f, 1f, 0f));

        aCurve.AddKey(0.15f, 0.75f);
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        // The timer advances by Unity's Time.deltaTime, not by the deltaTime argument.
        m_timer += Time.deltaTime;

        if (!m_initialized)
        {
            m_position = unit.Position;
            m_initialized = true;
        }

        // Step 0 runs on the first update only and spawns the first, larger smoke puff at scale
        // 1.2.
        if (m_step == 0)
        {
                GameObject dieAnim = GameObjectExtension.Instantiate("Feedbacks/SniperHitGround",
                                                                      unit.Position + new Vector3(-1.5f, 0.5f, -1.5f),
                                                                      Quaternion.identity);
                dieAnim.transform.localScale = Vector3.one * 1.2f; ;
                m_step = 1;
        }
        else
        {
            MeshRenderer[] smRenderers = unit.GameObject.GetComponentsInChildren<MeshRenderer>();
            if (m_timer > 0.35f)
            {
                foreach (MeshRenderer smRenderer in smRenderers)
                {
                    Color curColor = smRenderer.material.GetColor("_AddColor");

                    // Example: at m_timer 0.65 the input is (0.65 - 0.35) / 2 = 0.15, the curve
                    // gives 0.75, so alpha becomes 0.25.
                    curColor.a = 1f - aCurve.Evaluate((m_timer - 0.35f) / 2f);

                    if (curColor.a < 0f)
                    {
                        curColor.a = 0f;
                    }

                    // Renderer.material gives each renderer its own material instance, so this
                    // change does not touch the shared material.
                    smRenderer.material.SetColor("_AddColor", curColor);
                }
            }
            // The secondSmoke flag makes the second puff spawn once, on the first update after 0.2
            // seconds.
            if (m_timer > 0.2f && secondSmoke)
            {
                secondSmoke = false;
                GameObject dieAnim = GameObjectExtension.Instantiate("Feedbacks/SniperHitGround",
                                                                      unit.Position + new Vector3(-1.5f, 0.5f, -1.5f),
                                                                      Quaternion.identity);
                dieAnim.transform.localScale = Vector3.one * 1.1f;
            }
            // The unit is destroyed once m_timer passes 2, when the fade input is (2 - 0.35) / 2 =
            // 0.825, before the curve reaches its last key. The method still returns true every
            // time.
            if (m_timer > 2f)
            {
                unit.Destroy();
            }
        }

        return true;
    }
}
