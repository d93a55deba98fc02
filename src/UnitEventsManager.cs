/*
 * Looks up configured events by name. Calling one plays each of its animations through
 * AnimableAnimations on a target object, optionally a named child, and starts its sounds. Stopping
 * one stops those animations. Awake builds the name lookup and publishes the static Instance,
 * which is cleared on destroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Usage :
/// - Sons/Anims déclenché en lançant l'event avec le nom correspondant
///   ex: GameController.Instance.UnitEventsManager.PlayEvent("Dead",...).
/// </summary>
public class UnitEventsManager : MonoBehaviour
{
    public static UnitEventsManager Instance;

    public AnimableObjectAnimations AnimableAnimations;

    public List<UnitEventInfos> Events;
    
    private Dictionary<string, UnitEventInfos> m_events;

    private void Awake()
    {
        Instance = this;
        m_events = new Dictionary<string, UnitEventInfos>();
        foreach (UnitEventInfos ei in Events)
            m_events.Add(ei.Name, ei);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void HardStopEvent(GameObject go)
    {
        AnimableAnimations.StopEveryAnimations(go);
    }
    
    public UnitEvent CallEvent(string eventName, GameObject gameObject, string childName, GenericUnit unit)
    {
        UnitEventInfos eventInfo = null;

        // An unknown event name returns null instead of throwing.
        if (!m_events.TryGetValue(eventName, out eventInfo))
            return null;
        return CallEvent(eventInfo, gameObject, childName, unit);
    }

    private UnitEvent CallEvent(UnitEventInfos eventInfo, GameObject go, string childrenName = "", GenericUnit unit = null)
    {
        UnitEvent ue = new UnitEvent();

        // If any of the event's animations is already running on this target, a non-interrupting
        // event is skipped with null. An interrupting event stops its animations first and then
        // replays them.
        if (CheckRunningEvent(eventInfo.Name, go, childrenName))
        {
            if (!eventInfo.Interupt)
                return null;

            CallStopEvent(eventInfo, go, childrenName, unit);
        }

        foreach (ObjectAnimationDescriptor anim in eventInfo.Animations)
        {
            // The descriptors are the configured objects themselves, so their target fields are
            // overwritten on every call and keep the last call's values.
            anim.GameObject = go;
            anim.ChildrenName = childrenName;
            anim.Unit = unit;
            AnimableAnimations.PlayAnimation(anim, eventInfo.Name);
        }

        foreach (SoundDescriptor sd in eventInfo.Sounds)
        {
            // This reduces to PlayOutOfScreen or the unit being on screen. unit.Level is read for
            // every sound that plays, so events with sounds need a non-null unit.
            if (sd.PlayOutOfScreen || (!sd.PlayOutOfScreen && unit.OnScreen))
            {
                // Example: "Hit_{0}" for a level-2 unit plays "Hit_2". The name and its
                // AudioObject are added together, so both lists share indices.
                string name = sd.SoundName.Replace("{0}", unit.Level.ToString());
                ue.SoundsName.Add(name);
                ue.Sounds.Add(AudioController.Play(name));
            }
        }
        return ue;
    }

    public bool CheckRunningEvent(string eventName, GameObject go, string childrenName)
    {
        UnitEventInfos eventInfo = null;

        if (!m_events.TryGetValue(eventName, out eventInfo))
            return false;

        // Any one running animation makes the result true; an event with no animations returns
        // false. Only the target and child are set here, not Unit.
        bool runned = false;
        foreach (ObjectAnimationDescriptor anim in eventInfo.Animations)
        {
            anim.GameObject = go;
            anim.ChildrenName = childrenName;
            runned |= AnimableAnimations.AnimationRunning(anim, eventInfo.Name);
        }

        return runned;
    }

    public UnitEvent CallStopEvent(string eventName, GameObject gameObject, string childName, GenericUnit unit = null)
    {
        UnitEventInfos eventInfo = null;

        if (!m_events.TryGetValue(eventName, out eventInfo))
            return null;
        return CallStopEvent(eventInfo, gameObject, childName, unit);
    }

    private UnitEvent CallStopEvent(UnitEventInfos eventInfo, GameObject go, string childrenName = "", GenericUnit unit = null)
    {
        UnitEvent ue = new UnitEvent();

        foreach (ObjectAnimationDescriptor anim in eventInfo.Animations)
        {
            anim.GameObject = go;
            anim.ChildrenName = childrenName;
            anim.Unit = unit;
            AnimableAnimations.StopAnimation(anim, eventInfo.Name);
        }

        // Names are returned raw, without the {0} replacement, and no sounds are stopped or
        // played, so Sounds stays empty.
        foreach (SoundDescriptor sd in eventInfo.Sounds)
            ue.SoundsName.Add(sd.SoundName);
        return ue;
    }
}

[Serializable]
public class UnitEventInfos
{
    public string Name;
    public ObjectAnimationDescriptor[] Animations;
    public SoundDescriptor[] Sounds;
    /// <summary>
    /// Decides whether calling the event while it is already running restarts it or is ignored.
    /// </summary>
    public bool Interupt = false;
}

[Serializable]
public class ObjectAnimationDescriptor
{
    /// <summary>
    /// The three hidden fields are filled in at call time by UnitEventsManager, not in the
    /// inspector.
    /// </summary>
    [HideInInspector]
    public GameObject GameObject = null;

    [HideInInspector]
    public string ChildrenName = null;

    [HideInInspector]
    public GenericUnit Unit = null;

    public string Animation;
    public string Category;
    public float Delay = 0f;

    // Facultatif
    public float Speed = 1.0f; // Pas toutes les anims l'utiliser
    public float Amplitude = 1.0f; // Pas toutes les anims l'utiliser
}

[Serializable]
public class SoundDescriptor
{
    public string SoundName;
    public bool PlayOutOfScreen = true;
}

public class UnitEvent
{
    /// <summary>
    /// Filled by CallEvent with one AudioObject for each entry in SoundsName.
    /// </summary>
    public List<AudioObject> Sounds = new List<AudioObject>();
    public List<string>      SoundsName = new List<string>();
}
