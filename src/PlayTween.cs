/*
 * Enables every UITweener whose tweenGroup equals TweenGroup on the direct children of a named
 * scene object. The object's own components and deeper descendants are not searched, and a missing
 * object still yields Success.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class PlayTween : BehaviorNode
{
	public int TweenGroup;
	public string GameObjectName;

	public PlayTween()
		: base()
	{
	}

	/// <summary>
	/// Used by CopyInternal so a copy carries both settings.
	/// </summary>
	public PlayTween(string gameObjectName, int tweenGroup)
		: base()
	{
		this.GameObjectName = gameObjectName;
		this.TweenGroup = tweenGroup;
	}

	public override string TypeName
	{
		get
		{
			return "PlayTween";
		}
	}

	protected override NodeState UpdateInternal()
	{
		GameObject go = GameObject.Find(GameObjectName);
		if (go == null)
		{
			return NodeState.Success;
		}

		for (int i = 0; i < go.transform.childCount; i++)
		{
			Transform child = go.transform.GetChild(i);
			UITweener[] tweeners = child.GetComponents<UITweener>();

            foreach (UITweener tweener in tweeners)
			{
				// Tweeners in other groups are left as they are, not disabled.
				if (tweener.tweenGroup == TweenGroup)
				{
					tweener.enabled = true;
				}
			}
		}

		return NodeState.Success;
    }

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		PlayTween node = new PlayTween(this.GameObjectName, this.TweenGroup);

		return node;
	}
}
