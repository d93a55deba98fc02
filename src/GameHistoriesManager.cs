using System.Collections.Generic;

/// <summary>
/// Records the attack in progress as a GameHistory (soldiers lost and gained, capture points,
/// items destroyed...), for the scoring, the saved replay and the defender's report. One history
/// is recorded at a time; it stays until CleanHistory.
/// </summary>
class GameHistoriesManager
{
    private static GameHistoriesManager s_instance;

    public List<GameHistory> GameHistories = new List<GameHistory>();

    /// <summary>
    /// Set while an item's shot is counting its own kills, so that the soldiers' deaths are not
    /// counted a second time as plain losses.
    /// </summary>
    public bool DisableLoseSoldier;

    public static GameHistoriesManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameHistoriesManager();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Starts recording a new history.
    /// </summary>
    public void CreateNewHistory()
    {
        GameHistory history = new GameHistory();
        history.StartRecord();
        GameHistories.Add(history);
        DisableLoseSoldier = false;
    }

    /// <summary>
    /// The history being (or last) recorded, null when there is none.
    /// </summary>
    public GameHistory GetCurentHistory()
    {
        return GameHistories.Count == 0 ? null : GameHistories[GameHistories.Count - 1];
    }

    public void StopHistory()
    {
        GameHistory history = GetCurentHistory();
        if (history != null)
        {
            history.StopRecord();
        }
    }

    public void CleanHistory()
    {
        GameHistories.Clear();
        DisableLoseSoldier = false;
    }

    public void AddLoseSoldierAction(int count)
    {
        if (DisableLoseSoldier)
        {
            return;
        }
        Add(GameAction.GameActionType.LoseSoldier, count);
    }

    /// <summary>
    /// Soldiers killed by the map item on that tile.
    /// </summary>
    public void AddLoseSoldierFromItemAction(int count, int tileIndex)
    {
        if (tileIndex < 0)
        {
            return;
        }
        Add(GameAction.GameActionType.LoseSoldierFromItem, count, tileIndex);
    }

    public void AddLoseSoldierFromItemAction(int count, MacroItemInformation item)
    {
        if (item == null)
        {
            return;
        }
        AddLoseSoldierFromItemAction(count, item.MacroTileIndex);
    }

    public void AddGainSoldierAction(int count)
    {
        Add(GameAction.GameActionType.GainSoldiers, count);
    }

    public void AddCapturePointStart(int team)
    {
        Add(GameAction.GameActionType.CapturePointStart, team);
    }

    public void AddCapturePointEnd(int team)
    {
        Add(GameAction.GameActionType.CapturePointEnd, team);
    }

    /// <summary>
    /// Items destroyed on a tile of the attacked area.
    /// </summary>
    public void AddDestroyItem(int count, int tileIndex)
    {
        Add(GameAction.GameActionType.DestroyItem, count, tileIndex);
    }

    public void AddGameOverCapture()
    {
        Add(GameAction.GameActionType.GameOverCircle, 0);
    }

    public void AddMercenarySet(int mercenary)
    {
        Add(GameAction.GameActionType.SetMercenary, mercenary);
    }

    public void AddMercenaryDeath()
    {
        Add(GameAction.GameActionType.MercenaryDeath, 0);
    }

    public void AddPiecePillage(int count)
    {
        Add(GameAction.GameActionType.PiecesCollected, count);
    }

    public void AddAttackerVictory()
    {
        Add(GameAction.GameActionType.AttackerVictory, 0);
    }

    public void AddAttackerGameOver()
    {
        Add(GameAction.GameActionType.AttackerGameOver, 0);
    }

    public void AddHasBoss()
    {
        Add(GameAction.GameActionType.HasBoss, 0);
    }

    public void StartBossFight()
    {
        Add(GameAction.GameActionType.StartBossFight, 0);
    }

    private void Add(GameAction.GameActionType type, int value, int? value2 = null)
    {
        GameHistory history = GetCurentHistory();
        if (history == null)
        {
            return;
        }
        GameAction action = new GameAction();
        action.ActionType = type;
        action.Value = value;
        action.Value2 = value2;
        history.AddAction(action);
    }
}
