/*
 * Eases the "_UV" and "_UVBase" floats on the renderer's shared material from their initial values
 * toward 0.5 each frame, and stops once the accumulated progress exceeds Max.
 */
using UnityEngine;

public class SkyBoxUpdater : MonoBehaviour
{
	public float InitialStart;

	private float m_currentValue;
	private Material m_material;
	public float Speed = .05f;
	public float InitialMultiplier = .3f;
	public float Max = .6f;

	private void Start()
	{
		m_material = GetComponent<MeshRenderer>().sharedMaterial;
		
		m_material.SetFloat("_UV", InitialMultiplier);
		m_material.SetFloat("_UVBase", InitialStart);
	}

	private void Update()
	{
		if (m_currentValue > Max) return;
		
		m_material.SetFloat("_UV", Mathf.Lerp(InitialMultiplier, .5f, m_currentValue));
		m_material.SetFloat("_UVBase", Mathf.Lerp(InitialStart, .5f, m_currentValue));
		
		// Progress grows by Speed per second, so with Speed .05 and Max .6 updates stop after
		// about 12 seconds.
		m_currentValue += Time.deltaTime * Speed;
	}
}
