using UnityEngine;

[System.Serializable]
public class LevelInfos
{
    public int Level;
    public int Xp;
    /// <summary>
    /// Bonus non débloqués dès le début du niveau
    /// </summary>
    public BonusInfo Bonus;
    
    /// <summary>
    /// Values are stored as integers by serialization, so existing numbers must not change.
    /// </summary>
    public enum BonusInfo 
    {
        None = 0,
        Territory = 1
    } 
  
}
