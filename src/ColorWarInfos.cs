/*
 * Holds colour-war statistics as plain data: the current duel's two colours, ranked lists of index
 * and value pairs, and global counters.
 */
using System;




public class ColorWarInfos
{
    public IndexStats CurrentDuelColor0;
    public IndexStats CurrentDuelColor1;
    public IndexStats[] MostAttackedColors;
    public IndexStats[] MostAggressiveColors;

    public IndexStats[] MostDeadlyUnits;
    public IndexStats[] MostUsedMercenaries;

    public long FireShot;
    public int DefenseUnitsDestroyed;
    public int MercenaryKilled;
    public int SoldiersCrushedByTank;
    public int SoldiersKilled;
    public int CurrentBattlesCount;
    public int AllFights;

    /// <summary>
    /// Pairs an index with its float statistic for the ranked lists above.
    /// </summary>
    public struct IndexStats
    {
        public int Index;
        public float Value;

        public IndexStats(int index, float value)
        {
            Index = index;
            Value = value;
        }
    }
}
