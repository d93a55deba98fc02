using UnityEngine;

/// <summary>
/// Button key bindings make it possible for buttons to be activated by pressing a key on the keyboard.
/// </summary>

[AddComponentMenu("Game/UI/Button Key Binding")]
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode;

    void Update ()
	{
        // Keys are ignored while an input field has focus.
        if (!UICamera.inputHasFocus)
        {
            if (keyCode == KeyCode.None) return;
            
            // Messages reach every component on this object. A key release sends OnPress(false)
            // and then OnClick, so a keystroke acts like a tap.
            if (Input.GetKeyDown(keyCode))
                SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            if (Input.GetKeyUp(keyCode))
            {
                SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }

        }
        
	}
}
