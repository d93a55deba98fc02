namespace HttpServiceJSONCall
{
/// <summary>
/// Result of a service call. The callers name a successful answer in several ways (Success, OK,
/// Ok, Response); they are one value, and it is the default, so a state built with no status (as
/// the offline wrapper does) reads as a success.
/// </summary>
public enum ConnectionStateStatus
{
	Success = 0,
	OK = Success,
	Ok = Success,
	Response = Success,
	Error = 1
}
}
