/// <summary>
/// A node with an out-connection: NodeDestinationGuid is the Guid of the node it is linked to, which
/// receives the objects this node puts out (or, for PlayParalleleBehaviorNode, the root sequence it
/// starts).
/// </summary>
public interface IOutableBehavior
{
	string NodeDestinationGuid { get; set; }
}
