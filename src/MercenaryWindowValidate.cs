/*
 * Confirms the mercenary shown in the detail window: it stores that mercenary's index as the
 * selected one, hides the window, bumps the selected card and reskins the level's soldier. The
 * static helpers redraw a soldier texture with a mercenary's images and team colours and play a
 * mirrored pop-in scale.
 */
using UnityEngine;

public class MercenaryWindowValidate : MonoBehaviour 
{
    private void OnClick()
    {
        MercenariesManager.MercenarySelected = LevelAttack.Instance.MercenaryRoot.MercenaryInfos.Index;
        LevelAttack.Instance.MercenaryRoot.gameObject.SetActive(false);

        if (MercenarySelector.CurrentSelected != null)
            GenericTool.TweenScaleBump(MercenarySelector.CurrentSelected.Visual, Vector3.one * 0.75f, 0.3f, 1.5f, 0.9f);

        ShowMercenaryChoosed();
    }

    #region static

    /// <summary>
    /// The negative x scale flips the texture horizontally; every scale and tween target below
    /// multiplies x by it.
    /// </summary>
    public static float mirrorFactor = -1.0f;

    /// <summary>
    /// Draws the mercenary at index 2 as a separate Gatling object under the Paratrooper node,
    /// offset 50 left and 50 up from the soldier's world position, which is used as a local
    /// position.
    /// </summary>
    public static void ShowMercenaryGatlingChoosed()
    {
        MercenariesManager.MercenaryInfos infos = MercenariesManager.GetMercenary(2);

        GameObject soldier = LevelAttack.Instance.Soldier;

        if (soldier == null)
        {
            return;
        }

        GameObject animatedSoldierInfos = GameObjectExtension.Instantiate("Macro3/Gatling", Vector3.zero, Quaternion.identity);
        UITexture texture = animatedSoldierInfos.GetComponent<UITexture>();

        GameObject paratrooper = GameObject.Find("Paratrooper");

        GenericTool.SetParentNGUI(animatedSoldierInfos, paratrooper);

        animatedSoldierInfos.transform.localPosition = soldier.transform.position + new Vector3(-50, 50, 0); 

        Texture2D tex = Resources.Load<Texture2D>(infos.UITextureName);
        Texture2D texMask = Resources.Load<Texture2D>("Mask/" + infos.UITextureName);

        texture.material.SetColor("_MyColor", GameTools.EnemyColor);
        texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
        texture.material.SetTexture("_MaskTex", texMask);
        texture.mainTexture = tex;

        texture.enabled = false;
        texture.enabled = true;

        // Starts at 0.9 and tweens to 1 with the mirror kept on x; the curve keys reach 1.5 and
        // 0.9 for an overshoot.
        texture.gameObject.transform.localScale = new Vector3(mirrorFactor * 0.9f, 0.9f, 0.9f);

        TweenScale visualTween = TweenScale.Begin(texture.gameObject, 0.3f, new Vector3(mirrorFactor * 1.0f, 1.0f, 1.0f));
        visualTween.animationCurve.AddKey(0.6f, 1.5f);
        visualTween.animationCurve.AddKey(0.9f, 0.9f);

    }

    public static void ShowMercenaryChoosed()
    {
        // -1 means no mercenary is selected, so the soldier keeps its current texture.
        if (MercenariesManager.MercenarySelected == -1)
        {
            return;
        }

        GameObject soldier = LevelAttack.Instance.Soldier;

        if (soldier == null)
        {
            return;
        }

        // Expects a child named Soldier carrying a UITexture under the level's soldier object.
        UITexture texture = soldier.transform.Find("Soldier").GetComponent<UITexture>();
        
        Texture2D tex = Resources.Load<Texture2D>(MercenariesManager.GetCurrentMercenary().UITextureName);
        Texture2D texMask = Resources.Load<Texture2D>("Mask/" + MercenariesManager.GetCurrentMercenary().UITextureName);

        texture.material.SetColor("_MyColor", GameTools.EnemyColor);
        texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
        texture.material.SetTexture("_MaskTex", texMask);
        texture.mainTexture = tex;

        texture.enabled = false;
        texture.enabled = true;

        texture.gameObject.transform.localScale = new Vector3(mirrorFactor * 0.9f, 0.9f, 0.9f);

        TweenScale visualTween = TweenScale.Begin(texture.gameObject, 0.3f, new Vector3(mirrorFactor * 1.0f, 1.0f, 1.0f));
        visualTween.animationCurve.AddKey(0.6f, 1.5f);
        visualTween.animationCurve.AddKey(0.9f, 0.9f);
    }
    #endregion
}
