/// <summary>
/// State of an achievement or a daily quest, as the server's "state_id": Locked while in progress,
/// Unlocked once reached and waiting for its reward to be collected, Completed once collected.
/// </summary>
public enum SuccesState
{
    Locked = 0,
    Unlocked = 1,
    Completed = 2
}
