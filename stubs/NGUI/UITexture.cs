// Stand-in for NGUI (UI toolkit): UITexture, a widget showing a whole texture (material and mainTexture are kept as set).
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
