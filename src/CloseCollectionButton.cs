/*
 * Closes the collection: Root.OnClose runs as a coroutine on NetworkWrapper's instance, the front
 * menu and collection are hidden, and the vertical scrollbar is made transparent and deactivated.
 */
using UnityEngine;

public class CloseCollectionButton : MonoBehaviour
{
	public UIDraggablePanel		DragPanel;
	public CollectionRoot		Root;

	public void				CloseCollection()
	{
		NetworkWrapper.Instance.StartCoroutine(Root.OnClose());
		LevelCreation.Instance.OnHideFrontMenu();
		LevelCreation.Instance.HideCollection();

		DragPanel.verticalScrollBar.alpha 					= 0f;
		DragPanel.verticalScrollBar.gameObject.SetActive(false);
	}
}
