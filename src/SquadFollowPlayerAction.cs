/*
 * Running behavior that keeps the owner squad following the nearest player squad. Every 0.1 s,
 * unless the squad is stopped to fire, it picks that squad by center of mass and updates a heading
 * toward the next navmesh path corner, bent away from nearby walls. It then orders a move 10 units
 * along the heading, rotates each unit's formation offset to face it, and stores the offsets back
 * in the squad's unrotated frame. The four static rotations are shared by all instances and built
 * once. Per-instance heading, timer and path are set up on the first update after construction or
 * Reset.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadFollowPlayerAction : BehaviorNode
{
	/// <summary>
	/// Seconds between steering updates; updates in between return Running without work.
	/// </summary>
	private const float UpdateDelay = 0.1f;
	/// <summary>
	/// Length of the side rays that probe for Not Walkable geometry.
	/// </summary>
	private const float DistanceFromWalls = 12f;
	/// <summary>
	/// Negative, so a close wall pushes the heading away from it: a hit at 4 on the right gives (12
	/// - 4) * -2 = -16 along the right direction.
	/// </summary>
	private const float PushCoef = -2f;
	/// <summary>
	/// Multiplied by 0.1 in ComputeDirection, so each steering update moves the heading only 1.5%
	/// toward the new wall-adjusted vector.
	/// </summary>
	private const float LerpMove = 0.15f;

	/// <summary>
	/// Guards the one-time creation of the four vertical-axis rotations shared by every instance.
	/// </summary>
	private static bool s_quaternionInitialized;
	private static Quaternion s_right;
	private static Quaternion s_left;
	private static Quaternion s_right45;
	private static Quaternion s_left45;

	private bool m_initialized = false;
	/// <summary>
	/// Heading kept between updates so ComputeDirection blends from the previous value; it starts
	/// as zero.
	/// </summary>
	private Vector3 m_direction;
	
	/// <summary>
	/// Path buffer reused by NavMesh.CalculatePath on every steering update.
	/// </summary>
	private NavMeshPath m_path;

	public SquadFollowPlayerAction()
	{
	}

	/// <summary>
	/// Marks the owner as a follower squad. Reset leaves the timer at float.MaxValue, so zeroing it
	/// here is what lets the first update after Initialise steer at once.
	/// </summary>
	private void Initialise()
	{
		if (!s_quaternionInitialized)
		{
			s_quaternionInitialized = true;
			s_right = Quaternion.AngleAxis(90f, Vector3.up);
			s_left = Quaternion.AngleAxis(-90f, Vector3.up);
			s_right45 = Quaternion.AngleAxis(45f, Vector3.up);
			s_left45 = Quaternion.AngleAxis(-45f, Vector3.up);
		}

		m_initialized = true;
		m_nextTimer = 0;
		Squad me = CurrentOwner as Squad;

		me.FollowerSquad = true;

		m_path = new NavMeshPath();
	}

	/// <summary>
	/// Time.time after which the next steering update may run.
	/// </summary>
	float m_nextTimer = 0;
	protected override NodeState UpdateInternal()
	{
		Squad me = CurrentOwner as Squad;

		if (!m_initialized)
		{
			Initialise();
		}

		// The timer is not advanced while firing, so steering resumes on the first update after
		// firing stops.
		if (me.IsStoppedToFire)
		{
			return NodeState.Running;
		}

		if (m_nextTimer > Time.time)
		{
			return NodeState.Running;
		}
		
		me.ComputeCenterOfMass();
		Vector3 position = me.CenterOfMass;

		Squad playerSquad = GetPlayerSquad(position);

		// Fails only when no player squad exists; the timer is untouched, so the next run retries
		// at once.
		if (playerSquad == null)
		{
			return NodeState.Fail;
		}

		m_nextTimer = Time.time + UpdateDelay;
		ComputeDirection(position, playerSquad.CenterOfMass);
		// ComputeDirection leaves the heading unchanged when no complete path exists, so it can
		// still be zero on a first run; fall back to aiming straight at the player squad.
		if (m_direction.Equals(Vector3.zero))
		{
			m_direction = playerSquad.CenterOfMass - position;
		}
		m_direction.Normalize();

		SoldiersManager.Instance.MoveSquadLastFormation(me, position + m_direction * 10);
		// Read after the move order but before the center is recomputed, so Destination builds on
		// this value while TargetPosition builds on the earlier position.
		Vector3 originCenterOfMass = me.CenterOfMass;

		// Orients formation offsets to the heading; the fixed -225° yaw is on the right of the
		// product, so it is applied to each offset before the look rotation.
		Quaternion quaternion = Quaternion.LookRotation(m_direction, Vector3.up) * Quaternion.Euler(0f, -225f, 0f);
		foreach (Unit unit in me.Units)
		{
			unit.Destination = originCenterOfMass + quaternion * unit.OriginalOffset;
			unit.TargetPosition = position + quaternion * unit.OriginalOffset;
		}

		// Re-measure the center and express each TargetPosition relative to it with the rotation
		// undone, so OriginalOffset stays in the unrotated frame that the next update rotates
		// again.
		me.ComputeCenterOfMass();
		position = me.CenterOfMass;

		quaternion = Quaternion.Inverse(quaternion);
		foreach (Unit unit in me.Units)
		{			
			unit.OriginalOffset = quaternion * (unit.TargetPosition - position);
		}

		return NodeState.Running;
	}

	/// <summary>
	/// Updates m_direction in place: the vector to the next path corner, plus push-away terms for
	/// walls on either side, blended into the old heading. It returns without change if the path is
	/// incomplete or has no corners.
	/// </summary>
	private void ComputeDirection(Vector3 position, Vector3 destination)
	{
		Vector3 resWall = Vector3.zero;

		bool bPathExists = NavMesh.CalculatePath(position, destination, SoldiersManager.NavmeshPassableMask, m_path);
       	if (bPathExists && m_path.status == NavMeshPathStatus.PathComplete)
		{
			// With two or more corners, corner 1 is the next point to reach after the start; a
			// lone corner is used as-is.
			if (m_path.corners.Length >= 2)
			{
				resWall = m_path.corners[1] - position;
			}
			else if (m_path.corners.Length == 1)
			{
				resWall = m_path.corners[0] - position;
			}
			else
			{
				return;
			}
		}
		else
		{
			return;
		}
		
		float distance;

		// Side probes are built from the previous heading, not from the new path vector.
		Vector3 rightDir = s_right * m_direction;
		rightDir.Normalize();

		Vector3 leftDir = s_left * m_direction;
		leftDir.Normalize();

		RaycastHit hit;
		Ray ray = new Ray(position, rightDir);
		if (Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
		{
			Debug.DrawLine(position, position + rightDir * DistanceFromWalls, Color.green, DistanceFromWalls);
			
			distance = DistanceFromWalls - hit.distance;
			distance *= PushCoef;

			Debug.DrawLine(position, position + rightDir * distance, Color.red, distance);

			resWall += rightDir * distance;
		}
		else
		{
			// If the perpendicular ray is clear a 45° ray is tried instead; its hit still pushes
			// along the pure right direction.
			Vector3 rightDir45 = s_right45 * m_direction;
			rightDir45.Normalize();
			ray = new Ray(position, rightDir45);
			if (Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
			{
				Debug.DrawLine(position, position + rightDir45 * DistanceFromWalls, Color.green, DistanceFromWalls);
				
				distance = DistanceFromWalls - hit.distance;
				distance *= PushCoef;
				
				Debug.DrawLine(position, position + rightDir * distance, Color.red, distance);

				resWall += rightDir * distance;
			}
			else
			{
				Debug.DrawLine(position, position + rightDir45 * DistanceFromWalls, Color.black, DistanceFromWalls);
			}
		}
		
		ray = new Ray(position, leftDir);
		if (Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
		{
			Debug.DrawLine(position, position + leftDir * DistanceFromWalls, Color.blue, DistanceFromWalls);
			
			distance = DistanceFromWalls - hit.distance;
			distance *= PushCoef;
			
			Debug.DrawLine(position, position + leftDir * distance, Color.cyan, distance);

			resWall += leftDir * distance;
		}
		else
		{
			Vector3 leftDir45 = s_left45 * m_direction;
			leftDir45.Normalize();
			ray = new Ray(position, leftDir45);
			if (Physics.Raycast(ray, out hit, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
			{
				Debug.DrawLine(position, position + leftDir45 * DistanceFromWalls, Color.blue, DistanceFromWalls);
				
				distance = DistanceFromWalls - hit.distance;
				distance *= PushCoef;
				
				Debug.DrawLine(position, position + leftDir * distance, Color.cyan, distance);

				resWall += leftDir * distance;
			}
			Debug.DrawLine(position, position + leftDir45 * DistanceFromWalls, Color.black, DistanceFromWalls);
		}

		// Blend factor is 0.015: old heading (1,0,0) and resWall (0,0,10) give (0.985,0,0.15),
		// which the caller then normalizes.
		m_direction = Vector3.Lerp(m_direction, resWall, LerpMove * 0.1f);
		Debug.DrawLine(position, position + m_direction);
	}

	/// <summary>
	/// Clears initialization so the next update re-runs Initialise, which overwrites the MaxValue
	/// timer.
	/// </summary>
	public override void Reset()
	{
		m_initialized = false;
		m_nextTimer = float.MaxValue;
	}

	/// <summary>
	/// Returns the player squad whose stored CenterOfMass is nearest by squared distance, or null
	/// if there is none; it does not recompute any center.
	/// </summary>
	private static Squad GetPlayerSquad(Vector3 position)
	{
		float min = float.MaxValue;
		Squad result = null;
		for (int i = 0; i < SoldiersManager.Instance.SquadCount; i++)
		{
			Squad s = SoldiersManager.Instance.GetSquad(i);
			if (s.Team == BehaviorAreaFilter.EntityTeam.Player)
			{
				float distance = (position - s.CenterOfMass).sqrMagnitude;
				if (distance < min)
				{
					min = distance;
					result = s;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The copy carries no state and initializes itself on its first update.
	/// </summary>
	protected override BehaviorNode CopyInternal()
	{
		SquadFollowPlayerAction node = new SquadFollowPlayerAction();

		return node;
	}
}
