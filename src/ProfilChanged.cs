/*
 * Component whose Start and Update are empty, so it does no work.
 */
using UnityEngine;

public class ProfilChanged : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
