/*
 * Shield effect that follows a MercenaryPsycho, fading in while it is marked on line and out
 * otherwise. Fading runs only during the Idle animation. Any other animation, such as Bump, sets
 * the stored alpha to 0.5 and leaves the sprites untouched. SetIsOnLine plays a start or end sound
 * only when the state actually changes.
 */
using UnityEngine;

public class PsychoShield : MonoBehaviour {

    public MercenaryPsycho Owner;
    public GameObject Shadow;
    public GameObject Visual;
    public float AlphaFadeTime = 0.5f;
    

    private bool m_destroyed;
    private SpriteAnimable m_spriteAnimator;
    private float m_curentAlpha;
    private bool m_onLine;
    private Material m_shadowSprite;
    private exSprite m_visualSprite;
	
	void Start ()
    {
        m_shadowSprite = Shadow.gameObject.renderer.material;
        m_visualSprite = Visual.GetComponent<exSprite>();
        m_spriteAnimator = GetComponent<SpriteAnimable>();
    }

    void Update ()
    {
        if(Owner == null)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = Owner.Position;

        if(m_spriteAnimator != null && m_spriteAnimator.GetCurrentAnimation() != null && m_spriteAnimator.GetCurrentAnimation().Name == "Idle")
        {
            if (m_onLine)
            {
                // Alpha moves by AlphaFadeTime per second within 0 to 0.5, so with the default 0.5
                // a full fade takes one second.
                m_curentAlpha = Mathf.Clamp(m_curentAlpha + AlphaFadeTime * Time.deltaTime, 0, 0.5f);
            }
            else
            {
                m_curentAlpha = Mathf.Clamp(m_curentAlpha - AlphaFadeTime * Time.deltaTime, 0, 0.5f);
            }

            m_visualSprite.color = new Color(m_visualSprite.color.r, m_visualSprite.color.g, m_visualSprite.color.b, m_curentAlpha);
            m_shadowSprite.color = new Color(m_shadowSprite.color.r, m_shadowSprite.color.g, m_shadowSprite.color.b, m_curentAlpha);
        }
        else
        {
            // Held at the maximum, so on returning to Idle an off-line shield fades down from 0.5
            // and an on-line one stays full.
            m_curentAlpha = 0.5f;
        }
    }

    public void PlayAnimation(string bump)
    {
        if(m_destroyed)
        {
            return;
        }

		if(bump == "Bump")
		{
			AudioController.Play("Fight_Merc_PsychoCanons_ShieldImpact");
		}

        m_spriteAnimator.PlayAnimation(bump);
    }

    public void SetIsOnLine(bool onLine)
    {
		if(onLine != m_onLine)
		{
			if(onLine)
			{
				AudioController.Play("Fight_Merc_PsychoCanons_StartShield");
			}
			else
			{
				AudioController.Play("Fight_Merc_PsychoCanons_ShieldEnd");
			}
		}    

        m_onLine = onLine;
    }

    public bool IsOnLine()
    {
        return m_onLine;
    }

    public void RemoveMe()
    {
        // The flag makes later PlayAnimation calls do nothing while the object waits for Destroy,
        // which takes effect only after the current frame's update.
        m_destroyed = true;
        Destroy(gameObject);
    }
}
