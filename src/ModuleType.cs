/// <summary>
/// Equipment slots of a boss: short cannons, long cannon, legs and the two decorations.
/// </summary>
public enum ModuleType
{
    SHORT,
    LONG,
    MOVE,
    FRONT_DECO,
    BACK_DECO
}
