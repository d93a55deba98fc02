using UnityEngine;

/// <summary>
/// A trap that a mercenary can aim at and destroy.
/// </summary>
public interface ITrapDestroyabe
{
    Vector3 GetTargetPoint();

    void DestroyTrap();
}
