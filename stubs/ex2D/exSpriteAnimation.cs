// Stand-in for ex2D (2D sprite renderer): exSpriteAnimation and exSpriteAnimState, holding which animation plays and its settings; no frame is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The playing state of one animation clip.</summary>
public class exSpriteAnimState
{
    public exSpriteAnimState(string name)
    {
        this.name = name;
    }

    public string name;

    /// <summary>Length in seconds.</summary>
    public float length;

    public float speed = 1f;
}

public class exSpriteAnimation : MonoBehaviour
{
    /// <summary>The name of the animation that PlayDefault plays.</summary>
    public string defaultAnimation = string.Empty;

    /// <summary>When true the default animation starts as the component wakes.</summary>
    public bool playAutomatically = true;

    private readonly Dictionary<string, exSpriteAnimState> m_states = new Dictionary<string, exSpriteAnimState>();
    private exSpriteAnimState m_current;
    private bool m_playing;

    private void Awake()
    {
        if (playAutomatically)
        {
            PlayDefault();
        }
    }

    /// <summary>Plays the animation with this name from its start.</summary>
    public void Play(string name)
    {
        string key = name ?? string.Empty;
        exSpriteAnimState state;
        if (!m_states.TryGetValue(key, out state))
        {
            state = new exSpriteAnimState(key);
            m_states[key] = state;
        }
        m_current = state;
        m_playing = true;
    }

    public void PlayDefault()
    {
        Play(defaultAnimation);
    }

    /// <summary>Stops playing; the current animation stays the last one played.</summary>
    public void Stop()
    {
        m_playing = false;
    }

    /// <summary>True from Play until Stop.</summary>
    public bool IsPlaying()
    {
        return m_playing;
    }

    /// <summary>The state of the animation last played, or null when none was.</summary>
    public exSpriteAnimState GetCurrentAnimation()
    {
        return m_current;
    }
}
