/*
 * A popup that shows one text and destroys its own object when OK is clicked.
 */
using UnityEngine;

public class SoftUpgrade : MonoBehaviour
{
    public UILabel LabelText;

    public void ClickOK()
    {
        Destroy(gameObject);
    }

    internal void SetText(string text)
    {
        LabelText.text = text;
    }
}
