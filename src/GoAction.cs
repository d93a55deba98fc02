using UnityEngine;

/// <summary>
/// The "Go" signal at the start of a fight: it sets the side the attack goes towards, which
/// ClassicGameplay.Orientation keeps for the strikes launched later, and shows the Go feedback
/// turned that way.
/// </summary>
public static class GoAction
{
	/// <summary>
	/// None (the default) is no particular side.
	/// </summary>
	public enum Direction
	{
		None,
		Left,
		Right,
		Top,
		Bottom
	}

	private const string FeedbackPath = "Feedbacks/Go";

	public static void CreateGo(Direction direction)
	{
		ClassicGameplay.Instance.Orientation = direction;
		if (direction == Direction.None)
		{
			return;
		}

		GameObject prefab = Resources.Load(FeedbackPath) as GameObject;
		if (prefab == null)
		{
			return;
		}

		// Top is the world's forward (+z); the others turn about the vertical axis.
		float yaw = 0f;
		switch (direction)
		{
			case Direction.Right:
				yaw = 90f;
				break;
			case Direction.Bottom:
				yaw = 180f;
				break;
			case Direction.Left:
				yaw = 270f;
				break;
		}

		GameObject go = Object.Instantiate(prefab, Vector3.zero, Quaternion.Euler(0f, yaw, 0f)) as GameObject;
		go.name = "Go";
	}
}
