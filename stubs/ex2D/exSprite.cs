// Stand-in for ex2D (2D sprite renderer): exSprite and exPixelPerfect, components holding what is set; nothing is drawn.
using UnityEngine;

public class exSprite : MonoBehaviour
{
    public exAtlas atlas;

    /// <summary>The element of the atlas shown, or -1.</summary>
    public int index = -1;

    private Color m_color = Color.white;
    private bool m_isHFlipped;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public bool isHFlipped
    {
        get { return m_isHFlipped; }
    }

    /// <summary>Shows element index of the atlas. checkSize (resizing to the element) has no effect here.</summary>
    public void SetSprite(exAtlas atlas, int index, bool checkSize = true)
    {
        this.atlas = atlas;
        this.index = index;
    }

    /// <summary>Mirrors the sprite horizontally; a second call restores it.</summary>
    public void HFlip()
    {
        m_isHFlipped = !m_isHFlipped;
    }
}

/// <summary>Marks a sprite kept at its pixel size; it holds nothing.</summary>
public class exPixelPerfect : MonoBehaviour
{
}
