namespace HttpServiceJSONCall
{
/// <summary>
/// Short name of the successful ConnectionStateStatus, used by some callers.
/// </summary>
public static class Status
{
	public const ConnectionStateStatus Success = ConnectionStateStatus.Success;
}
}
