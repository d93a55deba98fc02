/*
 * Sorts items by ItemType value (Terrain, Soldier, Other), then by TextureName ordinally within
 * the same type.
 */
using System.Collections.Generic;

public class ItemInfosComparer : IComparer<ItemInfos> {

    public int Compare(ItemInfos x,ItemInfos y){


	    if (x.Type == y.Type) {

			return string.Compare(x.TextureName, y.TextureName, System.StringComparison.Ordinal);
	    }

	    return x.Type.CompareTo(y.Type);
    
    }
}
