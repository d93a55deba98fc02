/*
 * Data holders for a macro tile index, with a land-item flag on the component.
 */
using UnityEngine;

public class MacroItemInformation : MonoBehaviour {

    public int MacroTileIndex;
    public bool LandItem;
   
}

public class MacroItemInformationUnit
{
    public int MacroTileIndex;
}
