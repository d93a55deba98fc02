/*
 * Moves an object along a cubic Bezier path from PathInfos over LifeTime seconds while spinning
 * its Visual. At the end it invokes OnGround, snaps to the end point and disables itself, so
 * FixedUpdate stops.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThrowableObject : MonoBehaviour {

	public float LifeTime;
	public Shell.ShellPathInfos PathInfos;
	public GameObject Visual;

	public Action<ThrowableObject> OnGround;

	private float m_timer;

	void FixedUpdate ()
	{
		// Normalized progress: LifeTime 2 with 0.02 s steps advances 0.01 per step.
		m_timer += Time.deltaTime / LifeTime;

		if (m_timer < 1)
		{
			transform.position = Vectrosity.VectorLine.GetBezierPoint3D(ref PathInfos.PositionStart, ref PathInfos.AnchorStart, ref PathInfos.PositionEnd, ref PathInfos.AnchorEnd, m_timer);
			Visual.transform.rotation = Quaternion.Euler(30.0f, 45f, m_timer * 1000.0f);
		}
		else
		{
			// Runs in the same step that disables the component, so a listener sees it before the
			// snap to PositionEnd.
			if (OnGround != null)
			{
				OnGround(this);
			}

			m_timer = 1;

			transform.position = PathInfos.PositionEnd;
			Visual.transform.rotation = Quaternion.Euler(30.0f, 45f, 0);

			enabled = false;
		}
	}
}
