/*
 * Names the particle effect and destroys it 0.1 s before its duration ends.
 */
using UnityEngine;

public class Impact : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        gameObject.name = "Impact " + Time.time + " Duration " +  particleSystem.duration.ToString();
		Destroy (gameObject, particleSystem.duration -.1f);
	}
}
