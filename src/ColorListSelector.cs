using UnityEngine;

/// <summary>
/// A list of palette colours to choose from, for the player's colour or for the enemy's one as
/// ChangeColorTarget sets.
/// </summary>
public class ColorListSelector : MonoBehaviour
{
    /// <summary>
    /// True when a chosen colour goes to the enemy, false when it goes to the player.
    /// </summary>
    public bool TargetEnemy;

    public void ChangeColorTarget(bool enemy)
    {
        TargetEnemy = enemy;
    }
}
