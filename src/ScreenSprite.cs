/*
 * Keeps a sprite at a screen position given for a 1280×800 layout, scaling it with the main
 * camera's orthographic size unless an exPixelPerfect component is present.
 */
using UnityEngine;

public class ScreenSprite : MonoBehaviour
{
    private const float DefaultOrthoSize = 16f;

    public Vector2 Position;
    public float ScaleFactor = 1f;

    private void Awake()
    {
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Position.x, Position.y, 0f));
    }

    private void LateUpdate()
    {
        // Position (640, 400) on a 1920×1080 screen maps to pixel (960, 540).
        float x = Position.x * Screen.width/1280;
        float y = Position.y * Screen.height/800;
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0f));

        if (GetComponent<exPixelPerfect>() == null)
        {
            // Ortho size 8 with ScaleFactor 1 gives scale 0.5.
            float orthoSize = Camera.main.orthographicSize / DefaultOrthoSize;
            transform.localScale = new Vector3(orthoSize * ScaleFactor, orthoSize * ScaleFactor, 1f);
        }
    }
}
