/*
 * Sizes a sprite to a label plus SizeMargin, widening it or growing it upward from a fixed bottom
 * edge; it also runs in edit mode. The base position is captured on the first Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LabelSizeToSpriteListener : MonoBehaviour
{
    public UILabel LabelToCheck;
    public UISprite SpriteToResize;

    public bool FromBottom;
    public bool Horizontal;
	public int SizeMargin = 72;

	private bool m_initialise = false;
	private string m_labelText;
	private Vector3 m_basePosition;

    // Use this for initialization
    void Start()
    {

    }

	void Initialise()
	{
		if (Horizontal)
		{
			m_basePosition = SpriteToResize.transform.localPosition;
		}
		else
		{
			// Stores the bottom edge (integer half height): height 100 at y 0 gives base y -50.
			m_basePosition = SpriteToResize.transform.localPosition - new Vector3(0f, SpriteToResize.height / 2, 0f);
		}
		m_initialise = true;
	}

    // Update is called once per frame
    void Update()
    {
		if(!m_initialise)
		{
			Initialise();
		}
		if(LabelToCheck.text == m_labelText)
		{
			return;
		}

		if(Horizontal)
		{
			SpriteToResize.width = LabelToCheck.width + SizeMargin;
			if(FromBottom)
			{
				SpriteToResize.transform.localPosition = new Vector3(-SizeMargin, m_basePosition.y, 0f);
			}
		}
		else
		{
			SpriteToResize.height = LabelToCheck.height + SizeMargin;
			if(FromBottom)
			{
				// With base y -50 and new height 172, y becomes -50 + 86 = 36, so only the top
				// moves.
				SpriteToResize.transform.localPosition = m_basePosition + new Vector3(0f, SpriteToResize.height/2f, 0f);
			}
		}
    }
}
