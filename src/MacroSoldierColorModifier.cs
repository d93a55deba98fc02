/*
 * Sets up the soldier UITexture in Awake with a skin texture, its mask and two colours for the
 * material. The skin comes from the player's SoldierSkinName, or from SkinMacroBuilder.SoldierSkin
 * when SkinMacroBuilder.Reversed is set, each with a default skin folder when no name is
 * available.
 */
using UnityEngine;

public class MacroSoldierColorModifier : MonoBehaviour {


	// Use this for initialization
	void Awake ()
	{

		UITexture sprite = GetComponentInChildren<UITexture>();

		Texture2D texture, textureMask;
		if(SkinMacroBuilder.Reversed)
			LoadTexturesEnemies(out texture, out textureMask);
		else
			LoadTextures(out texture, out textureMask);

		// If either texture fails to load or is not a Texture2D, both are replaced by the generic
		// Soldiers pair so texture and mask stay matched.
		if(texture == null || textureMask == null)
		{
			texture = Resources.Load<Texture2D>("Soldiers");
			textureMask = Resources.Load<Texture2D>("Mask/Soldiers");
		}

        // Note the pairing: _MyColor is set from EnemyColor and _TheirColor from PlayerColor.
        sprite.material.SetColor("_MyColor", GameTools.EnemyColor);
        sprite.material.SetColor("_TheirColor", GameTools.PlayerColor);
        sprite.material.SetTexture("_MaskTex", textureMask);
        sprite.mainTexture = texture;
        
		//Bricolage pour le soldat mort, passage en colliner dans le cas ou il devient un soldat plein
		sprite.enabled = false;
        sprite.enabled = true;
		
	}

	void LoadTextures(out Texture2D texture, out Texture2D textureMask)
	{
		
		// Paths are built as Macro/<skin>/Soldiers and Macro/Mask/<skin>/Soldiers under
		// RuntimeModification/Skins/Soldiers, with a fixed default skin folder when there is no
		// player.
		if(GameTools.Player == null)
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/SoldierSkin_000/Soldiers") as Texture2D;
		else
            texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/" + GameTools.Player.SoldierSkinName + "/Soldiers") as Texture2D;

		if(GameTools.Player == null)
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/SoldierSkin_00/Soldiers") as Texture2D;
		else
            textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/" + GameTools.Player.SoldierSkinName + "/Soldiers") as Texture2D;
		
		
	}

	void LoadTexturesEnemies(out Texture2D texture, out Texture2D textureMask)
	{
			
		if(string.IsNullOrEmpty(SkinMacroBuilder.SoldierSkin))
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/SoldierSkin_00/Soldiers") as Texture2D;
		else
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/" + SkinMacroBuilder.SoldierSkin + "/Soldiers") as Texture2D;

		if(string.IsNullOrEmpty(SkinMacroBuilder.SoldierSkin))
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/SoldierSkin_000/Soldiers") as Texture2D;
		else
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/" + SkinMacroBuilder.SoldierSkin + "/Soldiers") as Texture2D;
	}
	
	
}
