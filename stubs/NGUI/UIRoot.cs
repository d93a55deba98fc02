// Stand-in for NGUI (UI toolkit): UIRoot, the top of a UI hierarchy; it keeps the virtual screen height the UI is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// Height, in UI units, that the screen's height stands for.
    /// </summary>
    public int manualHeight = 720;
}
