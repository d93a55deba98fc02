/*
 * Drives one squad of turtle units as a block by moving the squad container toward a carrot point.
 * The carrot chases the target squad, a leading squad or a defense area, snaps to NavMesh corners
 * and is pushed off walls by side raycasts. Each unit walks to a placeholder parented to the
 * container, so the formation travels with it. A timed state machine opens and closes the doors of
 * the current front line, and when that line has no living unit it is killed and the next line
 * takes over until none remain. Initialize must run before the first Update, since it sets the
 * squad, the path object and the shared rotations.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurtleSquad : MonoBehaviour
{
	private const float UpdateDelay = 0.02f;
	private const float DistanceFromWalls = 12f;
	/// <summary>
	/// Negative, so a wall hit pushes the direction away from the side the ray struck: a wall 4
	/// units away gives (12 - 4) * -1 = -8 along that side.
	/// </summary>
	private const float PushCoef = -1;
	private const float LerpMove = 0.15f;
	/// <summary>
	/// Index of the front line whose doors open and whose survival is checked; it counts down, and
	/// reaching -1 means every line is gone.
	/// </summary>
	private int m_currentLine;
	private float m_speed;
	private Squad m_squad;
	private Vector3 m_targetPosition;
	private Vector3 m_oldDirection;
	private TurtleSquadState m_state;
	private float m_stateTime;
	private GameObject m_areaToDefend;
	private NavMeshPath m_path;
	private float m_timeToCloseDoor;
	private bool m_canBackToDefense;
	private bool m_stopToShoot;
	/// <summary>
	/// One placeholder per unit, kept in the same order as m_squad.Units, because Update pairs them
	/// by index.
	/// </summary>
	private readonly List<GameObject> m_fakeTurtles = new List<GameObject>();
	/// <summary>
	/// Squared distance from this squad's first unit to the first unit of soldier squad (0, 0),
	/// written by TurtleSquadManager for sorting.
	/// </summary>
	public float DistanceToPlayer;
	/// <summary>
	/// Set by TurtleSquadManager; while non-null this squad heads for that squad's center of mass
	/// at FollowSpeedFactor times its speed and halts within 20 units of it.
	/// </summary>
	public TurtleSquad SquadToFollow;
	public float FollowSpeedFactor;

	public Squad Squad
	{
		get { return m_squad; }
	}

	public TurtleSquadState State
	{
		get { return m_state; }
	}
	public void Initialize(Vector3 position, Squad squad, List<Vector3> positions)
	{
		// The four yaw rotations are static and shared by every squad, so only the first
		// Initialize builds them.
		if (s_quaternionInitialized == false)
		{
			s_quaternionInitialized = true;
			s_right = Quaternion.AngleAxis(90, Vector3.up);
			s_left = Quaternion.AngleAxis(-90, Vector3.up);
			s_right45 = Quaternion.AngleAxis(45f, Vector3.up);
			s_left45 = Quaternion.AngleAxis(-45f, Vector3.up);
		}
		m_squad = squad;
		squad.SquadContainer.transform.position = position;
		int index = 0;
		// The speed, door and behaviour fields are overwritten on each pass, so the last unit's
		// TurtleMono settings apply to the whole squad; positions needs at least as many entries
		// as there are units.
		foreach (Turtle unit in m_squad.Units)
		{
			m_speed = unit.TurtleMono.SpeedSlow * (1f + GlobalsVariables.TurtleSpeedupPercent / 100f);
			m_timeToCloseDoor = unit.TurtleMono.TimeToCloseDoor;
			m_canBackToDefense = unit.TurtleMono.CanBackToDefense;
			m_stopToShoot = unit.TurtleMono.StopToShoot;

			GameObject fakeTurtle = GameObjectExtension.Instantiate("FakeTurtle", squad.SquadContainer.transform.position + positions[index++], Quaternion.identity);
			// Parenting to the container makes each placeholder move along as Update shifts the
			// container.
			fakeTurtle.transform.parent = squad.SquadContainer.transform;
			m_fakeTurtles.Add(fakeTurtle);
		}

		Squad soldierSquad = SoldiersManager.Instance.GetSquad(0, 0);

		m_targetPosition = squad.SquadContainer.transform.position;
		m_currentLine = (int)Mathf.Sqrt(m_squad.Units.Count) - 1;
		m_path = new NavMeshPath();
	}

	/// <summary>
	/// Returns the first unit in list order whose door is open, or null when no door is open.
	/// </summary>
	public Turtle GetFirstLineOpened()
	{
		foreach (Turtle turtle in m_squad.Units)
		{
			if (turtle.IsOpenDoor == true)
			{
				return turtle;
			}
		}
		return null;
	}

	void Update()
	{
		// Squads that cannot retreat reacquire soldier squad (0, 0) whenever they have no target.
		if (m_canBackToDefense == false && m_squad.TargetSquad == null)
		{
			m_squad.TargetSquad = SoldiersManager.Instance.GetSquad(0, 0);
		}

		// Losing the target sends a retreating squad back to defend, unless it is already heading
		// there, waiting, or has its doors open.
		if (m_canBackToDefense && m_squad.TargetSquad == null && State != TurtleSquadState.BackToDefense && State != TurtleSquadState.Waiting && State != TurtleSquadState.DoorOpen)
		{
			SetState(TurtleSquadState.BackToDefense);
		}

		m_stateTime += Time.deltaTime;
		UpdateStates();

		// UpdateStates may have scheduled this object's destruction; in that state and in Waiting
		// the squad neither moves nor turns.
		if (State == TurtleSquadState.DestroyingLine || State == TurtleSquadState.Waiting)
		{
			return;
		}

		CheckLife();

		UpdateTargetPosition();
		Vector3 speedVector = m_targetPosition;
		Vector3 diff = speedVector - transform.position;
		diff.y = 0;
		float currentAngle = transform.localRotation.eulerAngles.y * Mathf.Deg2Rad;
		// Converts the planar offset to a Unity yaw where 0 faces +z: an offset (0, 0, 1) gives
		// -pi/2 + pi/2 = 0, and (1, 0, 0) gives pi/2, facing +x.
		float targetAngle = Mathf.Atan2(-diff.z, diff.x) + UnityConstants.HalfPI;
		float distAngle = GenericTool.GetDistanceAngle(currentAngle, targetAngle);

		float lerpCoef = 1f;
		// With the coefficient at zero the blend with m_oldDirection adds nothing, and diff keeps
		// its direction and length.
		lerpCoef = 0; // remove random movement
		float distToTarget = diff.magnitude;
		diff = diff / distToTarget;
		diff = diff + m_oldDirection * lerpCoef;
		diff.Normalize();
		diff *= distToTarget;

		if (distToTarget >= 0.001f)
		{
			float speed = m_speed;
			if (SquadToFollow != null)
			{
				speed *= FollowSpeedFactor;
				if (Vector3.Distance(transform.position, SquadToFollow.transform.position) < 20)
				{
					speed = 0;
				}
			}
			float distToMove = speed * Time.deltaTime;

			// At speed 60 and a 0.02 s frame the step is 1.2 units; with the carrot 10 units away
			// coef is 0.12 and the container moves exactly 1.2 units, otherwise it snaps onto the
			// carrot.
			if (GenericTool.GetDistanceWithoutYSq(speedVector, transform.position) > distToMove*distToMove)
			{
				float coef = distToMove / distToTarget;
				m_squad.SquadContainer.transform.position = new Vector3(m_squad.SquadContainer.transform.position.x + coef * diff.x, 0
					, m_squad.SquadContainer.transform.position.z + coef * diff.z);
			}
			else
			{
				m_squad.SquadContainer.transform.position = new Vector3(speedVector.x, 0, speedVector.z);
			}
		}

		//Fake units
		int index = 0;
		// Each unit's destination is its placeholder, matched by index, so units keep their
		// formation slots relative to the container.
		foreach (Turtle turtle in m_squad.Units)
		{
			Vector3 position = m_fakeTurtles[index++].transform.position;
			turtle.SetDestination(ref position);
		}

		//Look to first target
		if (State == TurtleSquadState.DoorOpen && m_stopToShoot && SoldiersManager.Instance.GetSquad(0, 0).FirstUnit != null)
		{
			// While stopped to shoot with doors open, the heading target becomes the first soldier
			// of squad (0, 0) instead of the carrot; the current angle is still the one read
			// above.
			diff = SoldiersManager.Instance.GetSquad(0, 0).FirstUnit.Position - transform.position;
			diff.y = 0;
			targetAngle = Mathf.Atan2(-diff.z, diff.x) + UnityConstants.HalfPI;
			distAngle = GenericTool.GetDistanceAngle(currentAngle, targetAngle);
		}

		// Turn rate in radians per second: 2.5 normally, 0.8 while doors are open; a 0.02 s frame
		// allows 0.05 or 0.016 radians.
		float speedModifier = 2.5f;
		if (State == TurtleSquadState.DoorOpen)
		{
			speedModifier = 0.8f;
		}
		float angleToMove = speedModifier * Time.deltaTime;
		// Snaps to the target heading when the remaining angle fits in this frame's step,
		// otherwise turns one step in the direction given by the sign of
		// GenericTool.GetDistanceAngle.
		if (Mathf.Abs(distAngle) <= angleToMove)
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x ,targetAngle * Mathf.Rad2Deg ,transform.eulerAngles.z);
		}
		else
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, (currentAngle + angleToMove * -Mathf.Sign(distAngle)) * Mathf.Rad2Deg, transform.eulerAngles.z);
		}
		m_oldDirection = diff;
	}

	/// <summary>
	/// Advances the state machine using m_stateTime, which SetState resets to zero on every change.
	/// </summary>
	void UpdateStates()
	{
		if (State == TurtleSquadState.Moving)
		{
			// Doors open only for a squad with no SquadToFollow, after at least 6 seconds of
			// moving, and once its target's center of mass is within 30 units.
			if (SquadToFollow == null && m_stateTime >= 6)
			{
				if (m_squad.TargetSquad == null)
				{
					return;
				}

				if (Vector3.Distance(m_squad.TargetSquad.CenterOfMass, transform.position) < 30f)
				{
					SetState(TurtleSquadState.DoorOpen);

					foreach (Turtle unit in m_squad.Units)
					{
						// Only units on the current front line open their doors; the other lines
						// stay closed.
						if (unit.Line.IndexLine == m_currentLine)
						{
							unit.OpenDoor();
						}
					}
				}
			}
		}
		else if (State == TurtleSquadState.DoorOpen)
		{
			// After m_timeToCloseDoor seconds the same front line closes and the squad moves
			// again.
			if (m_stateTime >= m_timeToCloseDoor)
			{
				SetState(TurtleSquadState.Moving);
				foreach (Turtle unit in m_squad.Units)
				{
					if (unit.Line.IndexLine == m_currentLine)
					{
						unit.CloseDoor();
					}
				}
			}
		}
		else if (State == TurtleSquadState.DestroyingLine)
		{
			// Waits 0.8 seconds after a line is killed before acting again.
			if (m_stateTime >= 0.8f)
			{
				// A line index below zero means CheckLife has removed the last line: the unit list
				// is cleared, which makes IsDead return true, and the whole squad object is
				// destroyed.
				if (m_currentLine < 0)
				{
					Squad.Units.Clear();
					Destroy(gameObject);
					return;
				}
				SetState(TurtleSquadState.Moving);
			}
		}
		else if (State == TurtleSquadState.BackToDefense)
		{
			if (m_areaToDefend == null)
			{
				// The defense area is looked up once by the first unit's AreaToDefend name and
				// cached for later frames and for UpdateTargetPosition.
				m_areaToDefend = GameObject.Find(m_squad.FirstUnit.AreaToDefend);
			}

			// Arriving within 5 units of the area parks the squad in Waiting until it gets a
			// target.
			if (Vector3.Distance(m_areaToDefend.transform.position, transform.position) < 5f)
			{
				SetState(TurtleSquadState.Waiting);
			}
		}
		else if (State == TurtleSquadState.Waiting)
		{
			if (m_squad.TargetSquad != null)
			{
				SetState(TurtleSquadState.Moving);
			}
		}
	}

	/// <summary>
	/// Runs on each moving frame: one unit on the current line with Life above zero ends the check.
	/// Otherwise that line is killed at once, the others play their surprise animation, all units
	/// stop, and m_currentLine drops so the next line becomes the front; a line index with no units
	/// counts as empty too.
	/// </summary>
	void CheckLife()
	{
		foreach (Turtle unit in m_squad.Units)
		{
			if (unit.Line.IndexLine == m_currentLine && unit.Life > 0)
			{
				return;
			}
		}
		//Line is empty
		foreach (Turtle unit in m_squad.Units)
		{
			if (unit.Line.IndexLine == m_currentLine)
			{
				unit.WaitLineKilled = false;
				unit.Kill(true, 0f);
			}
			else
			{
				unit.SurpriseAnimation();
			}
			unit.Stop();
		}
		m_currentLine--;
		SetState(TurtleSquadState.DestroyingLine);
	}

	/// <summary>
	/// True when no unit reports alive, including when the unit list is empty.
	/// </summary>
	public bool IsDead()
	{
		foreach (Turtle unit in Squad.Units)
		{
			if (unit.IsDead == false)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Moves the carrot m_targetPosition that Update follows: it picks a goal, advances the carrot
	/// toward it by this frame's step, replaces it with the next NavMesh corner when a path exists,
	/// and bends its direction away from nearby walls while keeping its distance.
	/// </summary>
	void UpdateTargetPosition()
	{
		Squad targetSquad = m_squad.TargetSquad;
		Vector3 targetPosition = Vector3.zero;

		// Each later assignment overrides the earlier ones: the target's first unit, then the
		// followed squad's center, then the squad's own position while stopped to shoot, then the
		// defense area; with none of these the goal stays at Vector3.zero.
		if (targetSquad != null && targetSquad.Count > 0)
		{
			targetPosition = targetSquad.FirstUnit.Position;
		}
		if (SquadToFollow != null)
		{
			targetPosition = SquadToFollow.Squad.CenterOfMass;
		}

		if (State == TurtleSquadState.DoorOpen && m_stopToShoot)
		{
			targetPosition = transform.position;
		}

		if (State == TurtleSquadState.BackToDefense)
		{
			targetPosition = m_areaToDefend.transform.position;
		}

		Vector3 newSpeedVector = targetPosition - transform.position;
		newSpeedVector.y = 0;

		float distToTarget = newSpeedVector.magnitude;
		float speed = m_speed * 1f;
		if (SquadToFollow != null)
		{
			speed *= FollowSpeedFactor;
			if (Vector3.Distance(transform.position, SquadToFollow.transform.position) < 20)
			{
				speed = 0;
			}
		}
		float distToMove = speed * Time.deltaTime;
		// The carrot moves from its previous spot along the squad-to-goal direction by distToMove,
		// or snaps onto the goal when that is within one step.
		if (GenericTool.GetDistanceWithoutYSq(targetPosition, transform.position) > distToMove * distToMove)
		{
			float coef = distToMove / distToTarget;
			m_targetPosition = new Vector3(m_targetPosition.x + coef * newSpeedVector.x, 0
				, m_targetPosition.z + coef * newSpeedVector.z);
		}
		else
		{
			m_targetPosition = new Vector3(targetPosition.x, 0, targetPosition.z);
		}

		m_path.ClearCorners();
		// CalculatePath reports whether a path was found; corners[0] is the start, so corners[1]
		// is the first waypoint to head for.
		bool visible = NavMesh.CalculatePath(transform.position, targetPosition, SoldiersManager.NavmeshPassableMask, m_path);
		if (m_path.status == NavMeshPathStatus.PathComplete && visible == false)
		{
			return;
		}

		if (visible)
		{
			//No obstacles. Follow player.
			if (m_path.corners.Length >= 2)
			{
				m_targetPosition = m_path.corners[1];
			}
		}

		newSpeedVector = m_targetPosition - transform.position;
		Vector3 originalVector = newSpeedVector;
		bool changeRight = false;
		bool changeLeft = false;
		// The original length is kept so the wall steering below changes only the direction.
		float magnitude = newSpeedVector.magnitude;

		// Side directions perpendicular to the desired heading, from the shared 90 and -90 degree
		// yaw rotations.
		Vector3 speedVectorRight = s_right * newSpeedVector;
		speedVectorRight.Normalize();
		Vector3 speedVectorLeft = s_left * newSpeedVector;
		speedVectorLeft.Normalize();

		RaycastHit hitResult;
		Vector3 vector3 = transform.position;
		Ray ray = new Ray(vector3, speedVectorRight);
		// A wall within 12 units on that side pushes the vector away by 12 minus the hit distance;
		// a hit at 4 units adds 8 units of push toward the opposite side.
		if (Physics.Raycast(ray, out hitResult, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
		{
			changeRight = true;
			Debug.DrawLine(vector3, vector3 + speedVectorRight * DistanceFromWalls, Color.green, DistanceFromWalls);

			float moveSize = DistanceFromWalls - hitResult.distance;
			moveSize = moveSize * PushCoef;
			Debug.DrawLine(vector3, vector3 + speedVectorRight * moveSize, Color.red, moveSize);

			newSpeedVector = newSpeedVector + speedVectorRight * moveSize;
			newSpeedVector.y = 0;
		}
		else
		{
			//Right45
			Vector3 speedVectorRight45 = s_right45 * newSpeedVector;
			speedVectorRight45.Normalize();
			// A 45 degree ray is cast only when the side ray misses, and a hit there still pushes
			// along the 90 degree side direction.
			ray = new Ray(vector3, speedVectorRight45);
			if (Physics.Raycast(ray, out hitResult, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
			{
				changeRight = true;
				Debug.DrawLine(vector3, vector3 + speedVectorRight45 * DistanceFromWalls, Color.green, DistanceFromWalls);

				float moveSize = DistanceFromWalls - hitResult.distance;
				moveSize = moveSize * PushCoef;
				Debug.DrawLine(vector3, vector3 + speedVectorRight * moveSize, Color.red, moveSize);

				newSpeedVector = newSpeedVector + speedVectorRight * moveSize;
				newSpeedVector.y = 0;
			}
			else
			{
				Debug.DrawLine(vector3, vector3 + speedVectorRight45 * DistanceFromWalls, Color.black, DistanceFromWalls);
			}
		}

		//Left
		ray = new Ray(vector3, speedVectorLeft);
		// The left side mirrors the right-hand checks.
		if (Physics.Raycast(ray, out hitResult, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
		{
			changeLeft = true;
			Debug.DrawLine(vector3, vector3 + speedVectorLeft * DistanceFromWalls, Color.blue, DistanceFromWalls);

			float moveSize = DistanceFromWalls - hitResult.distance;
			moveSize = moveSize * PushCoef;
			Debug.DrawLine(vector3, vector3 + speedVectorLeft * moveSize, Color.cyan, moveSize);

			newSpeedVector = newSpeedVector + speedVectorLeft * moveSize;
			newSpeedVector.y = 0;
		}
		else
		{
			//Left 45
			Vector3 speedVectorLeft45 = s_left45 * newSpeedVector;
			speedVectorLeft45.Normalize();
			ray = new Ray(vector3, speedVectorLeft45);
			if (Physics.Raycast(ray, out hitResult, DistanceFromWalls, 1 << LayerMask.NameToLayer("Not Walkable")))
			{
				changeLeft = true;
				Debug.DrawLine(vector3, vector3 + speedVectorLeft45 * DistanceFromWalls, Color.blue, DistanceFromWalls);

				float moveSize = DistanceFromWalls - hitResult.distance;
				moveSize = moveSize * PushCoef;
				Debug.DrawLine(vector3, vector3 + speedVectorLeft * moveSize, Color.cyan, moveSize);

				newSpeedVector = newSpeedVector + speedVectorLeft * moveSize;
				newSpeedVector.y = 0;
			}
			Debug.DrawLine(vector3, vector3 + speedVectorLeft45 * DistanceFromWalls, Color.black, DistanceFromWalls);
		}

		//Smooth target up
		newSpeedVector = Vector3.Lerp(newSpeedVector, newSpeedVector, LerpMove * UpdateDelay);

		Debug.DrawLine(vector3, vector3 + newSpeedVector);
		// Walls on both sides cancel the steering, so in a corridor the unsteered vector is used.
		if (changeRight)
		{
			if (changeLeft)
			{
				newSpeedVector = originalVector;
			}
		}

		newSpeedVector.Normalize();
		// Example: a carrot 10 units ahead pushed 8 units sideways is normalized and set back to
		// 10 units from the squad in the new direction.
		m_targetPosition = transform.position + newSpeedVector * magnitude;
	}

	/// <summary>
	/// Every state change restarts the state timer that UpdateStates compares against its delays.
	/// </summary>
	void SetState(TurtleSquadState state)
	{
		m_state = state;
		m_stateTime = 0f;
	}

	public enum TurtleSquadState
	{
		Waiting,
		Moving,
		DoorOpen,
		DestroyingLine,
		BackToDefense
	}

	/// <summary>
	/// Shared by all squads and set only by the first Initialize, which UpdateTargetPosition
	/// depends on.
	/// </summary>
	private static bool s_quaternionInitialized;
	private static Quaternion s_right;
	private static Quaternion s_left;
	private static Quaternion s_right45;
	private static Quaternion s_left45;
}
