/*
 * Holds a bomb above its MercenaryBoomer owner until Throw is called, then flies it on an arc to a
 * point fixed at throw time and explodes there, damaging the target Turtle if there is one. The
 * cap flag separates the two phases that Update runs.
 */
using UnityEngine;

public class BoomerBomb : MonoBehaviour
{
	public int DamageStrenght = 1000;
	public GameObject Shadow;
	public Vector3 TargetPosition;
	public Vector3 InitialPosition;
	public float LaunchSpeed = 0;
	public float Amplitude = 0;
	public Turtle Target;
	public bool cap;
	public MercenaryBoomer Owner;
	float m_lifeTime = 0;
	float m_speed = 0;

	Vector3 m_position;

	GameObject m_visual;

	void Start()
	{
		m_position = transform.position;
		InitialPosition = transform.position;
	}

	void Update()
	{
		Shadow.SetActive(cap);

		if (!cap)
		{
			transform.position = Owner.Position + new Vector3(-2f, 4, -2);

			// Keeping InitialPosition on the held spot makes the arc start wherever the bomb is at
			// the moment of the throw.
			InitialPosition = transform.position;

			return;
		}

		// Progress runs from 0 to 1 at LaunchSpeed per second, so LaunchSpeed 2 gives a 0.5 s
		// flight.
		m_lifeTime += Time.deltaTime * LaunchSpeed;

		m_position = Vector3.Lerp(InitialPosition, TargetPosition, m_lifeTime);
		// Height peaks mid-flight: at progress 0.5 it is Amplitude + 1, and it is 1 at both ends.
		m_position.y = Mathf.Sin(m_lifeTime * Mathf.PI) * Amplitude + 1.0f;

		transform.position = m_position;

		if (m_lifeTime > 1)
		{
			Explode();
		}
	}

	public void Throw(Turtle target)
	{
		Target = target;
		cap = true;
		if (target == null)
		{
			// With no target the bomb lands back where it started.
			TargetPosition = InitialPosition;
		}
		else
		{
			TargetPosition = target.Position;
		}
	}

	void Explode()
	{
		AudioController.Play("Fight_Merc_AntiTurtle_Target");

		Vector3 positionExplosion = transform.position;
		positionExplosion = new Vector3(positionExplosion.x, 2.3f, transform.position.z);
		GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", positionExplosion, Quaternion.Euler(30, 45, 0));
		explosion.transform.localScale *= 2;
		explosion.transform.FindChild("SpriteObject").localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
		explosion.transform.FindChild("SpriteObject").localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 1);


		// Destroy takes effect at the end of the frame, so the hit below still runs.
		Destroy(gameObject);

		if (Target != null)
			Target.Hit(DamageStrenght);
	}
}
