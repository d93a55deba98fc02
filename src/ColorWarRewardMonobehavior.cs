using UnityEngine;

/// <summary>
/// Parts of one reward on the colour war wheel: the amount label, its background and the "x" icon.
/// </summary>
public class ColorWarRewardMonobehavior : MonoBehaviour
{
    public UILabel Label;
    public UISprite SpriteBG;
    public UISprite SpriteX;
}
