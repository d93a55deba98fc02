/*
 * Moves a medal sprite in its parent's local space, either along a gravity arc or as a short drop
 * that then slows, and keeps its shadow sprite in step.
 */
using UnityEngine;

public class MedalMacro : MonoBehaviour
{
    public GameObject Shadow;
    public float DirectionX;
    public bool Gravity;

    private UISprite m_sprite;
    private UISprite m_shadowSprite;
    private float m_currentSpeedFactor;
    private float m_timer;
    private static int s_medalCountID;
    private bool m_darken;

    // Parameters
    public float Speed = 1f;
    public float SlowSpeedY = 200f;
    public float Timer = 0.2f;

    public UISprite Sprite
    {
        get
        {
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            return m_sprite;
        }
    }

	void Start ()
	{
	    m_currentSpeedFactor = 1f;
	    m_shadowSprite = Shadow.GetComponent<UISprite>();

	    if (s_medalCountID >= 250)
	        s_medalCountID = 0;
	}

    void Update()
    {
        // In gravity mode, Speed loses SlowSpeedY per second and drives y while DirectionX drives
        // x. Depth, tint and shadow are left untouched.
        if (Gravity)
        {
            Speed -= UnityEngine.Time.deltaTime * SlowSpeedY;
            transform.localPosition = new Vector3(transform.localPosition.x + DirectionX * UnityEngine.Time.deltaTime, 
                transform.localPosition.y + UnityEngine.Time.deltaTime * Speed, transform.localPosition.z);
            return;
        }

        // Lower medals get a higher depth, and the shadow stays one below its medal, so y = 20
        // gives -1020 and -1021.
        Sprite.depth = -1000 - (int)transform.localPosition.y;
        m_shadowSprite.depth = -1001 - (int)transform.localPosition.y;

        if (LevelCreation.Instance.DarkMoney && !m_darken)
        {
			Sprite.color = new Color(0.5f, 0.5f, 0.5f, Sprite.color.a);
			m_darken = true;

			AudioController.Stop("Gui_Macro_Scoring_Prism_Lp");
			AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
		}

		m_shadowSprite.alpha = Sprite.alpha;

		// For the first Timer seconds the medal drops at Speed. After that, m_currentSpeedFactor
		// falls from 1 by 0.95 per second and scales both drift and descent, and the shadow is
		// shown.
		if (m_timer > Timer)
		{
		    m_currentSpeedFactor -= Time.deltaTime * 0.95f;
			transform.localPosition = new Vector3(transform.localPosition.x + DirectionX * Time.deltaTime * m_currentSpeedFactor * 1.5f,
			    transform.localPosition.y - Time.deltaTime * SlowSpeedY * m_currentSpeedFactor, transform.localPosition.z);

		    Shadow.SetActive(true);
		}
		else
		{
			m_timer += UnityEngine.Time.deltaTime;
		    transform.localPosition = new Vector3(transform.localPosition.x + DirectionX * UnityEngine.Time.deltaTime, transform.localPosition.y - UnityEngine.Time.deltaTime * Speed, transform.localPosition.z);
		}
	}
}
