/// <summary>
/// Whether the tutorial may be skipped; while it is set the intro video is not played. A won
/// tutorial level clears it.
/// </summary>
public static class TutoSkip
{
    public static bool SkipEnabled = false;
}
