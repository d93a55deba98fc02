using UnityEngine;

public class Rotate : MonoBehaviour
{

    /// <summary>
    /// Degrees per second around each axis, so spin speed does not depend on frame rate.
    /// </summary>
    public Vector3 r;

	// Update is called once per frame
	void Update ()
    {
        transform.Rotate(r * Time.deltaTime);
    }
}
