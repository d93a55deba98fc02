/*
 * Connects a fixed demo player through NetworkWrapper on start, then waits three seconds.
 */
using UnityEngine;
using System.Collections;

public class testemp : MonoBehaviour {

	
	// Use this for initialization
	IEnumerator Start () 
	{
		NetworkWrapper.Instance.ConnectPlayer("demo_player", "PASSWORD_HASH_PLACEHOLDER");

		yield return new WaitForSeconds(3);
	}
	
	
	
}
