/*
 * Behaviour-tree step that switches the classic gameplay between its Cinematic and Playing states.
 * It sets the UI's cinematic camera flag to match, then succeeds at once.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
[CategorizeClass("Macro")]
public class ActiveCinematicModeAction : BehaviorNode
{
	public bool Active;
	public bool ClassicCameraMovement = false;

	protected override NodeState UpdateInternal()
	{
		if (Active)
		{
			ClassicGameplay.Instance.State = ClassicGameplay.GameState.Cinematic;
			UI.Instance.ClassicCamMoveInCinematic = true;
		}
		else
		{
			ClassicGameplay.Instance.State = ClassicGameplay.GameState.Playing;	
			UI.Instance.ClassicCamMoveInCinematic = false;
		}
		
		return NodeState.Success;
	}
	
	protected override BehaviorNode CopyInternal()
	{
		// Clones copy both public flags, so a copied tree acts on the same settings.
		ActiveCinematicModeAction newAction = new ActiveCinematicModeAction();
		newAction.Active = Active;
		newAction.ClassicCameraMovement = ClassicCameraMovement;
		
		return newAction;
	}
}
