/*
 * Keeps the color war's shared bonus state in static fields and, per instance, a dated snapshot of
 * six color states that can be looked up by color index. HasSupportBonus checks the current
 * support bonus against the local player's color, and SetDebugSupportBonus lets the typed check
 * pass regardless of color. ColorWarColorState orders colors by NextStateHaxagonCount minus their
 * HexagonValue count.
 */
using System.Collections.Generic;
using System;

public class ColorWarState
{
    public enum ColorWarBonusSupport
    {
        None,
        MercLifeDoubled,
        VictoryMore,
        MercenaryDeathBlast,
        PowerUpMore,
        PointCapturedInvincibility,
        PointCapturedPowerUp,
        VictoryCrownDouble // sets the value of the money/prism/resources gain in colorwar as x2
    }

    public enum ColorWarBonus
    {
        None,
        AddGatling,
        SuperNono,
        BoostLoot,
        VictoryXP,
        VictoryGold,
        AllMercenary,
        MoreSoldiers,
        MorePillaging,
        CheapRetry,
        LootGoldPlat,
        StartWithPowerUp,
        VictorySGivePrisms
    }

    public static ColorWarBonusInformations CurrentBonus = new ColorWarBonusInformations();
    /// <summary>
    /// -1 means no color holds the support bonus.
    /// </summary>
    public static int CurrentBonusSupportColor = -1;

    private static ColorWarBonusSupportInformations s_currentBonusSupport = new ColorWarBonusSupportInformations();
    public static int CurrentColorBonus;
    public static int BestAttackerColor;
    public static int BestDefenderColor;
    public static int BestScorerColor;
    public static DateTime BonusTimeEnd;
    public static int BestPlayerColor;
    /// <summary>
    /// Set only by SetDebugSupportBonus; InitializeBonus does not clear it.
    /// </summary>
    private static bool s_forceBonus;

    public DateTime Date;
    public List<ColorWarColorState> ColorStates = new List<ColorWarColorState>();

    /// <summary>
    /// Always creates six states with ColorIndex 0 to 5.
    /// </summary>
    public ColorWarState()
    {
        for (int i = 0; i < 6; i++)
        {
            ColorStates.Add(new ColorWarColorState { ColorIndex = i });
        }
    }

    /// <summary>
    /// False when there is no bonus, no player, or a bonus of type None; otherwise true only if the
    /// supporting color is the player's.
    /// </summary>
    public static bool HasSupportBonus()
    {
        if (s_currentBonusSupport == null)
            return false;
        if (GameTools.Player == null)
            return false;
        if (s_currentBonusSupport.BonusType == ColorWarBonusSupport.None)
            return false;
        return CurrentBonusSupportColor == GameTools.Player.ColorID;
    }

    /// <summary>
    /// The debug flag lets a matching type pass without the color check.
    /// </summary>
    public static bool HasSupportBonus(ColorWarBonusSupport type)
    {
        if (s_forceBonus && s_currentBonusSupport.BonusType == type)
            return true;

        if (s_currentBonusSupport == null)
            return false;
        if (GameTools.Player == null)
            return false;
        return s_currentBonusSupport.BonusType == type && CurrentBonusSupportColor == GameTools.Player.ColorID;
    }

    public static ColorWarBonusSupportInformations GetSupportBonus()
    {
        return s_currentBonusSupport;
    }

    public static void SetSupportBonus(ColorWarBonusSupportInformations bonus)
    {
        s_currentBonusSupport = bonus;
    }

    public static void SetDebugSupportBonus(ColorWarBonusSupportInformations bonus)
    {
        s_currentBonusSupport = bonus;
        s_forceBonus = true;
    }

    /// <summary>
    /// Resets both bonuses to fresh objects and both color fields to -1; the best-color fields and
    /// BonusTimeEnd are left unchanged.
    /// </summary>
    public static void InitializeBonus()
    {
        s_currentBonusSupport = new ColorWarBonusSupportInformations();
        CurrentBonus = new ColorWarBonusInformations();
        CurrentBonusSupportColor = -1;
        CurrentColorBonus = -1;
    }

    /// <summary>
    /// Linear search that returns the first match, or null if there is none.
    /// </summary>
    public ColorWarColorState GetColorWarState(int colorIndex)
    {
        foreach (ColorWarColorState state in ColorStates)
        {
            if (state.ColorIndex == colorIndex)
                return state;
        }
        return null;
    }
}

public class ColorWarColorState : IComparable<ColorWarColorState>
{
    public int NextStateHaxagonCount;
    public ColorWarColorState NextState;
    /// <summary>
    /// 12 is only the initial capacity; the list starts empty.
    /// </summary>
    public List<int> HexagonValue = new List<int>(12);

    public int ColorIndex;
    public int Points;

    /// <summary>
    /// Negated so a larger difference sorts first: 10 − 4 = 6 comes before 8 − 6 = 2 in an
    /// ascending sort.
    /// </summary>
    public int CompareTo(ColorWarColorState other)
    {
        int hexaCount = NextStateHaxagonCount - HexagonValue.Count;
        int otherHexaCount = other.NextStateHaxagonCount - other.HexagonValue.Count;
        return -hexaCount.CompareTo(otherHexaCount);
    }

}
