/*
 * Holds inspector references for one color war tab's labels, content and sprites.
 */
using UnityEngine;

public class ColorWarTab : MonoBehaviour {

    public string LabelName;
    public string SubtitleName;
    public GameObject PrefabContent;
    public GameObject CurrentContent;

    public UISprite Gradient;
    public UISprite SpriteTabBG;

}
