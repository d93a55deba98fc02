/*
 * Pairs a catalogue module with the upgrade form chosen for it and builds resource names from the
 * pair: sprite names and preview texture paths. GetUpgradeName supplies a suffix for each form,
 * with an optional extra part that tells the three upgraded forms apart. AddUpgrade edits the
 * ModuleInfo's bit field in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EquipedModuleInfo
{
    public ModuleInfo Info;
    public BossMonoBehavior.BossPartCannonType Upgrade;

    public string GetSpriteName()
    {
        return GetSpriteName(Upgrade);
    }

    /// <summary>
    /// Without the extension all three upgrades share "_P2". A sprite name X with UpgradeB gives
    /// "X_P2", or "X_P2_2" with the extension; Basic gives "X_P1" either way.
    /// </summary>
    public string GetSpriteName(BossMonoBehavior.BossPartCannonType upgrade, bool needExtention = false)
    {
        string upgradeStr = GetUpgradeName(upgrade, needExtention);
        return Info.SpriteName + upgradeStr;
    }

    /// <summary>
    /// Index 0 resets the field to 0. Index n sets bit n-1 only if it is not already set, so a
    /// repeat adds nothing. Example: field 1, index 2 → adds 2, giving 3. A negative field decodes
    /// to no flags before it is reset.
    /// </summary>
    public void AddUpgrade(int upgradeIndex)
    {
        bool[] hasUpgrade = Info.GetUpgradeArray();

        if (Info.UpgradeField < 0)
        {
            Info.UpgradeField = 0;
        }
        if (upgradeIndex == 0)
        {
            Info.UpgradeField = 0;
        }
        else if (!hasUpgrade[upgradeIndex - 1])
        {
            Info.UpgradeField += (int)UnityEngine.Mathf.Pow(2, upgradeIndex - 1);
        }
    }
    public List<Texture> GetPreviewTextures(BossMonoBehavior.BossPartCannonType upgrade)
    {
        // When several entries match the upgrade, the last one's count wins; no match gives an
        // empty list.
        int previewTextureCount = 0;
        foreach (var previewtextureInfo in Info.PreviewTextureInfo)
        {
            if (previewtextureInfo.Upgrade != upgrade)
            {
                continue;
            }
            previewTextureCount = previewtextureInfo.PreviewTextureCount;
        }

        string upgradeStr = GetUpgradeName(upgrade, true);
        List<Texture> previewTextures = new List<Texture>();
        for (int i = 0; i < previewTextureCount; i++)
        {
            // Example: preview name P, UpgradeA, count 2 → "P_P2_1_IMG_1" and "P_P2_1_IMG_2".
            // Resources.Load returns null for a missing asset, and that null is added to the list.
            string previewTexturePath = Info.PreviewTextureName + upgradeStr + "_IMG_" + (i + 1).ToString();
            previewTextures.Add(Resources.Load<Texture>(previewTexturePath));
        }

        return previewTextures;
    }
    /// <summary>
    /// A form outside these cases gives null, which string concatenation treats as empty.
    /// </summary>
    private static string GetUpgradeName(BossMonoBehavior.BossPartCannonType upgrade, bool needExtention = false)
    {
        string upgradeStr = null;

        switch (upgrade)
        {
            case BossMonoBehavior.BossPartCannonType.Basic:
                upgradeStr = "_P1";
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeA:
                upgradeStr = "_P2" + (needExtention ? "_1" : string.Empty);
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeB:
                upgradeStr = "_P2" + (needExtention ? "_2" : string.Empty);
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeC:
                upgradeStr = "_P2" + (needExtention ? "_3" : string.Empty);
                break;
        }
        return upgradeStr;
    }
}
