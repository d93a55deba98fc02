/*
 * Animates a rain overlay with lightning flashes, and plays the rain and thunder sounds. Awake
 * keeps the object only when CommonLoader's transition type is RainMicro; otherwise it destroys
 * it. Start builds fifteen rain children, each holding three sprites. Update advances a three-step
 * cycle once more than TimePerFrame seconds have passed. ActivateChild then uses GetIndex to shift
 * the phase of each group of five children, so the groups flicker out of step. Lightning timing
 * runs on its own timer every frame.
 */
using UnityEngine;

public class Rain : MonoBehaviour
{
	public const int WidthRainCount = 5;
	public const int HeightRainCount = 3;
	public const float SizeCoeff = 0.15f;
	/// <summary>
	/// Minimum seconds per animation step, so one full three-step cycle takes a little over 0.15 s.
	/// </summary>
	public const float TimePerFrame = 0.05f;

	public Transform RainParent;
	public GameObject RainChild;
	public UISprite LightningChild;

	public static Rain Instance;

	/// <summary>
	/// Half-ranges of the random offset that ActivateChild draws once per step and applies to every
	/// child it repositions that step.
	/// </summary>
	public const float RandomRangitudeX = 180.0f;
	public const float RandomRangitudeY = 150.0f;
	public const float SpaceWidthCoeff = 200.0f;
	public const float SpaceHeightCoeff = 200.0f;
	public const float OffsetX = -10.0f;
	public const float OffsetY = -100.0f;
	public const float RandomRangitude = 75.0f;

	public const float TimeBetweenLightningMax = 12f;
	public const float TimeBetweenLightningMin = 2f;
	public const float SecondLightning = 0.2f;
	public const float LightningRandomRange = 2.5f;

	/// <summary>
	/// Seconds after the last first flash when the next one starts, and when its second flash
	/// comes.
	/// </summary>
	float m_nextLightning;
	float m_nextEndLightning;
	/// <summary>
	/// Frames left before the lightning sprite is hidden again.
	/// </summary>
	int m_frameLightningDrawn;
	Vector3 m_randomMove;
	int m_totalRainCount;
	/// <summary>
	/// Size of each phase group in GetIndex: 15 / 3 = 5.
	/// </summary>
	int m_dividedByThree;

	int m_startRainIndex;
	int m_endRainIndex;
	int m_indexSplashGround;

	Transform[] m_rainTransforms;
	UISprite[] m_rainSprites;
	Vector3[] m_initialPositions;

	float m_timer;
	int m_step = 0;

	//optimisation
	float m_timerLightning;

	public void StopRain()
	{
		AudioController.Stop("Amb_Rain_Lp");
		AudioController.Stop("Amb_Thunder_Rnd");
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		Instance = null;
	}

    void Awake()
    {
        if (CommonLoader.Instance.TransitionType != CameraFade.AnimationType.RainMicro)
        {
            Destroy(gameObject);
        }
        else
            Instance = this;
    }

	void Start()
	{
		
		// Matches WidthRainCount * HeightRainCount, the number of children the loop below creates.
		m_totalRainCount = 15;
		
		m_dividedByThree = m_totalRainCount / 3;
		m_initialPositions = new Vector3[m_totalRainCount];
		m_rainTransforms = new Transform[m_totalRainCount];
		// Three sprites per child, stored at index*3, index*3+1 and index*3+2.
		m_rainSprites = new UISprite[m_totalRainCount * 3];

		int indexRain = 0;
		for (int i = 0; i < WidthRainCount; ++i)
		{
			for (int j = 0; j < HeightRainCount; ++j)
			{
				GameObject childObj = Instantiate(RainChild) as GameObject;
				childObj.transform.parent = RainParent;
				// For i=0, j=0 this gives (-410, -300). For i=4, j=2 it gives (390, 100).
				childObj.transform.localPosition = new Vector3((i - 2) * SpaceWidthCoeff + OffsetX, (j - 1) * SpaceHeightCoeff + OffsetY, 0f);
				m_rainTransforms[indexRain] = childObj.transform;
				m_rainSprites[indexRain * 3] = childObj.transform.GetChild(0).GetComponent<UISprite>();
				m_rainSprites[indexRain * 3 + 1] = childObj.transform.GetChild(1).GetComponent<UISprite>();
				m_rainSprites[indexRain * 3 + 2] = childObj.transform.GetChild(2).GetComponent<UISprite>();
				// The third sprite starts hidden, and ActivateChild only switches the first two.
				m_rainSprites[indexRain * 3 + 2].alpha = 0f;
				m_initialPositions[indexRain++] = childObj.transform.localPosition;

				childObj.transform.localScale = Vector3.one * SizeCoeff;
				childObj.SetActive(true);
			}
		}

		m_startRainIndex = 0;
		m_endRainIndex = m_totalRainCount;

		AudioController.Play("Amb_Rain_Lp");

    }

	void Update()
	{
		m_timer += Time.deltaTime;
		m_timerLightning += Time.deltaTime;
		CheckLightning();

		// The timer is reset to zero rather than reduced, so any time past 0.05 s is dropped and
		// steps never catch up.
		if (m_timer > TimePerFrame)
		{
			++m_step;
			if (m_step > 2)
				m_step = 0;
			m_timer = 0.0f;
		}
		else
			return;

		

		ActivateChild(m_step);
	}

	void SetRandomPosition(int rainChildIndex)
	{
		m_rainTransforms[rainChildIndex].localPosition = m_initialPositions[rainChildIndex] + m_randomMove;
	}

	void ActivateChild(int step)
	{
		m_randomMove = new Vector3(Random.Range(-RandomRangitudeX, RandomRangitudeX), Random.Range(-RandomRangitudeY, RandomRangitudeY));
		
		for (int j = m_startRainIndex; j < m_endRainIndex; ++j)
		{
			int rainIndex = j * 3;
			int index = GetIndex(j, step);
			// Phase 0 moves the child and shows sprite 0. Phase 1 swaps to sprite 1. Phase 2 hides
			// sprite 1, so the child is blank for that step.
			switch (index)
			{
				case 0:
					SetRandomPosition(j);
					m_rainSprites[rainIndex].alpha = 1f;
					m_rainSprites[rainIndex + 1].alpha = 0f;
					break;
				case 1:
					m_rainSprites[rainIndex].alpha = 0f;
					m_rainSprites[rainIndex + 1].alpha = 1f;
					break;
				case 2:
					m_rainSprites[rainIndex + 1].alpha = 0f;
					break;
			}
		}
	}

	int GetIndex(int rainIndex, int step)
	{
		// Children 0-4 use step, 5-9 use step+1 and 10-14 use step+2, each mod 3. At step 1, child
		// 7 gets phase 2.
		int column = rainIndex / m_dividedByThree;
		if (column == 0)
			return step;
		else if (column == 1)
			return (step + 1) % 3;
		else
			return (step + 2) % 3;
	}

	void CheckLightning()
	{
		if (m_timerLightning > m_nextLightning)
		{
			float currentValue = Random.Range(0f, 1f);
			// The square root pulls intervals toward the 12 s end of the 2-12 s range. For
			// example, 0.25 gives sqrt 0.5, and 0.5*10 + 2 = 7 s.
			m_nextLightning = Mathf.Sqrt(currentValue) * (TimeBetweenLightningMax - TimeBetweenLightningMin) + TimeBetweenLightningMin;
			// The second flash follows within 0.2 s, scaled by the same random value; 0.25 gives
			// 0.05 s.
			m_nextEndLightning = currentValue * SecondLightning;
			m_timerLightning = 0f;
			m_frameLightningDrawn = 2;
			LightningChild.alpha = 1f;
		}
		else if (m_timerLightning > m_nextEndLightning)
		{
			// Pushing the end time out to m_nextLightning stops this branch from firing again
			// before the next first flash. Thunder plays only on this second flash.
			m_nextEndLightning = m_nextLightning;
			m_frameLightningDrawn = 2;
			LightningChild.alpha = 1f;
			AudioController.Play("Amb_Thunder_Rnd");
		}
		// The counter is set to 2 and decremented in the same frame. The sprite is therefore
		// hidden on the second Update after a flash starts.
		--m_frameLightningDrawn;
		if (m_frameLightningDrawn < 0)
			LightningChild.alpha = 0f;
	}
}
