using UnityEngine;

/// <summary>
/// HUD marker of one of the player's squads: kept over the squad's centre on the HUD camera.
/// </summary>
public class PlayerSquadUI : MonoBehaviour
{
    public Squad Squad;

    private void LateUpdate()
    {
        if (Squad == null)
        {
            return;
        }
        // As WorldToUI: through the viewport from the game camera to the HUD camera, flat on the HUD.
        Vector3 viewport = Camera.main.WorldToViewportPoint(Squad.CenterOfMass);
        viewport.z = 0f;
        transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(viewport);
        GenericTool.SetZLocal(transform, 0f);
    }
}
