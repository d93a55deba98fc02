using UnityEngine;

/// <summary>
/// Spins the lobby at a constant speed plus a decaying impulse that a nudge adds.
/// </summary>
public class AutoRotate : MonoBehaviour
{
	/// <summary>
	/// Rotation speed of the lobby
	/// </summary>
	public float Speed = 20f;
	private float m_impuls = 0f;
	public float ImpulsFactor = -0.05f;
	public float SlowdownImpuls = 0.99f;
	public float ClampImpuls = 10f;

	private float m_localRotation = 0f;

	/// <summary>
	/// If the lobby is turning
	/// </summary>
	private bool m_turning = true;


	/// <summary>
	/// When lobby appear, should be already turning
	/// </summary>
	void Start ()
	{
		Play ();
	}

	/// <summary>
	/// Update the local rotation regarding the Speed value
	/// </summary>
	void Update ()
	{
		if (m_turning)
		{
			float impulsRotation = 0f;

			// The impulse decays by 0.99 per frame, so the rate depends on frame rate. It stops
			// once |impulse| ≤ 0.1, and each frame it adds at most ClampImpuls degrees.
			if (Mathf.Abs(m_impuls) > 0.1f)
			{
				impulsRotation = GetRotoSpeed();
				m_impuls *= SlowdownImpuls;
			}

			transform.localRotation = Quaternion.Euler (transform.localRotation.eulerAngles + new Vector3 (0, Speed * Time.deltaTime + impulsRotation, 0));
			// The stored angle is what SetOffset adds to, so an offset is relative to the last
			// spun angle.
			m_localRotation = transform.localRotation.eulerAngles.y;
		}
	}

	public float GetRotoSpeed()
	{
		return Mathf.Clamp(m_impuls, -ClampImpuls, ClampImpuls);
	}

	public void Stop()
	{
		m_impuls = 0f;
		m_turning = false;
	}

	/// <summary>
	/// Resume the rotation
	/// </summary>
	public void Play ()
	{
		m_turning = true;
	}

	public void SetOffset(float x)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(0, x + m_localRotation, 0));
	}

	/// <summary>
	/// The negative factor turns drag direction into opposite rotation. For example, 100 gives −5
	/// degrees per frame.
	/// </summary>
	public void SetImpuls(float impuls)
	{
		m_impuls = impuls * ImpulsFactor;
	}
}
