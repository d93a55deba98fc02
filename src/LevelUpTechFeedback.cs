/*
 * Reveals the NewNodes entries one after another, each with a sound, a scale bump and an alpha
 * fade-in over AnimationTiming.
 */
using UnityEngine;

public class LevelUpTechFeedback : MonoBehaviour
{
    public Transform[] NewNodes;
    public float StartDelay = 0.5f;
    public float NextDelay = 0.2f;
    public float AnimationTiming = 0.3f;
    private int m_index;
    private float m_timer;
    private float m_nextTime;
    
    void Start()
    {
        m_nextTime = StartDelay;
    }

    void Update()
    {
        if (m_index >= NewNodes.Length)
            return;

        m_timer += Time.deltaTime;
        if (m_timer > m_nextTime)
        {
            m_timer = 0f;
            // The gaps shrink as the index grows: with the defaults, 0.5 s to the first node, then
            // 0.2 s, 0.1 s and about 0.067 s. Entries lacking a UISprite or with an empty first
            // child still use up their turn.
            m_nextTime = NextDelay / (m_index + 1f);
            UISprite sprite = NewNodes[m_index].GetComponent<UISprite>();
            Transform anchor = NewNodes[m_index].GetChild(0);
            if (sprite != null && anchor.childCount != 0)
            {
                anchor.gameObject.SetActive(true);

                AudioController.Play("Gui_LevelUp_Bonus_Apparition");
                
                GenericTool.TweenScaleBump(sprite.gameObject, Vector3.one, AnimationTiming, 1.2f, 0f);
                TweenAlpha.Begin(sprite.gameObject, 0f, 0f);
                TweenAlpha.Begin(sprite.gameObject, AnimationTiming, 1f);
            }
            ++m_index;
        }
    }
}
