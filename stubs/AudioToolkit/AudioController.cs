// Stand-in for Audio Toolkit (audio device): AudioController and AudioObject. Sounds, music and category volumes are accepted and nothing sounds; Play returns an AudioObject the caller can stop.
using System.Collections.Generic;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    private const string MusicsCategory = "musics";

    private static readonly Dictionary<string, float> s_categoryVolumes = new Dictionary<string, float>();
    private static AudioObject s_currentMusic;

    /// <summary>The volume of the "musics" category (1 until set).</summary>
    public static float MusicsVolume
    {
        get { return GetCategoryVolume(MusicsCategory); }
    }

    /// <summary>Plays nothing and returns the sound's object, which the caller may stop or change.</summary>
    public static AudioObject Play(string audioID)
    {
        return new AudioObject(audioID);
    }

    /// <summary>Plays the sound later (after delay seconds); nothing sounds here.</summary>
    public static void PlayFutur(string audioID, float delay = 0f)
    {
    }

    /// <summary>Makes this the current music (see GetCurrentMusic); nothing sounds.</summary>
    public static AudioObject PlayMusic(string audioID)
    {
        s_currentMusic = new AudioObject(audioID);
        return s_currentMusic;
    }

    /// <summary>The object of the last PlayMusic, or null once none or it was stopped by id.</summary>
    public static AudioObject GetCurrentMusic()
    {
        return s_currentMusic;
    }

    /// <summary>Stops every sound with this id; only the current music is remembered, and it is forgotten.</summary>
    public static void Stop(string audioID)
    {
        if (s_currentMusic != null && s_currentMusic.audioID == audioID)
        {
            s_currentMusic = null;
        }
    }

    /// <summary>Sets the volume of a category; the fade is immediate here.</summary>
    public static void SetCategoryVolume(string category, float volume, float fadeTime, bool ignoreTimeScale = false)
    {
        s_categoryVolumes[category] = volume;
    }

    public static void PauseCategory(string category, float fadeOutTime)
    {
    }

    public static void UnpauseCategory(string category, float fadeInTime)
    {
    }

    public static void PauseSound(string audioID, float fadeOutTime)
    {
    }

    public static void UnpauseSound(string audioID, float fadeInTime)
    {
    }

    public static void ClearPaused()
    {
    }

    private static float GetCategoryVolume(string category)
    {
        float volume;
        return s_categoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
    }
}

/// <summary>One sound started by AudioController: its id and volume. It is a plain object here, not a component.</summary>
public class AudioObject
{
    public AudioObject(string audioID)
    {
        this.audioID = audioID;
    }

    public string audioID { get; private set; }

    public float volume = 1f;

    /// <summary>Stops the sound; it is silent anyway.</summary>
    public void Stop()
    {
        if (AudioController.GetCurrentMusic() == this)
        {
            AudioController.Stop(audioID);
        }
    }
}
