/*
 * Inspector settings with no behavior: prefabs for legs, a long cannon, two cannons and front and
 * back decorations, an upgrade type for each cannon, and a flag for starting upgraded.
 */
using UnityEngine;

public class DebugBossTester : MonoBehaviour
{
    public GameObject PrefabLegs;

    [Header("LongCannon")]
    public GameObject PrefabLongCannon;
    public BossMonoBehavior.BossPartCannonType UpgradeLongCannon;

    [Header("Cannon0")]
    public GameObject PrefabCannon0;
    public BossMonoBehavior.BossPartCannonType UpgradeCannon0;

    [Header("Cannon1")]
    public GameObject PrefabCannon1;
    public BossMonoBehavior.BossPartCannonType UpgradeCannon1;

    [Header("FrontDeco")]
    public GameObject PrefabFront;

    [Header("BackDeco")]
    public GameObject PrefabBack;

    public bool StartWithUpgrade = false;
}
