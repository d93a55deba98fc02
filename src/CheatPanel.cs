/*
 * Opens the cheat menu: the first press instantiates CheatRoot under RootParent with zero local
 * position and unit scale, and later presses only reactivate that same instance.
 */
using UnityEngine;
using SimpleJSON;

public class CheatPanel : MonoBehaviour 
{
    public GameObject CheatRoot;
    public Transform RootParent;

    private GameObject m_currentRoot;

    public void onPressed()
    {
        Resources.UnloadUnusedAssets();
        if (m_currentRoot == null)
        {
            m_currentRoot = Instantiate(CheatRoot) as GameObject;
            m_currentRoot.transform.parent = RootParent;
            m_currentRoot.transform.localPosition = Vector3.zero;
            m_currentRoot.transform.localScale = Vector3.one;
        }
        else
        {
            m_currentRoot.SetActive(true);
        }
    }
}
