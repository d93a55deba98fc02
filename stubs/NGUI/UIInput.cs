// Stand-in for NGUI (UI toolkit): UIInput, a text field; it keeps the text typed in it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string m_text = "";

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }
}
