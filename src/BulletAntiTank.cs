/*
 * Flies a homing missile at a Unit, turning toward it with a growing turn rate and leaving a smoke
 * trail. It explodes on contact, or at once when the target is gone or dead. The explosion deals
 * Damage, tags the target's squad with a daily quest, and squashes the target with a ping-pong
 * scale tween. The static s_initialScales map is shared by every missile, so repeated hits start
 * from the same base scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletAntiTank : MonoBehaviour
{
	public Unit Target;
	public Vector3 InitialDirection;
	public int Damage = 25;

	float m_noForceTimer = 0.0f;
	float m_speed = 0.0f;

	Vector3 m_position;
	float m_offsetPositionTimer = 0.0f;
	Vector3 m_lastCrossDistance;
	GameObject m_visual;
	float m_angle;
	float m_angleSpeed;

	private static Dictionary<Unit, Vector3> s_initialScales = new Dictionary<Unit, Vector3>();

	float m_timerSmoke = 0;

	void Start()
	{
		m_angle = Mathf.Atan2(InitialDirection.z, InitialDirection.x);
		m_angle += Random.Range(-Mathf.PI / 3, Mathf.PI / 3);
		// The integer range gives 30 to 44. Speed then gains 5 per second up to 55, so a start of
		// 30 reaches the cap after 5 seconds.
		m_speed = Random.Range(30, 45);
		m_noForceTimer = 0.0f;
		m_position = transform.position;
		m_visual = transform.FindChild("Visual").gameObject;
		m_angleSpeed = 1.0f;

		SetRotation();
	}

	void Update()
	{
		m_timerSmoke -= Time.deltaTime;

		if (m_timerSmoke < 0)
		{
			m_timerSmoke = Random.Range(0.03f, 0.06f);
			// instanciate the smoke
			GameObject smoke = GameObjectExtension.Instantiate("Mercenaries/AntiTankSmoke", m_visual.transform.position, Quaternion.Euler(0, 0, 0));
			smoke.transform.localScale = Vector3.one * Random.Range(0.8f, 1.3f);
		}

		SetRotation();

		m_noForceTimer -= Time.deltaTime;

		// speed increase
		m_speed += Time.deltaTime * 5;
		m_angleSpeed += Time.deltaTime * 1;

		if (m_speed > 55)
			m_speed = 55;

		Vector3 direction = new Vector3(Mathf.Cos(m_angle), 0, Mathf.Sin(m_angle));
		m_position += Time.deltaTime * m_speed * direction;
		// The visual height swings between 1 and 3 as the timer advances.
		m_visual.transform.localPosition = new Vector3(m_visual.transform.localPosition.x, Mathf.Sin(m_offsetPositionTimer * 2.0f) + 2.0f, m_visual.transform.localPosition.z);

		if (m_noForceTimer > 0)
		{
			transform.position = m_position;
			return;
		}

		m_offsetPositionTimer += Time.deltaTime * 1.5f * Mathf.PI;

		// Move to target.
		if (Target == null || Target.Life == 0)
		{
			Explode();
			return;
		}

		Vector3 crossDistance = (Target.Position - (transform.position - m_lastCrossDistance));
		float crossDistanceDistance = crossDistance.magnitude;

		transform.position = m_position;

		// A hit is a full 3D distance below the target's CylinderSize.
		if (crossDistanceDistance < Target.CylinderSize)
		{
			Explode();
			return;
		}


		crossDistance.Normalize();

		float lookAngle = Mathf.Atan2(crossDistance.z, crossDistance.x);
		float angleDistance = GenericTool.GetDistanceAngle(lookAngle, m_angle);

		// rotate to face the enemy.
		if (System.Math.Abs(angleDistance) > 0.1f)
		{
			// The turn rate is 1.5π rad/s times m_angleSpeed, which grows by 1 per second. There
			// is no turning within 0.1 rad.
			m_angle += Mathf.PI * Time.deltaTime * Mathf.Sign(angleDistance) * 1.5f * m_angleSpeed;
		}
	}

	void SetRotation()
	{
		m_visual.transform.localRotation = Quaternion.Euler(30, 45, (m_angle - Mathf.PI / 4) * Mathf.Rad2Deg);
	}

	void Explode()
	{
        AudioController.Play("Fight_Merc_Antitank_Impact_Rnd");

		if (Target != null)
		{
			Target.Hit(Damage);

			Target.Squad.DailyQuestWhenDead = "M3027";

			// The first hit records the target's original scale, and later hits snap back to it
			// before tweening, so overlapping tweens do not compound. For example, a base height
			// of 1 goes to 1.2 and back on each hit.
			if (!s_initialScales.ContainsKey(Target))
			{
				s_initialScales[Target] = Target.GameObject.transform.localScale;
			}
			else
			{
				Target.GameObject.transform.localScale = s_initialScales[Target];
			}

			Vector3 scale = s_initialScales[Target];
			scale.y = scale.y * 1.2f;

			TweenScale tween = TweenScale.Begin(Target.GameObject, 0.05f, scale);
			tween.style = TweenScale.Style.PingPongOnce;
		}

        Vector3 positionExplosion = transform.position;
        // The explosion is placed at a fixed height of 4.3.
        positionExplosion = new Vector3(positionExplosion.x, 4.3f, transform.position.z);
        GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", positionExplosion, Quaternion.Euler(30, 45, 0));
        explosion.transform.localScale *= 2;
        explosion.transform.FindChild("SpriteObject").localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
        explosion.transform.FindChild("SpriteObject").localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 1);

		Destroy(gameObject);

	}
}
