
/*
 * An empty MonoBehaviour whose only member is a parameterless constructor with no body.
 */
using UnityEngine;

public class LevelSelection : MonoBehaviour
{
    public LevelSelection()
	{
	}
}
