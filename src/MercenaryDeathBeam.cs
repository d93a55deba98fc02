/*
 * Animates a beam from its own timer: the light ray and shadow widen and fade in during fadeIn,
 * the ray's width wobbles until fadeOut, and then both fade out. Start queues the BeamOut sprite
 * animation unless ReviveOnly is set, and without Revive it fixes fadeOut at 0.9 s.
 * PlayReviveAnimation plays BeamIn when called.
 */
using System.Collections;
using UnityEngine;

public class MercenaryDeathBeam : MonoBehaviour
{
	public bool Revive = false;
	public bool ReviveOnly = false;
	
	public GameObject LightRay = null;
	public GameObject Shadow = null;
	
	public float fadeIn = 0.0f;
	public float fadeOut = 0.0f;
	
	public float StartMercOutAnimation;
	public float MercOutAnimationDuration;
	public float StartMercInAnimation;
	public float MercInAnimationDuration;
	public float StartReviveTime;
	
	private Vector3 startLightRayScale;
	private Vector3 startShadowScale;
	
	private SpriteAnimable m_animator;	
	public SpriteAnimable Animator
	{
		get
		{
			if (m_animator == null)
			{
				m_animator = GetComponent<SpriteAnimable>();
			}
			return m_animator;
		}
	}
	
	private int m_step = 0;
	private float m_timer = 0.0f;
	private float m_beamYScale;
	
	void Start()
	{
		if (!ReviveOnly)
		{
			StartCoroutine(PlayBeamOutAnimation());
		}
		
		if (!Revive)
		{
			fadeOut = 0.9f;
		}
		
		// Base scales are captured here, before the first Update scales them.
		startLightRayScale = LightRay.transform.localScale;
		startShadowScale = Shadow.transform.localScale;
	}
	
	IEnumerator PlayBeamOutAnimation()
	{
		yield return new WaitForSeconds(0.3f);
		Animator.PlayAnimation("BeamOut");
	}
	
	void Update()
	{
		m_timer += Time.deltaTime;
		
		
		// Width and alpha both rise linearly from 0 to 1; when fadeIn is 0 this branch never runs,
		// so there is no division by zero.
		if (m_timer < fadeIn)
		{
			LightRay.transform.localScale = new Vector3(startLightRayScale.x * m_timer * (1.0f / fadeIn), startLightRayScale.y, startLightRayScale.z);
			LightRay.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, m_timer * (1.0f / fadeIn)));
			
			Shadow.transform.localScale = new Vector3(startShadowScale.x * m_timer * (1.0f / fadeIn), startShadowScale.y, startShadowScale.z);
			Shadow.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, m_timer * (1.0f / fadeIn)));
		}
		
		if (m_timer > fadeIn && m_timer < fadeOut)
		{
			// The width wobbles by ±0.2 around its base value, following sin of 50 times the
			// timer.
			LightRay.transform.localScale = new Vector3(startLightRayScale.x + 0.2f * Mathf.Sin(m_timer * 50.0f), startLightRayScale.y, startLightRayScale.z);
		}
		
		if (m_timer > fadeOut)
		{
			// Alpha falls by 5 per second and reaches 0 at 0.2 s after fadeOut; for example, with
			// fadeOut 0.9 it is 0.5 at 1.0 s.
			LightRay.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f - (m_timer - fadeOut) * 5.0f));	
			
			Shadow.renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f - (m_timer - fadeOut) * 5.0f));	
		}
	}
	
	public void PlayReviveAnimation()
	{
		Animator.PlayAnimation("BeamIn");
	}
	
	public SpritePartAnimable GetOutPart()
	{
		return Animator.GetAnimationPart("BeamOut", 1);
	}
	
	public SpritePartAnimable GetInPart()
	{
		return Animator.GetAnimationPart("BeamIn", 1);
	}
}
