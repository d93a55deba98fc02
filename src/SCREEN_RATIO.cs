/// <summary>
/// Screen aspect ratios the layouts are made for, as GameTools.GetScreenRation sorts the screen.
/// </summary>
public enum SCREEN_RATIO
{
    RATIO_UNDEFINED,
    RATIO_4_3,
    RATIO_16_10,
    RATIO_16_9,
}
