/// <summary>
/// Phases of a wheeled boss leg: cruising, rushing, then braking.
/// </summary>
public enum WheelStats
{
    Move,
    Rush,
    Break
}
