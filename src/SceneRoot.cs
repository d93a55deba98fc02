/*
 * Normalizes a scene root on Awake: unless SceneManager.ForcedAwake is true, it deactivates every
 * direct child, keeps the root active, and resets position, rotation and scale to identity,
 * logging a warning for each value it changes.
 */
using UnityEngine;

/// <summary>Root object for a scene.</summary>
[AddComponentMenu("Robotnik/Scene Root")]
public class SceneRoot : MonoBehaviour {

    /// <summary>Unity method</summary>
    private void Awake() {
		if(SceneManager.ForcedAwake) {
			return;
		}

        // Deactivate all child gameobjects
        for (int i = 0; i < transform.childCount; ++i) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        // The root stays active because GameObject.Find, which SceneManager uses to locate roots
        // by name, returns only active objects.
        gameObject.SetActive(true);

        // Check state
        if (transform.position != Vector3.zero) {
            Debug.LogWarning(gameObject.name + " was not at position (0,0,0).");
            transform.position = Vector3.zero;
        }
        if (transform.rotation != Quaternion.identity) {
            Debug.LogWarning(gameObject.name + " had not rotation (0,0,0).");
            transform.rotation = Quaternion.identity;
        }
        if (transform.localScale != Vector3.one) {
            Debug.LogWarning(gameObject.name + " had not scale (1,1,1).");
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>Unity method</summary>
    private void OnDestroy() {
    }
}
