/// <summary>
/// Tech-tree node of the daily quests: while it is unlocked, the hub shows the daily quests
/// button and offers the difficulty choice of the territories.
/// </summary>
public class DailyQuestAndDifficultyNode : TechTreeNode
{
    public override void ApplyEffect()
    {
        GlobalsVariables.DailyQuestEnable = true;
        GlobalsVariables.EnableDifficultyChange = true;
    }

    public override void UnApplyEffect()
    {
        GlobalsVariables.DailyQuestEnable = false;
        GlobalsVariables.EnableDifficultyChange = false;
    }
}
