/// <summary>
/// Version of this build, sent with every server call ("game_version") and compared with the
/// version other players report.
/// </summary>
public static class CurrentBundleVersion
{
    public const string Version = "1.0.0";
}
