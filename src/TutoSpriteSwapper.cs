/*
 * Cycles through a set of tutorial textures, keeping one visible at a time. Awake gives each
 * UITexture its mask, sprite and team colours, then shows the first one. Update switches to the
 * next index every swappeTime seconds of real time.
 */
using UnityEngine;

using System.Collections.Generic;

public class TutoSpriteSwapper : MonoBehaviour
{
    public GameObject DividePanel;

    public List<Texture2D> Sprites;
    public List<Texture2D> Maskes;

    public List<UITexture> UITextures;

    public float swappeTime;

    private int m_totalTexturesCount;

    private float m_lastTimeSwap;
    private int m_lastTextureIndex = -1;
    private int m_currentTextureIndex;
    private bool m_initialised;

    public void Awake()
    {
        // realtimeSinceStartup ignores Time.timeScale, so swapping continues while the game is
        // paused.
        m_lastTimeSwap = Time.realtimeSinceStartup;
        int i = 0;

        foreach (UITexture uiTexture in UITextures)
        {
            uiTexture.material.SetColor("_MyColor", GameTools.EnemyColor);
            uiTexture.material.SetColor("_TheirColor", GameTools.PlayerColor);
            // Maskes and Sprites are read at the same index as UITextures, so each needs at least
            // as many entries.
            uiTexture.material.SetTexture("_MaskTex", Maskes[i]);
            uiTexture.material.SetTexture("_MainTex", Sprites[i]);
            ++i;
        }
        // The count comes from UITextures alone and is the modulo used for cycling.
        m_totalTexturesCount = i;

        if (DividePanel != null)
        {
            TweenAlpha.Begin(DividePanel, 0.1f, 1);
            GenericTool.TweenScaleBump(DividePanel, Vector3.one * 1.3f, 0.3f, 1.4f, 0.9f);
        }

        SetTexture(0, true);
    }

    void Update()
    {
        if (Time.realtimeSinceStartup > m_lastTimeSwap + swappeTime)
        {
            m_lastTimeSwap = Time.realtimeSinceStartup;
            m_lastTextureIndex = m_currentTextureIndex;
            // Example: with 3 textures the index goes 0, 1, 2, 0 and so on.
            m_currentTextureIndex = (m_currentTextureIndex + 1) % m_totalTexturesCount;
            SetTexture(m_currentTextureIndex, true);

            if (!m_initialised)
            {
                // On the first swap the previous texture is hidden at once; after that, it is
                // hidden on the next frame through the else branch, so for one frame old and new
                // both show.
                SetTexture(m_lastTextureIndex, false);
                m_lastTextureIndex = -1;
                m_initialised = true;
            }
        }
        else
        {
            if (m_lastTextureIndex != -1)
            {
                SetTexture(m_lastTextureIndex, false);
                m_lastTextureIndex = -1;
            }
        }
    }

    void SetTexture(int index, bool enable)
    {
        // Only the given texture is toggled; the active state of the others is left as it is.
        UITextures[index].gameObject.SetActive(enable);
    }
}
