/*
 * Behaviour-tree step that turns the gameplay overlay camera object on or off according to Active
 * and succeeds immediately; copies keep the flag.
 */
using UnityEngine;
using System;
using SimpleJSON;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class ActiveOverlayCamera : BehaviorNode 
{
	public bool Active = false;
	
	public ActiveOverlayCamera() 
	{
	}
	
	public ActiveOverlayCamera(bool active) 
	{
		Active = active;
	}
	
	protected override NodeState UpdateInternal()
	{
		ClassicGameplay.Instance.OverlayCamera.SetActive(Active);
		return NodeState.Success;
	}
	
	protected override BehaviorNode CopyInternal()
	{
		return new ActiveOverlayCamera(Active);
	}
}
