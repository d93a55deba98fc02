using UnityEngine;

/// <summary>
/// Yielded from a coroutine, waits the given number of (scaled) seconds from its creation.
/// </summary>
public class WaitAction : CustomYieldInstruction
{
	private readonly float m_endTime;

	public WaitAction(float seconds)
	{
		m_endTime = Time.time + seconds;
	}

	public override bool keepWaiting
	{
		get { return Time.time < m_endTime; }
	}
}
