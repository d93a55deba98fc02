/*
 * On every late update, this keeps the object over WorldPosition, converting through UI.Instance
 * and the main camera. It deactivates the object once LifeTime runs out.
 */
using UnityEngine;

class WorldToScreenSprite : MonoBehaviour
{
	public Vector3 WorldPosition = new Vector3();
	public float LifeTime;

	void LateUpdate()
	{
		Vector2 pos = (Vector2)UI.Instance.ComputeScreenPosition(WorldPosition) ;
		transform.position = Camera.main.ScreenToWorldPoint(pos);

		LifeTime -= Time.deltaTime;
		if(LifeTime < 0)
		{
			gameObject.SetActive(false);
		}

	}
}
