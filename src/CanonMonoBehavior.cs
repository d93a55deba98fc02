/*
 * Holds the cannon's inspector-set parts, line material, range, damage, rate and upgrade level,
 * and creates the Canon unit that reads them.
 */
using UnityEngine;

class CanonMonoBehavior : UnitMonoBehaviour {
    public GameObject Visual;
    public GameObject Top;
    public GameObject Canon;
    public GameObject Canon2;
    public GameObject Canon3;

    public Material CanonVectorLineMaterial;

    public float Range = 30f;
    public int ShootAreaDamage = 49;
    public int ShootDamage = 380;
    public float ShootRate = 5f;

    public int UpgradeLevel = 1;

    protected override Unit CreateUnit() {
        return new Canon();
    }
}
