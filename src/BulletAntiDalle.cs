/*
 * Flies a homing missile flat toward a DalleTrapFieldBehavior, turning toward it with a turn rate
 * that grows over time and leaving a smoke trail. Once it is within one unit horizontally it
 * switches to diving, sinks to the ground and explodes, calling Rivet on the target. m_position
 * drives the root transform, while the child Visual bobs and rotates to draw the flight.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletAntiDalle : MonoBehaviour
{
	public DalleTrapFieldBehavior Target;
	public Vector3 InitialDirection;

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
	bool m_diving = false;

	void Start()
	{
		m_angle = Mathf.Atan2(InitialDirection.z, InitialDirection.x);
		// The start heading is spread up to 60 degrees to either side of InitialDirection.
		m_angle += Random.Range(-Mathf.PI / 3, Mathf.PI / 3);
		// The integer overload gives 30 to 44, but Update caps speed at 33 from the first frame.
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
			m_timerSmoke = Random.Range(0.01f, 0.03f);
			// instanciate the smoke
			GameObject smoke = GameObjectExtension.Instantiate("Mercenaries/AntiTankSmoke", m_visual.transform.position, Quaternion.Euler(0, 0, 0));
			smoke.transform.localScale = Vector3.one * Random.Range(0.8f, 1.3f);
		}

		SetRotation();

		m_noForceTimer -= Time.deltaTime;

		// speed increase
		m_speed += Time.deltaTime * 5;
		m_angleSpeed += Time.deltaTime * 1;

		if (m_speed > 33)
			m_speed = 33;

		Vector3 direction = new Vector3(Mathf.Cos(m_angle), 0, Mathf.Sin(m_angle));

        if (!m_diving)
        {
            m_position += Time.deltaTime * m_speed * direction;
            // The visual height follows sin(2·timer) + 2, so it swings between 1 and 3.
            m_visual.transform.localPosition = new Vector3(m_visual.transform.localPosition.x, Mathf.Sin(m_offsetPositionTimer * 2.0f) + 2.0f, m_visual.transform.localPosition.z);
        }
        else
        {
            // In a dive the height only falls, by half the speed per second and clamped to 0..1.
            // At speed 33 that is 16.5 units per second, so it reaches 0 within about a tenth of a
            // second.
            m_position = new Vector3(m_position.x, Mathf.Clamp(m_position.y - (Time.deltaTime * m_speed/2.0f),0, 1), m_position.z);
        }

		if(m_noForceTimer > 0)
		{
			transform.position = m_position;
			return;
		}

		m_offsetPositionTimer += Time.deltaTime * 1.5f * Mathf.PI;

		Vector3 crossDistance = (Target.transform.position - (transform.position - m_lastCrossDistance));
        Vector3 flatDistance = new Vector3(crossDistance.x, 0, crossDistance.z);
		float crossDistanceDistance = crossDistance.magnitude;
        float flatDistanceDistance = flatDistance.magnitude;

		transform.position = m_position;

        // Only the horizontal gap counts, so the dive starts whatever the current height is.
        if (flatDistanceDistance < 1.0f)
        {
            m_diving = true;
        }

        // The explosion waits until the dive reaches the ground.
        if(m_position.y <= 0)
        {
            Explode();
		    return;
        }

        crossDistance.Normalize();
        float lookAngle = Mathf.Atan2(crossDistance.z, crossDistance.x);
		float angleDistance = GenericTool.GetDistanceAngle(lookAngle, m_angle);

        if(m_diving)
        {
            m_angle = 180;
        }
        // rotate to face the enemy.
        else if (System.Math.Abs(angleDistance) > 0.1f)
		{
			// The turn rate is 1.5π rad/s times m_angleSpeed, which gains 1 per second, so two
			// seconds in it is 4.5π rad/s. Within 0.1 rad of the target the heading holds.
			m_angle += Mathf.PI * Time.deltaTime * Mathf.Sign(angleDistance) * 1.5f * m_angleSpeed;
		}

	}	

	void SetRotation()
	{
		// The fixed 30/45-degree tilt matches the view, and the z roll is the heading shifted by
		// 45 degrees.
		m_visual.transform.localRotation = Quaternion.Euler(30, 45, (m_angle - Mathf.PI / 4) * Mathf.Rad2Deg);
	}

	void Explode()
	{
        AudioController.Play("Fight_Merc_UFO-Z_ImpactDalle");

        Target.Rivet();

        Vector3 positionExplosion = transform.position;
        positionExplosion = new Vector3(positionExplosion.x, 2.3f, transform.position.z);
        GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", positionExplosion, Quaternion.Euler(30, 45, 0));
        explosion.transform.localScale *= 2;
        explosion.transform.FindChild("SpriteObject").localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
        explosion.transform.FindChild("SpriteObject").localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 1);

        Destroy(gameObject);
	}
}
