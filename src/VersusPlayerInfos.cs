/*
 * Holds the label and sprite references for one player's panel on the versus screen.
 */
using UnityEngine;

public class VersusPlayerInfos : MonoBehaviour
{
    [SerializeField]
    public UILabel LabelLogin;
    [SerializeField]
    public UILabel LabelLevel;
    [SerializeField]
    public UILabel LabelLife;
    [SerializeField]
    public UILabel LabelDamage;

    /// <summary>
    /// Sprites tinted with that player's colour.
    /// </summary>
    public UISprite[] SpriteTargetColors;
}
