/// <summary>
/// What a mercenary's script does, i.e. which enemy it counters; picks the Unit class built by
/// MercenaryMonoBehavior.
/// </summary>
public enum MercenaryType
{
    NONE = 0,
    None = NONE,
    Normal,
    AntiTank,
    CircleDefense,
    CircleDefenseLite,
    AntiTriangle,
    AntiMine,
    MedalsCollector,
    SniperTarget,
    AntiFlyer,
    AntiGeyserAndDalle,
    AntiVannon,
    AntiCanon,
    AntiTurret,
    AntiTurtle,
    AntiArtillery
}
