using UnityEngine;

/// <summary>
/// Badge put on a button to flag something new or a tip to read: the same badge with either icon.
/// The icon is a child sprite that can be turned on its own.
/// </summary>
public class NewPastilleBehavior : MonoBehaviour
{
    public UISprite Icon;
    public string NewIconName = "Pastille_New";
    public string HelpIconName = "Pastille_Help";

    private void Awake()
    {
        if (Icon == null)
        {
            Icon = GetComponentInChildren<UISprite>();
        }
    }

    public void setNewIcon()
    {
        SetIcon(NewIconName);
    }

    public void setHelpIcon()
    {
        SetIcon(HelpIconName);
    }

    public void SetIconRotation(Quaternion rotation)
    {
        if (Icon != null)
        {
            Icon.transform.localRotation = rotation;
        }
    }

    private void SetIcon(string spriteName)
    {
        if (Icon != null)
        {
            Icon.spriteName = spriteName;
        }
    }
}
