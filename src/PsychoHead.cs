/*
 * Head sprite that follows a MercenaryPsycho at Offset and destroys itself once the owner is gone.
 * It drives the SpriteAnimable on the same object: Walk and Idle only swap between each other, so
 * other animations play out. ReplaceEyeTexture turns the head and swaps the eye sprite by a
 * direction index. Initialise must run before Walk, Idle or ReplaceEyeTexture, because they use
 * the cached components without fetching them.
 */
using UnityEngine;

public class PsychoHead : MonoBehaviour {

    public MercenaryPsycho Owner;
    public GameObject Eye;
    public GameObject Visual;

    public Vector3 Offset;

    private bool m_destroyed;
    private bool m_initialised;
    private float m_rotationOffset;

    private exSprite m_eyeSprite;

    private SpriteAnimable  m_spriteAnimator;    
    private float           m_curentAlpha;    
    private bool            m_onLine;    
	
	void Start ()
    {
	
    }

    public void Initialise()
    {
        if(!m_initialised)
        {
            m_spriteAnimator = GetComponent<SpriteAnimable>();            
            m_eyeSprite = Eye.GetComponent<exSprite>();

            m_initialised = true;
        }
    }

	void Update ()
    {
        if (Owner == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = Owner.Position + Offset;        
    }

    void LateUpdate()
    {
        // Rotation is set again every frame to the fixed 30/45 view angle plus the direction tilt
        // stored by ReplaceEyeTexture.
        Visual.transform.localRotation = Quaternion.Euler(new Vector3(30, 45, m_rotationOffset));
    }    

    public void PlayAnimation(string animName, bool overrideAll = false)
    {
        if (m_spriteAnimator == null)
        {
            m_spriteAnimator = GetComponent<SpriteAnimable>();
        }

        SpriteAnimableAnimation currentAnim = m_spriteAnimator.GetCurrentAnimation();

        // Without overrideAll, a new animation starts only over Idle or Walk, so an action already
        // playing is not cut off. When no animation is current, nothing starts.
        if(overrideAll || currentAnim != null && (currentAnim.Name == "Idle" || currentAnim.Name == "Walk"))
        {
            m_spriteAnimator.PlayAnimation(animName);
        }
    }

    public void Walk()
    {
        SpriteAnimableAnimation currentAnim = m_spriteAnimator.GetCurrentAnimation();

        if (currentAnim != null && currentAnim.Name == "Idle")
        {
            m_spriteAnimator.PlayAnimation("Walk");
        }
    }

    public void Idle()
    {
        SpriteAnimableAnimation currentAnim = m_spriteAnimator.GetCurrentAnimation();

        if(currentAnim != null && currentAnim.Name == "Walk")
        {
            m_spriteAnimator.PlayAnimation("Idle");
        }
    }

    public void ReplaceEyeTexture(int TexDirection, bool mirror)
    {
        if(m_destroyed)
        {
            return;
        }

        // Each direction step tilts the head 20 degrees, so index 3 gives 60. Index 6 hides the
        // eye and skips the sprite swap.
        m_rotationOffset = TexDirection * 20;
        if (TexDirection == 6)
        {
            Eye.SetActive(false);
            return;
        }
        Eye.SetActive(true);
        // The index is appended as it is after "000", so a one-digit index gives a four-digit
        // suffix.
        string finalName = "Mercenari_0013_Eye_000" + TexDirection;
        m_eyeSprite.SetSprite(m_eyeSprite.atlas, m_eyeSprite.atlas.GetIndexByName(finalName), false);
        // mirror true keeps the x scale at 1, and false flips the eye with -1.
        Eye.transform.localScale = new Vector3(mirror ? 1 : -1, Eye.transform.localScale.y, 1);
    }

    public void RemoveMe()
    {
        m_destroyed = true;   
        Destroy(gameObject);
    }
}
