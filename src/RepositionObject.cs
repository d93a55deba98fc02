using UnityEngine;

/// <summary>
/// Keeps another object stuck to this one: each frame GameObject is placed ForwardOffset along this
/// object's forward axis plus Offset from it.
/// </summary>
public class RepositionObject : MonoBehaviour
{
    public GameObject GameObject;
    public Vector3 Offset;
    public float ForwardOffset;

    private void LateUpdate()
    {
        if (GameObject == null)
        {
            return;
        }
        GameObject.transform.position = transform.position + transform.forward * ForwardOffset + Offset;
    }
}
