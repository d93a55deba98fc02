using UnityEngine;

public class WheelRotate : MonoBehaviour
{
    public float speed;
    public float amplitude;

    private float rPhase;
    private Vector3 initRotation;
    // Use this for initialization
    void Start()
    {
        // Phase is in radians, 0 to about pi, so several wheels sharing speed and amplitude sway
        // out of step.
        rPhase = Random.Range(0, 3.14f); //add a random phase to make them different
        initRotation = transform.localRotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        float x = Mathf.Sin((Time.time * speed + rPhase)) * amplitude;
        // The quarter-period offset makes y follow a cosine of x, tracing a circle of radius
        // amplitude rather than a line.
        float z = Mathf.Sin((Time.time * speed + (1.570f) + rPhase)) * amplitude; //+ 1.570 == PI/2, apply offset
        // Offsets are added to the rotation read at Start, so the sway stays centred on the
        // authored pose.
        transform.localRotation = Quaternion.Euler(new Vector3(initRotation.x + x, initRotation.y + z, initRotation.z));
    }
}
