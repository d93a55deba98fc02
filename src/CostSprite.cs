using UnityEngine;

public class CostSprite : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		SetDepth();
	}

	/// <summary>
	/// Sets the depth in function of the parent's position and this sprite's position
	/// </summary>
	private void SetDepth()
	{
		// Depth grows as the parent sits lower (smaller y) and is offset by 4096 so it stays
		// positive for parents within 4096 units, e.g. parent y=-100 and child y=20 give
		// 4196-20=4176.
		int topDepthOffset = -(int)transform.parent.localPosition.y + 4096;
		int childDepthOffset = (int)transform.localPosition.y;
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		int depth = topDepthOffset - childDepthOffset;
		foreach (UISprite sprite in sprites)
		{
			sprite.depth = depth;
		}
		// GetComponentsInChildren already includes this object's own UISprite, so this line sets
		// the same depth again.
		GetComponent<UISprite>().depth = depth;
	}

	public void OnPress(bool pressed)
	{
		if (LevelCreation.Instance != null)
		{
			if (pressed)
			{
				LevelCreation.Instance.DrawTips("CostPastilleRoot", 1, 0.2f, new string[] { "Tuto_52" }); 
			}
		}
	}
}
