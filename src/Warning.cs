using UnityEngine;

/// <summary>
/// Script representing the Sprite showing the direction of a Squad when it is offscreen. A Squad the player hasn't spawned yet, basically.
/// </summary>
public class Warning : MonoBehaviour
{
    /// <summary>
    /// Squad the Warning is focused on.
    /// </summary>
    public Squad Squad;

    /// <summary>
    /// Sprite of the warning.
    /// </summary>
    public UISprite FrontSprite;

    /// <summary>
    /// Prepare the position of the sprite on the Camera and see if the Step behavior switch is activated. For each couple <Warning,Squad>
    /// in the scene will call this one and only one time.
    /// </summary>
    public void Initialize()
    {
        // The marker exists only for a squad that is not empty, is off screen, and only when
        // stealth is off.
        bool onScreen = this.IsOnScreen();
        if (this.Squad.Count == 0 || onScreen || GlobalsVariables.Stealth)
        {
            // Destroy is deferred, so UpdatePosition still runs once this frame.
            Destroy(this.gameObject);
        }
        this.UpdatePosition();
    }

    /// <summary>
    /// Check if the squad is on screen to destroy it and update the squad's position.
    /// </summary>
    private void Update()
    {
        bool onScreen = this.IsOnScreen();
        if (this.Squad.Count == 0 || onScreen)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.UpdatePosition();
        }
    }

    /// <summary>
    /// Get the center of the squad, project it on the camera variable and make sure that the sprite is on the left and right edges of the screen and not
    /// too top nor bottom. Apply finally the changes.
    /// </summary>
    private void UpdatePosition()
    {
        // The clamp keeps the marker within 5% of the side edges and 10% of the top and bottom
        // edges, pointing toward the squad.
        Vector3 position = Camera.main.WorldToViewportPoint(this.Squad.CenterOfMass);
        position.z = 0.0f;
        position.x = Mathf.Clamp(position.x, 0.05f, 0.95f);
        position.y = Mathf.Clamp(position.y, 0.1f, 0.9f);
        this.transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(position);
        GenericTool.SetZLocal(this.transform, 0f);
    }

    /// <summary>
    /// Check if the squad is currently on the screen or not.
    /// </summary>
    /// <returns></returns>
    private bool IsOnScreen()
    {
        // Points behind the camera can project into 0..1 too and count as on screen.
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(this.Squad.CenterOfMass);
        return viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
    }
}
