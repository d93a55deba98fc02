using UnityEngine;

/// <summary>
/// Script representing a shadow of a game object, as a dark sprite.
/// </summary>
public class ShadowBehavior : MonoBehaviour
{
    /// <summary>
    /// When the shadow should get bigger as the distance between it and the ground grows up? Used for the turret spawning, vehicle deployment animation.
    /// </summary>
    public bool BiggerWithDistance;

    /// <summary>
    /// Does the shadow should keep a fixed height/displacement from origin? 
    /// Or does it even only keep the x and z position from it's lifting parent to keep displayed no more than 0.05 on the y axis?
    /// </summary>
    public bool StayAsOrigin;

    /// <summary>
    /// Does the shadow should keep a fixed position on the y axis of 0?
    /// </summary>
    public bool FastGround;

    /// <summary>
    /// Does the shadow should move with its lifting parent?
    /// </summary>
    public bool FollowFromGround;

    /// <summary>
    /// The parent to follow.
    /// </summary>
    public GameObject ParentToFollow;

    /// <summary>
    /// Fading effect of the shadow over the elapsedTime, from 0 to 1.
    /// </summary>
    public AnimationCurve AlphaCurveOverTime;

    /// <summary>
    /// Rotation applied to the shadow, combined with its current rotation around the y axis.
    /// </summary>
    public Vector3 InitialRotation;

    /// <summary>
    /// When the shadow follows a lifting parent (see <see cref="FollowFromGround"/>), this is the offset added.
    /// FollowFromGround should be true.
    /// </summary>
    public Vector3 offset;

    /// <summary>
    /// Rotation of the shadow while it follows <see cref="ParentToFollow"/>.
    /// </summary>
    public Vector3 FastGroundRotation = new Vector3(90f,0f,0f);

    /// <summary>
    /// Time since this Awake.
    /// </summary>
    private float m_time;

    /// <summary>
    /// Initial height from zero of the object to follow.
    /// </summary>
    private float m_height;

    /// <summary>
    /// Initial color of the shadow.
    /// </summary>
    private Color m_initialColor;

    /// <summary>
    /// Renderer of the shadow.
    /// </summary>
    private MeshRenderer m_renderer;

    /// <summary>
    /// Seconds elapsed since start at which the shadow is fully displayed.
    /// </summary>
    public float StartAlphaTime = 1.5f;

    /// <summary>
    /// The starting world height is fixed once, and later frames pin the shadow to it.
    /// </summary>
    private void Awake()
    {
        m_height = transform.position.y;

        m_renderer = GetComponent<MeshRenderer>();
        if (m_renderer != null && m_renderer.material.HasProperty("_Color"))
        {
            m_initialColor = m_renderer.material.color;

        }

        // Detaching from the parent means the shadow does not inherit its parent's rotation or
        // lift; LateUpdate repositions it by hand.
        if( ParentToFollow != null )
        {
            gameObject.transform.parent = null;
        }
    }

    /// <summary>
    /// Keep the shadow on the ground under its owner, fading it in and scaling it with the distance. Called at each frame.
    /// </summary>
    void LateUpdate()
    {
        if (ParentToFollow != null)
        {
            // The shadow stays at y 0 under the followed object, whatever its height.
            transform.position = new Vector3(ParentToFollow.transform.position.x, 0, ParentToFollow.transform.position.z);
            transform.localRotation = Quaternion.Euler(FastGroundRotation);
        }
        else if (FastGround)
        {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);

        }
        else
        {
            // The lift is measured as the negated local y before this frame's changes, so a parent
            // 40 units up gives 40.
            float num = -transform.localPosition.y;
            m_time += Time.deltaTime;
            if (this.StayAsOrigin)
            {
                if (FollowFromGround)
                {
                    transform.position = new Vector3(transform.parent.position.x, 0, transform.parent.position.z) + offset;
                }
                else if (transform.parent != null)
                {
                    // Cancels the parent's world height so the shadow sits at ground level. This
                    // assumes unit scale and no rotation.
                    transform.localPosition = new Vector3(transform.localPosition.x , -(transform.parent.position.y) , transform.localPosition.z);

                }
                else
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                }

                if (GetComponent<exSprite>() != null)
                {
                    GetComponent<exSprite>().color = new Color(this.m_initialColor.r, this.m_initialColor.g, this.m_initialColor.b, this.AlphaCurveOverTime.Evaluate(this.m_time));
                }
            }
            else
            {
                if (m_renderer)
                {
                    // Fades in linearly over StartAlphaTime. Lerp clamps, so after 1.5 s the
                    // shadow stays at its original alpha.
                    m_renderer.material.color = new Color(m_initialColor.r, m_initialColor.g, m_initialColor.b, Mathf.Lerp(0.0f, this.m_initialColor.a, this.m_time / this.StartAlphaTime));
                }

                if(BiggerWithDistance)
                {
                    // X and z grow by one per 80 units of lift: at 40 units the scale is 1.5.
                    transform.localScale = new Vector3(((num / 80.0f) + 1.0f), transform.localScale.y, ((num / 80.0f) + 1.0f));
                }

                transform.position = new Vector3(transform.position.x, this.m_height, transform.position.z);
                // Only the yaw of the current rotation is kept, added to InitialRotation, so the
                // shadow turns with its owner but stays flat.
                transform.rotation = Quaternion.Euler(this.InitialRotation + (Vector3.up * transform.rotation.eulerAngles.y));
            }
        }
    }

    /// <summary>
    /// Set the elapsed time since this has been instanced.
    /// </summary>
    /// <param name="t"></param>
    public void SetLifeTime(float t)
    {
        this.m_time = t;
    }
}
