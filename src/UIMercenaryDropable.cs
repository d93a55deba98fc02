using UnityEngine;

/// <summary>
/// A mercenary card being dragged in the attack screen. It follows the finger (unless CanMove is
/// off) and acts when the finger is lifted: with AddMercenary it hires the mercenary if dropped on
/// the player's soldier, otherwise it dismisses the current mercenary unless dropped back on the
/// soldier. With CanMove off it just slides to the "MercsRemoveDestination" marker, fading out.
/// </summary>
public class UIMercenaryDropable : MonoBehaviour
{
    private const float RemoveDuration = 0.4f;

    public MercenariesManager.MercenaryInfos MercenaryInfos;
    public bool AddMercenary = true;
    public bool CanMove = true;

    public readonly Vector2 Offset = new Vector2(0, 60);

    private Camera m_cameraUI;
    private bool m_dragging;

    public void StartDragging()
    {
        GameObject panel = GameObject.Find("ItemPanel");
        if (panel != null)
        {
            GenericTool.SetParentNGUI(gameObject, panel);
        }
        GameObject cameraUI = GameObject.Find("CameraUI");
        m_cameraUI = cameraUI != null ? cameraUI.GetComponent<Camera>() : null;

        if (!CanMove)
        {
            if (!AddMercenary)
            {
                MercenariesManager.MercenarySelected = -1;
            }
            GameObject destination = GameObject.Find("MercsRemoveDestination");
            if (destination != null)
            {
                TweenPosition.Begin(gameObject, RemoveDuration, transform.parent != null ? transform.parent.InverseTransformPoint(destination.transform.position) : destination.transform.position);
            }
            TweenAlpha.Begin(gameObject, RemoveDuration, 0f);
            Destroy(gameObject, RemoveDuration);
            return;
        }

        m_dragging = true;
        MenusManager.Instance.IsUsed = true;
        SetPosition();
    }

    private void Update()
    {
        if (!m_dragging)
        {
            return;
        }
        SetPosition();
        if (!InputsManager.Instance.InputScreen0.IsDown)
        {
            EndDragging();
        }
    }

    private void SetPosition()
    {
        if (m_cameraUI == null)
        {
            return;
        }
        Ray ray = m_cameraUI.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position + Offset);
        Plane plane = new Plane(new Vector3(0.0f, 0.0f, 1.0f), 0.0f);
        float distance;
        if (plane.Raycast(ray, out distance))
        {
            transform.position = ray.origin + distance * ray.direction;
        }
    }

    private void EndDragging()
    {
        m_dragging = false;
        bool onSoldier = IsOverSoldier();
        if (AddMercenary)
        {
            if (onSoldier && MercenaryInfos != null)
            {
                MercenariesManager.MercenarySelected = MercenaryInfos.Index;
            }
        }
        else if (!onSoldier)
        {
            MercenariesManager.MercenarySelected = -1;
        }
        // Dropped off the soldier, the picked card is given back, so it can be dragged again.
        if (!onSoldier && MercenarySelector.CurrentSelected != null)
        {
            MercenarySelector.CurrentSelected.UnSelect();
        }
        Destroy(gameObject);

        MenusManager.Instance.IsUsed = false;
    }

    /// <summary>
    /// True when the finger is over the player's soldier (a collider carrying MacroSoldierAttack).
    /// </summary>
    private static bool IsOverSoldier()
    {
        if (Camera.main == null)
        {
            return false;
        }
        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
        RaycastHit hit;
        return Physics.Raycast(ray, out hit) && hit.collider.gameObject.GetComponent<MacroSoldierAttack>() != null;
    }
}
