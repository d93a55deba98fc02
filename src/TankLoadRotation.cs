/*
 * Each LateUpdate, points this object at the main camera, with world down as up.
 */
using UnityEngine;

public class TankLoadRotation : MonoBehaviour 
{
	private void LateUpdate() 
	{
		transform.LookAt(Camera.main.transform, -Vector3.up);
	}
}
