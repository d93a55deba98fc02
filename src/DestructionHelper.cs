/*
 * Looks up the first destruction record matching both an area and a tile. It returns null when
 * none matches, and any later duplicates are never reached.
 */
using System.Collections.Generic;

public class DestructionInfo
{
	public int ItemIndex;
	public int TileIndex;
	public int Count;
	public int AreaIndex;
	public bool Destroyed = true;
	public bool Replace = true;
}

public class DestructionHelper
{
	public static DestructionInfo GetDestructionInfo(List<DestructionInfo> infos, int area, int tileIndex)
	{
		foreach (DestructionInfo info in infos)
		{
			if (info.AreaIndex == area && info.TileIndex == tileIndex)
			{
				return info;
			}
		}
		return null;
	}
}
