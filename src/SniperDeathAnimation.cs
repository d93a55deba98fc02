/*
 * Plays a sniper's death: two smoke puffs, then a curve-driven fade of the meshes under the
 * "Visual" child, and then the unit is destroyed.
 */
using UnityEngine;

class SniperDeathAnimation : UnitAnimation
{
    private AnimationCurve aCurve;

    private bool m_SmokeStarted;

    private Vector3 m_position;
    private bool m_initialized;

    private Vector3 m_StartAnimPosition;
    private float m_timer;

    private int m_step = 0;
    private bool secondSmoke = true;


    public SniperDeathAnimation()
        : base("SniperDeath", 0f)
    {
        // The curve goes 0 to 1 with an extra key at (0.15, 0.75), so the alpha drops quickly at
        // first and then more slowly.
        aCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f),
                                                             new Keyframe(1f, 1f, 1f, 0f));

        aCurve.AddKey(0.15f, 0.75f);
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        // Unlike the bunker version, this timer follows the deltaTime passed in.
        m_timer += deltaTime;

        if (!m_initialized)
        {
            m_StartAnimPosition = unit.Position;
            m_position = unit.Position;
            m_initialized = true;
        }

        // On the first update the timer has already advanced and the first puff spawns at default
        // scale; the fade and the rest wait until later calls.
        if (m_step == 0)
        {
            GameObject dieAnim = GameObjectExtension.Instantiate("Feedbacks/SniperHitGround", 
                                                                  unit.Position + new Vector3(-1.5f, 0.5f, -1.5f), 
                                                                  Quaternion.identity);
            m_step = 1;
        }
        else
        {
            // Only renderers below the "Visual" child are faded, so any other child meshes keep
            // their colour.
            MeshRenderer[] smRenderers = unit.GameObject.transform.Find("Visual").GetComponentsInChildren<MeshRenderer>();
            if (m_timer > 0.35f)
            {
                foreach (MeshRenderer smRenderer in smRenderers)
                {
                    Color curColor = smRenderer.material.GetColor("_AddColor");

                    // Example: at m_timer 0.6125 the input is 0.2625 / 1.75 = 0.15, the curve
                    // gives 0.75, and alpha becomes 0.25.
                    curColor.a = 1f - aCurve.Evaluate((m_timer - 0.35f) / 1.75f);

                    if (curColor.a < 0f)
                    {
                        curColor.a = 0f;
                    }

                    smRenderer.material.SetColor("_AddColor", curColor);
                    // _Cutoff is only ever lowered to the current alpha, never raised, so it
                    // follows the fade downward.
                    if(curColor.a < smRenderer.material.GetFloat("_Cutoff"))
                        smRenderer.material.SetFloat("_Cutoff", curColor.a);
                }
            }
            if (m_timer > 0.2f && secondSmoke)
            {
                secondSmoke = false;
                // The second puff sits at ground height (y offset 0) and is scaled to 0.9, unlike
                // the first puff, which is raised 0.5.
                GameObject dieAnim = GameObjectExtension.Instantiate("Feedbacks/SniperHitGround", 
                                                                      unit.Position + new Vector3(-1.5f, 0f, -1.5f), 
                                                                      Quaternion.identity);
                dieAnim.transform.localScale = Vector3.one * 0.9f;
            }
            // Destruction happens after 1.75 seconds, when the fade input is (1.75 - 0.35) / 1.75
            // = 0.8. The method keeps returning true.
            if (m_timer > 1.75f)
            {
                unit.Destroy();
            }
        }

        return true;
    }
}
