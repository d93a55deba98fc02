/*
 * Lets the player drag a chosen mercenary off the soldier shown in the level. Each frame it looks
 * for a short single-finger hold on this object, then reverts the soldier's texture to the
 * player's soldier skin and spawns a draggable mercenary card. The check only runs while a
 * mercenary is current and CanBeRemoved is set. A successful hold claims the shared MenusManager
 * flag, so other menus ignore the same press.
 */
using UnityEngine;

public class MacroSoldierAttack : MonoBehaviour
{
    /// <summary>
    /// Cleared to freeze the soldier, so pressing it no longer pulls off the mercenary.
    /// </summary>
    public bool CanBeRemoved = true;

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (MercenariesManager.GetCurrentMercenary() == null)
        {
            return;
        }

        if (!CanBeRemoved)
        {
            return;
        }

        // Accepts one finger held longer than 0.05 seconds that has moved less than 10 screen
        // units from where it landed, while no menu holds input; the raycast comes last, so it
        // runs only when the cheaper checks pass.
        if (InputsManager.Instance.InputScreen0.IsDown
            && !InputsManager.Instance.InputScreen1.IsDown
            && InputsManager.Instance.InputScreen0.PressedTimer > 0.05f
            && !MenusManager.Instance.IsUsed
            && Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen0.PressedPosition) < 10.0f
            && HitSoldier())
        {
            MenusManager.Instance.IsUsed = true;
            UITexture texture = GetComponentInChildren<UITexture>();
            Texture2D baseTexture;
            Texture2D maskTexture;
            LoadTextures(out baseTexture, out maskTexture);
            texture.material.SetColor("_MyColor", GameTools.EnemyColor);
            texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
            texture.material.SetTexture("_MaskTex", maskTexture);
            texture.mainTexture = baseTexture;
            // Disabling and re-enabling the widget makes it redraw with the new material settings
            // and texture.
            texture.enabled = false;
            texture.enabled = true;
            CreateItem();
        }
    }

    /// <summary>
    /// Builds the skin path from the player's SoldierSkinName, falling back to SoldierSkin_000 when
    /// there is no player; the mask comes from the matching path under Mask. Either output is null
    /// when the resource is absent or is not a Texture2D.
    /// </summary>
    private void LoadTextures(out Texture2D texture, out Texture2D textureMask)
    {
        if (GameTools.Player == null)
        {
            texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/SoldierSkin_000/Soldiers") as Texture2D;
        }
        else
        {
            texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/" + GameTools.Player.SoldierSkinName + "/Soldiers") as Texture2D;
        }


        if (GameTools.Player == null)
        {
            textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/SoldierSkin_000/Soldiers") as Texture2D;
        }
        else
        {
            textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/" + GameTools.Player.SoldierSkinName + "/Soldiers") as Texture2D;
        }
    }

    private bool HitSoldier()
    {
        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
        RaycastHit hit;
        // True only when the first collider hit carries this very component, so a press on anything
        // else starts no drag.
        return Physics.Raycast(ray, out hit) && hit.collider.gameObject.GetComponent<MacroSoldierAttack>() == this;
    }

    private void CreateItem()
    {
        GameObject mercenaryDragged = (Instantiate(Resources.Load("Macro3/UIMercenaryDropable"), Vector3.zero, Quaternion.identity) as GameObject);

        UITexture texture = mercenaryDragged.GetComponentInChildren<UITexture>();
        mercenaryDragged.GetComponent<UIMercenaryDropable>().MercenaryInfos = MercenariesManager.GetCurrentMercenary();

        Texture2D tex = Resources.Load<Texture2D>(mercenaryDragged.GetComponent<UIMercenaryDropable>().MercenaryInfos.UITextureName);
        Texture2D texMask = Resources.Load<Texture2D>("Mask/" + mercenaryDragged.GetComponent<UIMercenaryDropable>().MercenaryInfos.UITextureName);

        texture.material.SetColor("_MyColor", GameTools.EnemyColor);
        texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
        texture.material.SetTexture("_MaskTex", texMask);
        texture.mainTexture = tex;

        mercenaryDragged.GetComponent<UIMercenaryDropable>().AddMercenary = false;
        mercenaryDragged.GetComponent<UIMercenaryDropable>().StartDragging();


        texture.transform.localPosition = new Vector3(0.0f, 40.0f, -100.0f);
        mercenaryDragged.transform.localScale = Vector3.one;

        // The scale never drops below 1 and grows as the camera zooms in: orthographicSize 0.6
        // gives 1.2 / 0.6 = 2, while 1.2 or more gives 1.
        float ratio = Mathf.Max(1.0f, 1.2f / Camera.main.orthographicSize);
        mercenaryDragged.transform.localScale = Vector3.one * ratio;
    }
}
