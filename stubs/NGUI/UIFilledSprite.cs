// Stand-in for NGUI (UI toolkit): UIFilledSprite, the older name of a sprite drawn partly filled (fillAmount).
using UnityEngine;

public class UIFilledSprite : UISprite
{
}
