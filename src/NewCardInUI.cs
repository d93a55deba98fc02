/*
 * Handles a newly received card shown in the collection UI. Pressing it plays its vanish
 * animation. When the card belongs to a board, the press also records the part as collected, logs
 * it to analytics and tells the board.
 */
using System;
using UnityEngine;

public class NewCardInUI : MonoBehaviour
{
	public GameObject Background;

	public GameObject Shadow;

	public SpriteAnimable Animator;

	public CollectionPart Part;

	public CollectionBoard Parent;

	public void OnPress(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		// Removing the scale tween and the collider first stops the card from animating further or
		// being pressed a second time.
		UnityEngine.Object.DestroyImmediate(base.GetComponent<TweenScale>());
		UnityEngine.Object.Destroy(base.collider);
		this.StartVanishAnimation();
		if (this.Parent != null)
		{
			GameTools.Player.Collection.CollectPart(this.Part.Parent.ID, this.Part.ID);
			Analytics.Instance.UnveilCardReceived(this.Part.Parent.ID + "_" + this.Part.ID);
			this.Parent.OnUICardCollected(base.gameObject, this.Part);
		}
	}

	private void StartVanishAnimation()
	{
		this.Animator.PlayAnimation("Pressed");
		AudioController.Play("Gui_Collection_CardAnim");
	}

	public void DestroyObject()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
