/*
 * On awake, blacks out the screen and deactivates each EnableAfterLoadings object; on start,
 * resets AttackState.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelChooseAttack : MonoBehaviour
{
    public List<GameObject> EnableAfterLoadings;
    public List<GameObject> DisableAfterLoadings;

    void Awake()
    {
        CameraFade.SetBlackScreen();

        foreach (var go in EnableAfterLoadings)
            go.SetActive(false);
    }

	// Use this for initialization
	void Start ()
	{
	    AttackState.Reset();
	}
}
