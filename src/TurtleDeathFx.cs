/*
 * Destroys its game object once its particle system has stopped playing and has no live particles
 * left; SetTransform copies a world pose into the local transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurtleDeathFx : MonoBehaviour
{
	public ParticleSystem TurtleDeathFxGameObject;

	public List<GameObject> TurtleFxGameObjects;

	public void SetTransform(Transform transform)
	{
		this.transform.localPosition = transform.position;
		this.transform.localRotation = transform.rotation;
	}

	void Enable()
	{

	}

	void Update()
	{
		if (TurtleDeathFxGameObject.isPlaying == false && TurtleDeathFxGameObject.IsAlive() == false)
		{
			Object.Destroy(gameObject);
		}
	}

}
