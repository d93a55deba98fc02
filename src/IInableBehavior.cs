/// <summary>
/// Marks a node that takes objects in: it reads, through BehaviorTree.GetOutObject(Guid), what the
/// nodes linked to it have put out.
/// </summary>
public interface IInableBehavior
{
}
