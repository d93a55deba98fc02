/*
 * Exposes the camera that renders the boss; Start and Update do nothing.
 */
using UnityEngine;

public class BossRender : MonoBehaviour
{
    public Camera RenderCamera;

    void Start()
    {

    }

    void Update()
    {

    }
}
