/*
 * Holds drop tuning and the pending drops for a level. DropInformations is a static map from tile
 * index to the card and rarity to spawn there. TryUnlockCard spawns a collection card for a tile
 * that has an entry. TryUnlockBossCard spawns only the first non-silver entry, or one card per
 * entry if all are silver. GetRarity turns a random value into a rarity using the percentages in
 * DropList for an upgrade level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class UpgradeDrop {
	public int UpgradeLevel;
	public float GoldPercent;
	public float PlatiniumPercent;
}

public class DropInformation {
	public string ItemId;
	public int CardID;
	public int TileIndex;
	public int Rarity;
}
public class DropConfig : MonoBehaviour {
	public int GlobalDropRate;
	public List<UpgradeDrop> DropList;
	[System.NonSerialized]
	[HideInInspector]
	public int DropBoostOnTank = 0;

	List<string> m_LockedSilverParts;
	List<string> m_LockedGoldParts;
	List<string> m_LockedPlatiniumParts;
	
	
	/// <summary>
	/// Static, so the entries are shared by every DropConfig and persist until changed elsewhere.
	/// </summary>
	public static Dictionary<int, DropInformation>  DropInformations = new Dictionary<int, DropInformation>();
	
	public	void Awake()
	{
	}
	
	public CollectionRarity GetRarity(int itemUpgrade,float RandomValue)
	{

		foreach(UpgradeDrop drop in DropList)
		{
			if(drop.UpgradeLevel!=itemUpgrade)
				continue;
			
			// Worked case: platinum 5 and gold 15 give platinum above 0.95, gold above 0.80,
			// otherwise the next entry is tried. With no match at all, the result is Silver.
			if(RandomValue > 1 - (drop.PlatiniumPercent/100))
			{
				return CollectionRarity.Platinium;
			}
			else if(RandomValue > 1-((drop.GoldPercent + drop.PlatiniumPercent)/100))
			{
				return CollectionRarity.Gold;
			}
		}
		return CollectionRarity.Silver;
	}

	public void TryUnlockCard(Vector3 spawnPosition, int tileIndex)
	{
		DropInformation info = null;
		if (DropInformations.TryGetValue(tileIndex, out info))
		{
			if (IsLastMercenaryTutoCard(info))
			{
				return;
			}
			UnlockNewCollectionPart(spawnPosition, (CollectionRarity)info.Rarity, tileIndex);
		}
	}

	private bool IsLastMercenaryTutoCard(DropInformation info)
	{
		// Entries for card 2 at rarity value 1 are never spawned by TryUnlockCard.
		return info.CardID == 2 && info.Rarity == 1;
	}

	public static IEnumerator TryUnlockBossCard(Vector3 spawnPosition)
	{
		// Which non-silver entry wins depends on the dictionary's enumeration order.
		foreach (int tileIndex in DropInformations.Keys)
		{
			DropInformation info = DropInformations[tileIndex];
			if ((CollectionRarity)info.Rarity != CollectionRarity.Silver)
			{
				UnlockNewCollectionPart(spawnPosition, (CollectionRarity)info.Rarity, tileIndex);
				yield break;
			}
		}

		// Reached only when every entry is silver.
		foreach (int tileIndex in DropInformations.Keys)
		{
			DropInformation info = DropInformations[tileIndex];
			UnlockNewCollectionPart(spawnPosition, (CollectionRarity)info.Rarity, tileIndex);
		}
	}

	private int GetBoostForItem(CommonLoader.SpecialItem item)
	{
		if (item == CommonLoader.SpecialItem.Tank)
		{
			return DropBoostOnTank;
		}
		
		return 0;
	}
	
	public static void UnlockNewCollectionPart(Vector3 spawnPosition, CollectionRarity rarity, int tileIndex)
	{
		// The spawned card receives the rarity and tile.
		InGameCollectionCard card = ClassicGameplay.Instance.SpawnCollectionCard(spawnPosition);
		card.Rarity = rarity;
		card.TileIndex = tileIndex;
	}

	CollectionPart GetLockedPart(CollectionRarity rarityPart){
		List<CollectionPart> parts= GameTools.Player.Collection.GetLockedPart(rarityPart);
		if(parts.Count==0)
			return null;

		// Picks a random locked part of that rarity; the result is null when none remain.
		int index = (int)(parts.Count * Random.value);
		CollectionPart rpart =parts[index];

		return rpart;
	}
}
