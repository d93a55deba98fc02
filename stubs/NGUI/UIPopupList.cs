// Stand-in for NGUI (UI toolkit): UIPopupList, a drop-down list of strings; choosing a value runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    /// <summary>
    /// The list whose onChange delegates are running.
    /// </summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string m_value;

    /// <summary>
    /// The chosen item. A new value runs onChange, with current set to this list.
    /// </summary>
    public string value
    {
        get { return m_value; }
        set
        {
            if (m_value == value)
                return;
            m_value = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}
