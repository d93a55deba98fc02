using UnityEngine;

/// <summary>
/// Chooses the music: each scene has a normal loop and a secondary one (attack, defense phase);
/// another music (power-up, replacement) may pause the current one and resume it after. The music
/// and sound-effect volumes follow the "MusicVolume" and "FXVolume" PlayerPrefs (1 on, 0 off).
/// </summary>
public class MusicsManager : MonoBehaviour
{
    public const string NormalMusicFormat = "Mus_{0}_Lp";
    public const string SecondaryMusicFormat = "Mus_{0}_Secondary_Lp";
    public const string MusicCategory = "musics";
    public static readonly string[] FXCategories = { "foleys", "misc", "gui" };

    private static MusicsManager s_instance;

    private string m_scene = string.Empty;
    private string m_currentMusic;
    private string m_pausedMusic;

    public static MusicsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("MusicsManager");
                s_instance = go.AddComponent<MusicsManager>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    /// <summary>
    /// The music playing, or null.
    /// </summary>
    public string CurrentMusic
    {
        get { return m_currentMusic; }
    }

    private void Awake()
    {
        s_instance = this;
        SetMusicVolume();
        SetFXVolume();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Plays the normal music of the scene (of the last scene named when sceneName is empty); it
    /// is not started again when it already plays, unless restart is set.
    /// </summary>
    public void PlayNormalMusic(string sceneName, bool restart)
    {
        if (!string.IsNullOrEmpty(sceneName))
        {
            m_scene = sceneName;
        }
        Play(string.Format(NormalMusicFormat, SceneName), restart);
    }

    /// <summary>
    /// Plays the secondary music of the current scene.
    /// </summary>
    public void PlaySecondaryMusic()
    {
        Play(string.Format(SecondaryMusicFormat, SceneName), false);
    }

    /// <summary>
    /// Stops the music for another one; ResumeCurrentMusic starts it again.
    /// </summary>
    public void PauseCurrentMusic()
    {
        if (m_currentMusic == null)
        {
            return;
        }
        m_pausedMusic = m_currentMusic;
        AudioController.Stop(m_currentMusic);
        m_currentMusic = null;
    }

    public void ResumeCurrentMusic()
    {
        if (m_pausedMusic == null)
        {
            return;
        }
        string music = m_pausedMusic;
        m_pausedMusic = null;
        Play(music, true);
    }

    public void SetMusicVolume()
    {
        AudioController.SetCategoryVolume(MusicCategory, PlayerPrefs.GetFloat("MusicVolume", 1f), 0f, true);
    }

    public void SetFXVolume()
    {
        float volume = PlayerPrefs.GetFloat("FXVolume", 1f);
        foreach (string category in FXCategories)
        {
            AudioController.SetCategoryVolume(category, volume, 0f, true);
        }
    }

    private string SceneName
    {
        get { return string.IsNullOrEmpty(m_scene) ? Application.loadedLevelName : m_scene; }
    }

    private void Play(string music, bool restart)
    {
        if (music == m_currentMusic && !restart)
        {
            return;
        }
        AudioController.PlayMusic(music);
        m_currentMusic = music;
    }
}
