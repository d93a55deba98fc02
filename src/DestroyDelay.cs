/*
 * Destroys its game object TimeToLive_s seconds after Awake, three by default; the delay is read
 * during Awake, so later changes have no effect.
 */
using UnityEngine;
using System.Collections;

public class DestroyDelay : MonoBehaviour
{
	public float	TimeToLive_s = 3.0f;
	
	void	Awake()
	{
		StartCoroutine(TimeToLive());
	}
	
	IEnumerator TimeToLive()
	{
		yield return new WaitForSeconds(TimeToLive_s);
		
		Destroy(gameObject);
	}
}
