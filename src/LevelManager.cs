/// <summary>
/// Level-wide settings.
/// </summary>
public static class LevelManager
{
    /// <summary>
    /// The boss states of ClassicGameplay.BossModeActive by their level meaning.
    /// </summary>
    public static class BossMode
    {
        /// <summary>
        /// An ordinary level, fought on the navmesh: no boss mode is active.
        /// </summary>
        public const ClassicGameplay.BossModeState Normal = ClassicGameplay.BossModeState.None;
    }
}
