/*
 * Pairs a save identifier with the first node of its chain.
 */
using System;

[Serializable]
public class TechTreeRootNode
{
    public String SaveID;
    public TechTreeNode Node;
}
