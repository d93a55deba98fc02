/*
 * Caps the frame rate at 60, hides each EnableAfterLoadings object on Awake, and moves to
 * levelCreation when screen input 0 goes down.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginScene : MonoBehaviour
{
    public List<GameObject> EnableAfterLoadings;
    public List<GameObject> DisableAfterLoadings;

    void Awake()
    {
        Application.targetFrameRate = 60;
        foreach (GameObject lGo in EnableAfterLoadings)
        {
            lGo.SetActive(false);
        }
    }

    void Start()
    {

    }


    void Update()
    {
        GameObject players = GameObject.Find("Players");
        // Input is neither polled nor acted on while any object named Players exists.
        if (players != null)
            return;
        players = GameObject.Find("Players");
        if (players != null)
            return;

        InputsManager.Instance.Update();
        if (InputsManager.Instance.InputScreen0.OnDown)
        {
            Application.LoadLevel("levelCreation");
        }
    }
}
