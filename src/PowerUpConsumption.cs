/*
 * Runs one active power-up on the squads of team 0 for a fixed duration. Awake reads the type and
 * duration from PowerUpsManager and reports a daily quest. It then saves a copy of the first
 * squad's TeamInformation, builds the timed unit animations once and applies the power-up to every
 * squad. Update counts time and publishes what remains. When time runs out, KillConsumption undoes
 * the effects and restores the saved TeamInformation on every squad, and LateUpdate then destroys
 * the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpConsumption : MonoBehaviour
{
	public bool IsRealPowerUp = false;
	private PowerUpsManager.PowerUpsType m_powerUpType;
	private float m_durability;
	private TeamInformation m_save;
	private List<string> m_powerUpsAnimationsName = new List<string>();
	/// <summary>
	/// Seconds elapsed since the object started, advanced in Update; KillConsumption pushes this 10
	/// s past the duration.
	/// </summary>
	private float m_localTime = 0f;
	private float m_saveDurability = 0f;
	private float m_addDurability = 0f;

    private List<UnitAnimation> m_Animations = new List<UnitAnimation>();

	public void Init()
	{
		m_powerUpType = PowerUpsManager.Instance.PowerUp;
		m_durability = PowerUpsManager.Instance.Durability;
		m_saveDurability = m_durability;
		m_addDurability = 1f;
	}

    /// <summary>
    /// Called once per squad; the name list and animation list are filled on the first call only,
    /// since each animation plays on every unit of every squad.
    /// </summary>
    public void AddAnimations(Squad squad)
	{
        squad.PowerUpConsumed = true;
		// The animations are shared by every squad, so only the first call builds them; later
		// calls just mark the squad.
		if (m_powerUpsAnimationsName.Count > 0) {
			return;
		}
		
		m_powerUpsAnimationsName.Add("Bump");
		m_powerUpsAnimationsName.Add("Flash");
		m_powerUpsAnimationsName.Add("Halo");
		m_powerUpsAnimationsName.Add("BumpXY");

		PowerUpsManager.PowerUpsInfos powerUp = PowerUpsManager.Instance.GetPowerUpInfos(m_powerUpType);
		if (powerUp.PowerUpType == PowerUpsManager.PowerUpsType.Invincibility) {
			powerUp.CurrentPowerUpLevel = 2;
		}
		foreach (var animationInfos in powerUp.AnimationsInfos[powerUp.CurrentPowerUpLevel].Infos)
		{
			// Scales the wait by m_durability / m_saveDurability; Init sets both to the same
			// value, so a wait of 2 stays 2.
			float currentStartTime = GetCrossProduct(animationInfos.TimeToWait, m_saveDurability, m_durability);
			float timeToDestroy = m_durability;
			// Shifts the start by the time already elapsed and floors it at 0. For example, a
			// start of 3 with 1 s elapsed gives 2, and with 5 s elapsed gives 0.
			currentStartTime = Mathf.Clamp(currentStartTime - m_localTime, 0, currentStartTime);
			if (currentStartTime <= 0)
			{
				timeToDestroy = Mathf.Clamp(timeToDestroy - m_localTime, 0, timeToDestroy);
			}
			switch (animationInfos.Name)
			{
				case PowerUpsManager.AnimationTypes.Bump:
					m_Animations.Add(new UnitBumpAnimation("Bump", currentStartTime, timeToDestroy, animationInfos.Value, animationInfos.Color));
					break;
				case PowerUpsManager.AnimationTypes.Flash:
					m_Animations.Add(new UnitAnimationFlash("Flash", currentStartTime, timeToDestroy, animationInfos.Value, animationInfos.Color));
					break;
				case PowerUpsManager.AnimationTypes.Halo:
					m_Animations.Add(new UnitAddHalo("Halo", currentStartTime, timeToDestroy, animationInfos.Value, animationInfos.Color));
					break;
				case PowerUpsManager.AnimationTypes.BumpXY:
					// BumpXY is only created when both its start delay and its lifetime are
					// positive.
					if (timeToDestroy > 0 && currentStartTime > 0) {
						m_Animations.Add(new UnitBumpXYAnimation("BumpXY", currentStartTime, timeToDestroy, animationInfos.Value, animationInfos.Color));
					}
					break;
				default:
					break;
			}
		}
    }

	void SendDailyQuest()
	{
		switch (m_powerUpType)
		{
		case PowerUpsManager.PowerUpsType.Invincibility:
			DailyQuestSingleton.Instance.PushDailyQuest("M2009", 1);
			break;
		case PowerUpsManager.PowerUpsType.Logistic:
			DailyQuestSingleton.Instance.PushDailyQuest("M1023", 1);
			break;
		case PowerUpsManager.PowerUpsType.ShootFrequency:
			DailyQuestSingleton.Instance.PushDailyQuest("M1024", 1);
			break;
		}
	}
	
	void Awake()
	{
		Init();

		SendDailyQuest();

		// Copied before any power-up handler runs, so KillConsumption can put every squad back to
		// this state.
		m_save = new TeamInformation(SoldiersManager.Instance.GetSquads(0)[0].TeamInformation);
        foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			this.AddAnimations(squad);
			if (PowerUpsManager.Instance.GetPowerUpInfos(m_powerUpType).PowerUpType != PowerUpsManager.PowerUpsType.Invincibility)
			{
				PowerUpsManager.Instance.PowerUpsDico[PowerUpsManager.Instance.GetPowerUpInfos(m_powerUpType).PowerUpType].DynamicInvoke(squad, m_powerUpType);
			}
			
			if (m_powerUpType == PowerUpsManager.PowerUpsType.Invincibility) {
				squad.Invulnerable = true;
			} 
		}
		PowerUpsManager.Instance.PowerUpActual = PowerUpsManager.Instance.GetPowerUpInfos(m_powerUpType).PowerUpType;
		PowerUpsManager.Instance.ActualPowerUpTime = 0;
	}

	public PowerUpsManager.PowerUpsType GetPowerUpType()
	{
		return (PowerUpsManager.Instance.GetPowerUpInfos(m_powerUpType).PowerUpType);
	}
	
	void LateUpdate()
	{
		foreach (var animation in m_Animations)
		{
			// For each animation, the first eligible unit advances it by the frame time, and every
			// later unit only receives its current effect, so the animation advances once per
			// frame.
			bool first = false;
            foreach (var squad in SoldiersManager.Instance.GetSquads(0))
            {
	            foreach (var currentUnit in squad.Units)
	            {
					// Mercenary units never get Bump or BumpXY, and they are not counted as the
					// first unit.
					if (currentUnit is Mercenary && (animation.Name == "BumpXY" || animation.Name == "Bump")){
						continue;
					}
					if (first) 
					{
						animation.ApplyEffect(currentUnit);
						continue ;
					}
			        animation.Update(currentUnit, Time.deltaTime);
			        first = true;
	            }
            }
		}
		// Reached once Update has run KillConsumption, or after an outside call to
		// KillConsumption, since that call sets m_localTime past the duration.
		if (m_localTime >= m_durability)
		{
			PowerUpsManager.Instance.PowerUpActual = PowerUpsManager.PowerUpsType.None;
			Destroy(gameObject);
		}
	}

	public float GetTimeLeft()
	{
		return (m_durability - m_localTime);
	}

	void Update()
	{
		m_localTime += Time.deltaTime;
		if (m_localTime < m_durability)
		{
			PowerUpsManager.Instance.ActualPowerUpTime = m_durability - m_localTime;
		}
		else 
		{
			foreach (var animation in m_Animations)
			{
				animation.Dispose();
			}
			KillConsumption();
		}
	}

	public void KillConsumption()
	{
		if (m_powerUpType == PowerUpsManager.PowerUpsType.Invincibility || m_powerUpType == PowerUpsManager.PowerUpsType.ShootFrequency)
		{
			// Power-up music is stopped and the current music resumed only while
			// PlayingPowerUpMusic is below 1.
			if (PowerUpsManager.PlayingPowerUpMusic < 1) {
				AudioController.Stop("Mus_PowerUp");
				MusicsManager.Instance.ResumeCurrentMusic();
			}
            foreach (var squad in SoldiersManager.Instance.GetSquads(0))
			{
				if (m_powerUpType == PowerUpsManager.PowerUpsType.Invincibility)
				{
					squad.Invulnerable = false;
				}
			}
		}
        foreach (var squad in SoldiersManager.Instance.GetSquads(0))
        {
            squad.PowerUpConsumed = false;
            squad.TeamInformation = m_save;
        }
		// Puts m_localTime 10 s past the duration, so LateUpdate destroys the object and
		// GetTimeLeft returns -10.
		m_localTime = m_durability + 10f;
		if (IsRealPowerUp)
		{
			PowerUpsManager.Instance.DroppedPowerUp = false;
		}
        foreach (var animation in m_Animations)
        {
            animation.Dispose();
        }
	}

	private float GetCrossProduct(float v1, float v2, float v3)
	{
		return ((v1 * v3) / v2);
	}
}
