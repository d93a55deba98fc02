/*
 * Unloads unused assets on start, then, once one second of accumulated frame time has passed,
 * loads the scene named by the static SceneToLoad.
 */
using UnityEngine;

public class EmptySceneControler : MonoBehaviour {

    public static string SceneToLoad;
    private float          m_waitTimer = 1.0f;
    
    void Start () {
        Resources.UnloadUnusedAssets();
    }
    
    void Update () {
        m_waitTimer -= Time.deltaTime;
        
        if ( m_waitTimer < 0.0f )
        {
            Application.LoadLevel( SceneToLoad );                
        }
    }
}
