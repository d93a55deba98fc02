/*
 * Clicking a component with Reset set resets the macro level, then saves it.
 */
using UnityEngine;

public class ButtonExtension : MonoBehaviour
{
    public bool Reset;

    private void OnClick()
    {
        if (Reset)
        {
            MacroLevelCommon.Instance.ResetLevel();
            MacroLevelCommon.Instance.SaveLevel(true, null);
        }
    }
}
