/// <summary>
/// What a behaviour node reports after one update.
/// </summary>
public enum NodeState
{
	Success,
	Fail,
	Running
}
