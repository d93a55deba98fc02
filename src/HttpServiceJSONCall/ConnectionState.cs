namespace HttpServiceJSONCall
{
/// <summary>
/// Status and HTTP code of a service call; CancelRetry marks it to stop retrying.
/// </summary>
public class ConnectionState
{
	public ConnectionStateStatus Status;
	public bool CancelRetry;
	public int StatusCode;
	public ConnectionStateErrorType ErrorType;

	/// <summary>
	/// The first two arguments (the call and its message) are not kept: the state holds only its
	/// status and error type. With no arguments it is a successful state with no error.
	/// </summary>
	public ConnectionState(string method = "", string message = "", ConnectionStateStatus status = ConnectionStateStatus.Success, ConnectionStateErrorType errorType = ConnectionStateErrorType.None)
	{
		Status = status;
		ErrorType = errorType;
	}
}
}
