/// <summary>
/// Serializable tuning values: life, per-shot damage and range, shot count and shooting cooldown.
/// </summary>
[System.Serializable]
public class MercenaryTommyInfos : MercenaryBehaviorInfos {
    public int Life = 200;

    public int DamagePerShot = 9;
    public float RangePerShot;
    public int ShootCount = 12;
    public float ShootCooldown = 3.0f;
}
