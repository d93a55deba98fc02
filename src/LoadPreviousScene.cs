/*
 * On press, loads the scene recorded in ScenesManager.LastScene, falling back to CreationMap when
 * none is recorded.
 */
using UnityEngine;

public class LoadPreviousScene : MonoBehaviour
{
    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
			if(string.IsNullOrEmpty(ScenesManager.LastScene))
				Application.LoadLevel("CreationMap");
			else
            	Application.LoadLevel(ScenesManager.LastScene);
        }
    }
}
