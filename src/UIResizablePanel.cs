/*
 * On Start, sets the width of this UIPanel's clip to the value for the current screen ratio, or
 * derives it from ShopCamera's aspect. It can shift the clip centre so the left edge stays where
 * the 4:3 layout puts it, and it moves a child MercenaryGrid to a fixed x for each ratio.
 */
using UnityEngine;

public class UIResizablePanel : MonoBehaviour {
	
	public float Width_16_9 = 800f;
    public float Width_16_10 = 800f;
	public float Width_4_3 = 510f;
	
	public bool KeepStartPoint = true;
	public bool FreeResolutionMatching = false;
	public Camera ShopCamera;
	
	void Start () 
	{
		float width = Width_16_9;
		SCREEN_RATIO ratio = GameTools.GetScreenRation();

        if (ratio == SCREEN_RATIO.RATIO_4_3)
		{
			width = Width_4_3;
		}

        if (ratio == SCREEN_RATIO.RATIO_16_10)
        {
            width = Width_16_10;
        }

        if (ratio == SCREEN_RATIO.RATIO_16_9)
        {
            width = Width_16_9;
        }

        UIPanel panel = GetComponent<UIPanel>();
		if (FreeResolutionMatching)
		{
			// Scales a 4:3 base of 1000 by the camera aspect. For example, at 16:9 the width is
			// 1000 × 1.778 / 1.333 ≈ 1333.
			width = 1000 * ShopCamera.aspect / (4/3.0f);
		}
		
		float x = panel.clipRange.x;
		
		if (KeepStartPoint)
        {
            // The clip x is the centre of the clip, so widening from 510 to 800 moves it by (800 −
            // 510) / 2 = 145 and keeps the left edge in place.
            x += (width - Width_4_3) / 2;
        }
		
        panel.clipRange = new Vector4(x, panel.clipRange.y, width, panel.clipRange.w);

        Transform mercGrid = this.transform.Find("MercenaryGrid");
        if (mercGrid != null)
        {

            ReplaceMercenaryGrid(mercGrid, ratio);
        }
    }
	
	void Update () 
	{
	
	}

    /// <summary>
    /// Each ratio gets a fixed x, with y 35.5 kept the same; for any other ratio the grid is left
    /// where it is.
    /// </summary>
    private void ReplaceMercenaryGrid(Transform mercGrid, SCREEN_RATIO screenRatio)
    {
        if(screenRatio == SCREEN_RATIO.RATIO_4_3)
        {
            mercGrid.transform.localPosition = new Vector3(-240f, 35.5f, 0);
        }

        if (screenRatio == SCREEN_RATIO.RATIO_16_10)
        {
            mercGrid.transform.localPosition = new Vector3(-300f, 35.5f, 0);
        }

        if (screenRatio == SCREEN_RATIO.RATIO_16_9)
        {
            mercGrid.transform.localPosition = new Vector3(-360f, 35.5f, 0);
        }
    }
}
