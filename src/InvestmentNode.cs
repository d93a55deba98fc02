/// <summary>
/// Tech-tree node of the investment: while it is unlocked, the player's territories produce
/// pieces that attackers can pillage.
/// </summary>
public class InvestmentNode : TechTreeNode
{
    public override void ApplyEffect()
    {
        GlobalsVariables.Pillaging = true;
    }

    public override void UnApplyEffect()
    {
        GlobalsVariables.Pillaging = false;
    }
}
