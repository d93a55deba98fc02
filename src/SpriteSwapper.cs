/*
 * Cycles the Sprites textures on every UITexture in UITextures. It holds the first texture for
 * StartSwappeTime and each later one for SwappeTime; Reset returns to the first texture and
 * restarts the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteSwapper : MonoBehaviour
{
    public List<Texture> Sprites;
    public float StartSwappeTime;
    public float SwappeTime;

    public List<UITexture> UITextures;

    private int _currentTextureIndex = 0;

    private float m_currentSwappeTime = 0.0f;
    private float m_lastTimeSwap = 0.0f;

    public void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        _currentTextureIndex = 0;
        m_lastTimeSwap = Time.time;
        m_currentSwappeTime = StartSwappeTime; 
        SetTexture();
    }

    private void SetTexture()
    {
        if(Sprites.Count == 0)
        {
            return;
        }

        foreach (UITexture sprite in UITextures)
        {
            sprite.mainTexture = Sprites[_currentTextureIndex];
        }
    }

    private void Update()
    {
        if(Sprites.Count == 0)
        {
            return;
        }

        if(Time.time > (m_lastTimeSwap + m_currentSwappeTime))
        {
            m_lastTimeSwap = Time.time;
            // With 3 sprites, StartSwappeTime 2 and SwappeTime 0.5, texture 0 shows for 2 seconds
            // and textures 1 and 2 for 0.5 seconds each, then the cycle repeats.
            _currentTextureIndex = (_currentTextureIndex + 1) % Sprites.Count;
            SetTexture();

            m_currentSwappeTime = (_currentTextureIndex == 0 ? StartSwappeTime : SwappeTime);
        }
    }
}
