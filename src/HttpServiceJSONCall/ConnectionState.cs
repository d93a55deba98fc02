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
}
}
