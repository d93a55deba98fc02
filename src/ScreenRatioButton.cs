/*
 * Widens a sprite on Awake so it takes up whatever horizontal space the camera aspect adds beyond
 * a 4:3 layout, keeping the remaining gap fixed. OldAwake instead sets a fixed size by screen
 * ratio.
 */
using UnityEngine;

public class ScreenRatioButton : MonoBehaviour
{
    public Vector2 Size_16_9;
    public Vector2 Size_16_10;
    public Vector2 Size_4_3;
    public Camera Camera;

    private void Awake()
    {
        UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(Camera.gameObject);
        float manualWidth = uiRoot.manualHeight * (4f/3f);
        float realWidth = uiRoot.manualHeight * Camera.aspect;
        // Example: manualHeight 768 gives 1024 at 4:3 and about 1365 at 16:9; a 200-wide sprite at
        // scale 1 leaves 824, so it becomes 541.
        float objectWidth = manualWidth - GetComponent<UISprite>().width * transform.localScale.x;
        float width = realWidth - objectWidth;
        GetComponent<UISprite>().width = (int)(width / transform.localScale.x);
    }

    private void OldAwake()
    {
        Vector2 sizeToSet = Size_16_9;
        SCREEN_RATIO screen = GameTools.GetScreenRation();
        if (screen == SCREEN_RATIO.RATIO_4_3)
        {
            sizeToSet = Size_4_3;
        }

        if (screen == SCREEN_RATIO.RATIO_16_10)
        {
            sizeToSet = Size_16_10;
        }
        if (screen == SCREEN_RATIO.RATIO_16_9)
        {
            sizeToSet = Size_16_9;
        }
        // Ratios other than the three checked keep the 16:9 size.
        GetComponent<UISprite>().width = (int)sizeToSet.x;
        GetComponent<UISprite>().height = (int)sizeToSet.y;
    }
}
