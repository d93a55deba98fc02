using System;

/// <summary>
/// The place of a node field in the node editor, lowest first, e.g. [Order(1)].
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class OrderAttribute : Attribute
{
	private readonly int m_order;

	public OrderAttribute(int order)
	{
		m_order = order;
	}

	public int Order
	{
		get { return m_order; }
	}
}
