namespace HttpServiceJSONCall
{
/// <summary>
/// Why a call or the server status check failed.
/// </summary>
public enum ConnectionStateErrorType
{
	None,
	OperationFailed,
	ServerOffline,
	WrongClientVersion
}
}
