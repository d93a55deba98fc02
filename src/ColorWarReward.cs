/// <summary>
/// One reward of the colour war wheel, set in the inspector of ColorWarScene: its kind, the amount
/// it gives, the sprite that shows it and its display name.
/// </summary>
[System.Serializable]
public class ColorWarReward
{
    public enum ColorWarRewardType
    {
        Gold,
        Prism,
        SilverCard,
        GoldCard,
        PlatiniumCard
    }

    public ColorWarRewardType Type;
    public int Value;
    /// <summary>
    /// Sprite name of the reward.
    /// </summary>
    public string Texture;
    public string Name;
}
