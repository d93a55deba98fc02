/// <summary>
/// Root of a tech tree: it has no effect of its own, its Sons are the first node of each chain,
/// and UnApplyEffect puts back the defaults of every value that one side's nodes may have changed.
/// </summary>
public class TechTreeRoot : TechTreeNode
{
    public override void ApplyEffect()
    {
    }

    public void UnApplyEffect(bool defensiveTree)
    {
        GlobalsVariables.ResetTechTreeValues(defensiveTree);
        EffectApplyed = false;
    }
}
