// Stand-in for NGUI (UI toolkit): UIFont, the bitmap font asset a label draws with (nothing is drawn here).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
