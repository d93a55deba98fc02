/// <summary>
/// Whether a menu has the input: while IsUsed is set, the map and the level leave touches alone.
/// Menus, popups and tutorials set and clear it.
/// </summary>
public class MenusManager
{
    private static MenusManager s_instance;

    public static MenusManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new MenusManager();
            }
            return s_instance;
        }
    }

    public bool IsUsed;

    private bool m_usedByTextInput;

    /// <summary>
    /// Run once a frame by scenes with text fields: while a text field has the keyboard the menu
    /// has the input, and it gives it back when the keyboard goes.
    /// </summary>
    public void Update()
    {
        if (UICamera.inputHasFocus && !m_usedByTextInput)
        {
            m_usedByTextInput = true;
            IsUsed = true;
        }
        else if (!UICamera.inputHasFocus && m_usedByTextInput)
        {
            m_usedByTextInput = false;
            IsUsed = false;
        }
    }
}
