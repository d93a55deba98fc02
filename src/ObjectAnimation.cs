/*
 * Pairs a name with the part animation that FindPartAnimable returns for it.
 */
using UnityEngine;

[System.Serializable]
public class ObjectAnimation
{
    public string AnimationName;
    public ObjectPartAnimable AnimationPart;
}
