/*
 * On start, loads the Login scene additively over the tutorial scene.
 */
using UnityEngine;

public class TutorialSceneManager : MonoBehaviour 
{
    void Start()
    {
        Application.LoadLevelAdditive("Login");
    }

    void Update()
    {

    }
}
