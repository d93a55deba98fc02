/*
 * Inspector settings holder for a turtle unit: CreateUnit hands the UnitMonoBehaviour base a new
 * Turtle, and TurtleSquad reads this component's speed, door timing, retreat and stop-to-shoot
 * fields when it initializes a squad.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurtleMonoBehavior : UnitMonoBehaviour
{
	//Inspector
	[Header("Turtle object")]
	public List<GameObject> TurtleGameObjects;
	public GameObject TurtleDoorPivot;
	public float MoveDetectionRange;

	[Header("Turtle movement")]
	public float SpeedSlow = 50;
	public bool CanBackToDefense = true;

	[Header("Turtle shoot")]
	public int ShootDamage = 1000;
	public float BulletSpeed = 45f;
	public float BulletDistance = 80f;
	public float TimeToCloseDoor = 6;
	public bool StopToShoot = true;
	public float TurtleDeathFlashDuration = 0.2f;

	[Header("Turtle door animation")]
	public float TurtleDoorAnimationOpenDurationMin = 0.1f;
	public float TurtleDoorAnimationOpenDurationMax = 0.5f;
	public float TurtleDoorAnimationCloseDuration = 0.1f;

	[Header("Turtle death")]
	public TurtleDeathFx TurtleDeathFxGameObject;
	public AnimationCurve TurtleDoorAnimationCurve;

	[Header("Turtle animation")]
	public float TurtleUpDownMin = 0.3f;
	public float TurtleUpDownMax = 0.5f;
	public float TurtleRightLeftAngleXMin = 4;
	public float TurtleRightLeftAngleXMax = 8;
	public float TurtleRightLeftAngleYMin = 2;
	public float TurtleRightLeftAngleYMax = 5;
	public float TurtleRightLeftAngleZMin = 5;
	public float TurtleRightLeftAngleZMax = 10;
	public float TurtleRightLeftPhasePeriod = 0.3f;

	[Header("In game info")]
	public int InGameLife;
	public int InGameIndex;
	public bool Focusable;

	protected override Unit CreateUnit()
	{
		return new Turtle();
	}

	void Awake()
	{
		// Forwards to the base Awake so its setup still runs when Unity calls this method.
		base.Awake();
	}
}
