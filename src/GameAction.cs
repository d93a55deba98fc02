/*
 * Stores one recorded gameplay event as a type, an integer value, an optional second value and a
 * time stamp, and rebuilds one from a space-separated text record. The text holds the type number,
 * the value, the second value only for LoseSoldierFromItem and DestroyItem, then the time.
 */
using UnityEngine;

class GameAction
{
    public enum GameActionType
    {
        LoseSoldier,
        GainSoldiers,
        CapturePointStart,
        CapturePointEnd,
        LoseSoldierFromItem,
        DestroyItem,
        GameOverCircle,
        DestroyLandItem,
        SetMercenary,
        MercenaryDeath,
        PiecesCollected,
        AttackerVictory,
        AttackerGameOver,
        HasBoss,
        StartBossFight
    }


    public GameActionType ActionType;
    public int Value;
    public int? Value2;
    public float Timer;

    /// <summary>
    /// The timer starts at the current game time; CreateFromText overwrites it with the parsed
    /// (normalized) time.
    /// </summary>
    public GameAction()
    {
        Timer = Time.time;
    }

    /// <summary>
    /// GameHistory.AddAction merges an action into the previous one only when this is true, so
    /// LoseSoldier is the only type that is summed on record.
    /// </summary>
    public bool IsCumulativeGameAction()
    {
        return ActionType == GameActionType.LoseSoldier;
    }

    public bool MoveAfterThisAction()
    {
        return ActionType == GameActionType.LoseSoldierFromItem;
    }

    public static GameAction CreateFromText(string description)
    {
        GameAction action = new GameAction();
        string[] splitString =  description.Split(' ');
        int index = 0;
        action.ActionType = (GameActionType)int.Parse(splitString[index]);
        action.Value = int.Parse(splitString[++index]);

        // Example: "4 3 17 0.42" gives LoseSoldierFromItem, Value 3, Value2 17, Timer 0.42; for a
        // type without Value2 the third token is read as the timer.
        if (action.UseValue2())
        {
            action.Value2 = int.Parse(splitString[++index]);
        }

        action.Timer = float.Parse(splitString[++index]);
        
        return action;
    }

    private bool UseValue2()
    {
        return ActionType == GameActionType.LoseSoldierFromItem || ActionType == GameActionType.DestroyItem;
    }
}
