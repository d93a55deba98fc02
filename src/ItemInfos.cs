/*
 * Holds serializable data for one item: display, cost, type, sales family, placement offsets and
 * scales, and texture choices tied to tech-tree branch levels. GetCost applies the sales
 * multiplier for the item's family, CompareTo orders items by Index, and Initialize picks the
 * texture from a player's tech tree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemInfos : IComparable<ItemInfos> {

	public enum ItemType {
		Terrain = 0,
		Soldier = 1,
		Other = 2

	}
	/// <summary>
	/// MacroItemInfos.GetItemFromType matches this field together with MicroItem.
	/// </summary>
	public int UpgradeIndex = 1;

	public string DisplayName;
	public string TextureName;
	public int Index;
	public int Cost;
	public ItemType Type;
	public SalesGroups Family;
	public CommonLoader.SpecialItem MicroItem;
	public Vector3 PositionOffset;
	public Vector3 ItemSelectionOffset;
	public string DailyQuestID;
	public float OnMapScale = 1.5f;
	public float Scale = 1f;
	public float StatisticsScale = 1f;
	public string ScoringMercDescription;

	[Serializable]
	public class TextureByLevel {
		public string TexturesName;
		public string TechBranchID;
		public int TechBranchLevel;
	}
	public List<TextureByLevel> TexturesByLevels;

	[HideInInspector]
	public bool TechTreeActivated = true;

	private int m_currentCount;
	
	[HideInInspector]
	public int CurrentCount {
		get { return m_currentCount;}
		set {
			// Negative values are clamped, so setting -3 stores 0.
			m_currentCount = Math.Max(0, value);            
		}
	}
	
	public int GetCost() {
		// The float product is truncated: Cost 150 with a 0.75 multiplier gives 112.5, returned as
		// 112.
		float salesAmount = Cost * GetSalesAmount();
		return (int)salesAmount;
	}

	private float GetSalesAmount() {
		switch (this.Family) {
			case SalesGroups.UB:
				return GlobalsVariables.SalesUB;
			case SalesGroups.TRAPS:
				return GlobalsVariables.SalesTraps;
			case SalesGroups.TROOPS:
				return GlobalsVariables.SalesTroops;
			// Families outside these three sell at full cost.
			default:
				return 1;
		}
	}

	public int CompareTo(ItemInfos other) {
		return this.Index.CompareTo(other.Index);
	}

    public bool Initialize()
    {
        bool controlInitializtion = false;
		var player = GameTools.Player;
		// During an attack, textures follow the attacked player's tech tree instead of the local
		// player's.
		if (LevelAttack.Instance != null) {
			player = LevelAttack.PlayerToAttack;
		}
        foreach (var texturesBylevel in TexturesByLevels)
        {
            var currentBranch = player.TechTreeBranchLevel(texturesBylevel.TechBranchID);
            // Each matching entry overwrites TextureName, so the last match in list order wins; a
            // negative branch level never matches. TextureName keeps its value when nothing
            // matches, and the method then returns false.
            if (currentBranch >= 0 && currentBranch >= texturesBylevel.TechBranchLevel)
            {
                TextureName = texturesBylevel.TexturesName;
                controlInitializtion = true;
            }
        }

	    return controlInitializtion;
    }
}
