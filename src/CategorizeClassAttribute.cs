using System;

/// <summary>
/// The node editor's category of a behaviour node class, e.g. [CategorizeClass("Micro/SquadAction")].
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class CategorizeClassAttribute : Attribute
{
	private readonly string m_category;

	public CategorizeClassAttribute(string category)
	{
		m_category = category;
	}

	public string Category
	{
		get { return m_category; }
	}
}
