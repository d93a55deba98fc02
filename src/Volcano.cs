/*
 * Animates the child sprites of this object as drifting lava particles and switches the volcano
 * ambiance loop on and off. Each particle runs a timer cycle of 2π in scaled time. Along that
 * cycle it fades in, falls while swaying sideways, and is pushed by a shared wind speed. At the
 * end of the cycle it respawns near one of the children's starting positions. Random gusts set the
 * wind target and a spawn offset. A randomly sized set of particles is held invisible at the end
 * of its cycle for a while, which thins the swarm.
 */
using System.Collections.Generic;
using UnityEngine;

public class Volcano : MonoBehaviour
{
	public static Volcano Instance;

    public const int WidthParticleCount = 6;
    public const int HeightParticleCount = 3;
    public const float SpaceWidthCoeff = 175.0f;
    public const float SpaceHeightCoeff = 40.0f;
    public const float RandomRangitudeX = 60.0f;
    public const float RandomRangitudeY = 60.0f;
    public const float TimeOffsetPerParticle = 0.45f;
    public const float FallingSpeed = 0.75f;
    public const float MoveSpeed = 50.0f;
    public const float WindDuration = 2.0f;
    public const float WindAmplitude = 100.0f;

    public const float MiddleLowAlpha = Mathf.PI * 0.8f;
    public const float MiddleHighAlpha = Mathf.PI * 1.2f;

    /// <summary>
    /// Drifts toward m_windSpeedTarget each frame; it starts nonzero, so particles move sideways
    /// before the first gust settles.
    /// </summary>
    float m_windSpeed = 100.25f;
    float m_windSpeedTarget;
    float m_nextWind;
    float m_nextWindEnd;
    float m_windTimer;
    float m_offsetX;
	
	float[] m_timers;
	/// <summary>
	/// Starts negative, so the first reroll of disabled particles comes after about 3 seconds.
	/// </summary>
	float m_particleCountTimer = -3;
	int m_totalParticleCount;
	Vector3[] m_randomPosition;
	Vector3[] m_initialPositions;

	int m_positionIndex;
	
	/// <summary>
	/// Particle indices that are held invisible once their cycle ends, and not respawned until they
	/// leave this list.
	/// </summary>
	List<int> m_disabledParticleIndexes;
	
	Transform[] m_particleTransforms;
	UISprite[] m_particleSprites;
	
	bool m_playingAmbiance;
	
	public void StopLava()
	{
		AudioController.Stop("Amb_Volcano_Lp");
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Starts or stops the loop only when the visible count crosses zero, so calling it every frame
	/// with the same count does nothing.
	/// </summary>
	public void UpdateLavaAmbiance(int totalLavasVisible)
	{
		if (!m_playingAmbiance && totalLavasVisible > 0)
		{
			AudioController.Play("Amb_Volcano_Lp");
			m_playingAmbiance = true;
		}
		else if (m_playingAmbiance && totalLavasVisible <= 0)
		{
			AudioController.Stop("Amb_Volcano_Lp");
			m_playingAmbiance = false;
		}
	}

	private void OnDestroy()
	{
		Instance = null;	
	}

	/// <summary>
	/// The object removes itself unless the transition is the lava one, so Instance stays unset in
	/// that case.
	/// </summary>
	void Awake()
	{
		if (CommonLoader.Instance.TransitionType != CameraFade.AnimationType.LavaMicro)
		{
			Destroy(gameObject);
			return;
		
		}
		
		
		Instance = this;
		m_totalParticleCount = transform.childCount;
		m_randomPosition = new Vector3[m_totalParticleCount];
		m_initialPositions = new Vector3[m_totalParticleCount];
		
		m_particleTransforms = new Transform[m_totalParticleCount];
		m_particleSprites = new UISprite[m_totalParticleCount];
		
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			m_randomPosition[i] = child.localPosition;
			m_particleTransforms[i] = child;
			m_particleSprites[i] = child.GetComponent<UISprite>();

			m_initialPositions[i] = child.localPosition;
		}
		
		m_timers = new float[m_totalParticleCount];
		// Staggers the starting cycles: particle 3 begins at 1.35, so the particles do not all
		// fade together.
		for (int i = 0; i < m_totalParticleCount; ++i)
			m_timers[i] = i * TimeOffsetPerParticle;

		m_disabledParticleIndexes = new List<int>();
	}

	void Update()
    {

		m_windTimer += Time.deltaTime;
		UpdateWind();
		m_windSpeed = Mathf.Lerp(m_windSpeed, m_windSpeedTarget, Time.deltaTime * 0.3f);

		// Particle timers run at three times real time, so one 2π cycle takes about 2.1 seconds.
		float delta = Time.deltaTime * 3.0f;
		
		UpdateParticles(delta);
		m_particleCountTimer += Time.deltaTime;
		UpdateCount();
    }

	void UpdateCount()
	{
		// The count is integer-divided, so with 3 disabled particles a reroll comes after more
		// than 1 second, and with none, on the next frame.
		if (m_particleCountTimer > m_disabledParticleIndexes.Count / 2)
		{
			m_particleCountTimer = 0;
			// The square root skews draws toward small counts. With 8 particles and a draw of
			// 0.25, the result is (1 − 0.5) × 3 × 8 / 4 = 3. The loop then picks 3 distinct values
			// from 0 to 2, so the disabled set is always indices 0 to max − 1.
			int max = (int)((1.0f - Mathf.Sqrt(Random.Range(0.0f, 1.0f))) * 3.0f * m_totalParticleCount / 4.0f);
			int counter = Random.Range(0, max);
			m_disabledParticleIndexes = new List<int>();
			for (int i = 0; i < max; ++i)
			{
				while (m_disabledParticleIndexes.Contains(counter))
				{
					counter = Random.Range(0, max);
				}
				m_disabledParticleIndexes.Add(counter);
			}
		}
	}

    void UpdateWind()
    {
        // m_nextWind starts at 0, so a gust begins on the first frame. A gust lasts WindDuration
        // (2 s) and then eases back to calm. The next gust comes 2 to 6 seconds after the previous
        // one started.
        if (m_windTimer > m_nextWind)
        {
            m_nextWind = Random.Range(2.0f, 6.0f);
            m_nextWindEnd = WindDuration;
            m_windTimer = 0;
            // The spawn offset points against the wind, so new particles start upwind and drift
            // back across.
            if (Random.Range(0.0f, 2.0f) > 1.0f)
            {
                m_offsetX = -WindAmplitude;
                m_windSpeedTarget = WindAmplitude;
            }
            else
            {
                m_offsetX = WindAmplitude;
                m_windSpeedTarget = -WindAmplitude;
            }
        }
        else if (m_windTimer > m_nextWindEnd)
        {
            m_offsetX = 0;
            m_windSpeedTarget = 0;
        }
    }
	
    void UpdateParticles(float delta)
    {
        for (int i = 0; i < m_totalParticleCount; ++i)
		{
			m_timers[i] += delta;
		    // Undoing the increment freezes the timer just past 2π, where UpdateParticle clamps it
		    // and its alpha is 0, so the particle stays hidden.
		    if (m_disabledParticleIndexes.Contains(i) && m_timers[i] > 2 * Mathf.PI)
		    {
		        m_timers[i] -= delta;
		        continue;
		    }
		    // Particle i waits an extra 0.45 × i past its cycle end while clamped and invisible.
		    // It then restarts from the next child's starting position, jittered by up to ±60 and
		    // moved by the gust offset.
		    if (m_timers[i] > 2 * Mathf.PI + TimeOffsetPerParticle * i)
		    {
				m_initialPositions[i] = m_randomPosition[m_positionIndex++] + new Vector3(Random.Range(-RandomRangitudeX, RandomRangitudeX) + m_offsetX, Random.Range(-RandomRangitudeY, RandomRangitudeY));
				if (m_positionIndex >= m_totalParticleCount) m_positionIndex %= m_totalParticleCount;
		        m_timers[i] = 0;
		    }
		    UpdateParticle(i, m_timers[i]);
		}
	}
    
	float GetParticleX(int particleChildIndex, float timer)
	{
        return m_initialPositions[particleChildIndex].x + Mathf.Sin(timer) * MoveSpeed + timer * m_windSpeed;
	}

    float GetParticleY(int particleChildIndex, float timer)
	{
        return m_initialPositions[particleChildIndex].y - FallingSpeed * timer * MoveSpeed;
	}
	
	/// <summary>
	/// Alpha rises linearly to 1 at 0.8π, holds until 1.2π, then falls to 0 at 2π. At 0.4π it is
	/// 0.5.
	/// </summary>
	float UpdateParticleAlpha(int particleChildIndex, float timer)
	{
		timer %= (Mathf.PI * 2);
		float alpha = 1.0f;
		
		if (timer < MiddleLowAlpha) alpha = timer / MiddleLowAlpha;
		else if (timer > MiddleHighAlpha) alpha = 1.0f - ((timer - MiddleHighAlpha) / MiddleLowAlpha);
	
		return alpha;
	}
	
	void UpdateParticle(int particleChildIndex, float timer)
	{
        // The clamp keeps a particle waiting past its cycle at its final, fully transparent
        // position.
        timer = Mathf.Min(timer, Mathf.PI * 2);
		
		// Alpha
        m_particleSprites[particleChildIndex].alpha = UpdateParticleAlpha(particleChildIndex, timer);

		// Pos
		Vector3 pos = new Vector3(
		    GetParticleX(particleChildIndex, timer),
		    GetParticleY(particleChildIndex, timer), 0);

		m_particleTransforms[particleChildIndex].localPosition = pos;
	}
}
