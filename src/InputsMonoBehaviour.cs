using UnityEngine;

public class InputsMonoBehaviour : MonoBehaviour {
    public bool m_UpdateMenuToo = false;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		InputsManager.Instance.Update();
		// Menus update after inputs in the same frame, and only when this flag is set.
		if(m_UpdateMenuToo)
			MenusManager.Instance.Update();
	}

}
