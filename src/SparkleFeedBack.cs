/*
 * Spins a star at a random size and destroys the sparkle once LifeTimeTotal seconds have passed.
 */
using System;
using UnityEngine;

public class SparkleFeedBack : MonoBehaviour
{
	public float LifeTimeTotal;

	public GameObject Star;

	private float m_lifeTime;

	public void Awake()
	{
		float num = UnityEngine.Random.value;
		// Splits sizes into two bands. A random 0.5 becomes 0.3 and 0.85 stays 0.85, so no star
		// gets a size strictly between 0.3 and 0.7.
		if (num < 0.7f)
		{
			num = Mathf.Clamp(num, 0f, 0.3f);
		}
		else
		{
			num = Mathf.Clamp(num, 0.7f, 1f);
		}
		this.Star.transform.localScale = Vector3.one * num;
	}

	public void Update()
	{
		this.m_lifeTime += Time.deltaTime;
		if (this.m_lifeTime > this.LifeTimeTotal)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Vector3 euler = this.Star.transform.localRotation.eulerAngles;
			// Turns the star 360 degrees per second around z.
			this.Star.transform.localRotation = Quaternion.Euler(euler + new Vector3(0f, 0f, 360f * Time.deltaTime));
		}
	}
}
