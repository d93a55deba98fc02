/// <summary>
/// Holds the push-notification token given by the push service, until it is sent with the
/// player's connection. NetworkWrapper falls back on the "push_token" PlayerPrefs key while it is
/// empty.
/// </summary>
public static class PushCommonFile
{
    public static string PushToken = string.Empty;
}
