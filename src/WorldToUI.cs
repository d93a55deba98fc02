using UnityEngine;

/// <summary>
/// Projection of a sprite from the world to the FrontEnd camera on the UIRoot.
/// </summary>
public class WorldToUI : MonoBehaviour
{
    /// <summary>
    /// Position of the sprite in the world. 
    /// </summary>
    public Vector3 WorldPosition;
    
    /// <summary>
    /// Small offset from the world to the screen.
    /// </summary>
    public Vector3 Offset;

    /// <summary>
    /// Projection on the UI of the instanced component. Ensure that z axe is not different.
    /// </summary>
    private void LateUpdate()
    {
        // The viewport is used as the common space between the game camera and the UI camera. z is
        // then zeroed locally so the UI depth stays flat, and Offset is added in local units after
        // that.
        Vector3 vector = Camera.main.WorldToViewportPoint(WorldPosition);
        transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(vector);
        GenericTool.SetZLocal(transform, 0f);
        transform.localPosition += Offset;
    }
}
