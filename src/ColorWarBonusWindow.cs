/*
 * Popup that lists bonuses in consecutive slots. Awake hides both panels. Start then lists every
 * Bonus entry that is not None, followed by the support entries when the popup is not the player's
 * own or the player's colour holds the support bonus. Each extra slot grows three background
 * sprites. Start then fades in the grey panel and, 0.2 s later, the content. CloseButton destroys
 * the whole popup.
 */
using System.Collections;
using UnityEngine;

public class ColorWarBonusWindow : MonoBehaviour
{
    public UISprite GreySprite;
	public GameObject[] BonusParents;
	public UISprite BGColor;
    public UISprite BGWindow;
    public UISprite BGMain;
    
    /// <summary>
    /// Hidden from the inspector and defaults to true; when false, support entries are listed
    /// without checking the player's colour.
    /// </summary>
    [HideInInspector]
    public bool IsMyBonus = true;
    public UISprite[] BonusSprites;
    public UISprite[] BonusSpritesColor;
    public UILabel[] BonusLabels;

    public ColorWarBonusInformations[] Bonus;
    public ColorWarBonusSupportInformations[] BonusSupport;

    public Color Color;

    public UIPanel PanelParent;
    public UIPanel PanelGrey;

    private void Awake()
    {
        PanelGrey.alpha = 0f;
        PanelParent.alpha = 0f;
    }
    IEnumerator Start()
    {
        PanelParent.transform.localPosition = new Vector3(0f, -240f, 0f);

        BGColor.color = Color;
        // Both loops share this index, so support entries fill the slots after the bonuses.
        // BonusParents, and when used the sprite and label arrays, need at least as many slots as
        // there are listed entries.
        int currenIndex = 0;

        if (Bonus != null)
        {
			foreach (ColorWarBonusInformations bonusInfo in Bonus)
			{
				if (bonusInfo.BonusType == ColorWarState.ColorWarBonus.None)
                {
                    continue;
                }

                BonusParents[currenIndex].SetActive(true);

                // No placeholder for specific sprite.
                if (currenIndex > 0)
                {
                    // Update the layout sprites
                    BGWindow.GetComponent<UISprite>().height += 100;
                    // Every slot after the first adds 100 to the window, 75 to the colour strip
                    // and 171 to the main background. Three entries grow them by 200, 150 and 342.
                    BGColor.GetComponent<UISprite>().height += 75;
					BGMain.GetComponent<UISprite>().height  += 171;
                }

                // With an empty sprite array the slots are only activated, not filled.
                if (BonusSprites.Length > 0)
                {
                    BonusSprites[currenIndex].spriteName = bonusInfo.SpriteName;
                    BonusLabels[currenIndex].text = bonusInfo.Description;

                    if (bonusInfo.HasColorSprite)
                    {
                        BonusSpritesColor[currenIndex].spriteName = bonusInfo.SpriteName + "_Color";
                        BonusSpritesColor[currenIndex].color = Color;
                        BonusSpritesColor[currenIndex].gameObject.SetActive(true);
                    }
                }

				++currenIndex;
            }
        }

        // Short-circuit || means GameTools.Player is read only when IsMyBonus is true.
        bool displaySupport = !IsMyBonus || ColorWarState.CurrentBonusSupportColor == GameTools.Player.ColorID;
        if (displaySupport && BonusSupport != null)
        {
			foreach (ColorWarBonusSupportInformations bonusInfo in BonusSupport)
			{
				if (bonusInfo.BonusType == ColorWarState.ColorWarBonusSupport.None)
				{
					continue;
				}
				BonusParents[currenIndex].SetActive(true);

				// No placeholder for specific sprite.
				if (currenIndex > 0)
				{
					// Update the layout sprites
					BGWindow.GetComponent<UISprite>().height += 100;
					BGColor.GetComponent<UISprite>().height += 75;
					BGMain.GetComponent<UISprite>().height += 171;
				}

				if (BonusSprites.Length > 0)
				{
					BonusSprites[currenIndex].spriteName = bonusInfo.SpriteName;
					BonusLabels[currenIndex].text = bonusInfo.Description;

					if (bonusInfo.HasColorSprite)
					{
						BonusSpritesColor[currenIndex].spriteName = bonusInfo.SpriteName + "_Color";
						BonusSpritesColor[currenIndex].color = Color;
						BonusSpritesColor[currenIndex].gameObject.SetActive(true);
					}
				}

				++currenIndex;
			}
		}

        // The content fade starts 0.2 s after the grey fade, when the grey fade is due to finish.
        TweenAlpha.Begin(this.PanelGrey.gameObject, 0.2f, 1f);
        yield return new WaitForSeconds(0.2f);
        TweenAlpha.Begin(this.PanelParent.gameObject, 0.2f, 1f);

        yield break;
    }

    public void CloseButton()
    {
        GameObject.Destroy(this.gameObject);
    }
}
