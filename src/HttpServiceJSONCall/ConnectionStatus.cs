namespace HttpServiceJSONCall
{
/// <summary>
/// Other names of the successful ConnectionStateStatus, used by some callers.
/// </summary>
public static class ConnectionStatus
{
	public const ConnectionStateStatus Ok = ConnectionStateStatus.Success;
	public const ConnectionStateStatus DONE = ConnectionStateStatus.Success;
}
}
