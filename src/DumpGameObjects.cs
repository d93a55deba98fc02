/*
 * Walks every root GameObject depth-first and writes each object's name, components and reflected
 * property values into a StringWriter, indenting one space per level.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class DumpGameObjects
{
	private readonly StringWriter m_stringWriter;
	/// <summary>
	/// Current indent in spaces; Traverse and Dump raise it for children and components and lower
	/// it afterwards.
	/// </summary>
	private int m_shift;

	public DumpGameObjects()
	{
		m_stringWriter = new StringWriter();
		m_shift = 0;

		foreach(Object o in GameObject.FindObjectsOfType(typeof(GameObject)))
		{
			var go = (GameObject)o;
			// Only roots start a traversal, since Traverse reaches every child through its
			// transform.
			if(go.transform.parent == null)
			{
				Traverse(go);
			}
		}
	}

	private void Traverse(GameObject obj)
	{
		Dump(obj);
		m_shift++;
		
		foreach(Transform t in obj.transform)
		{
			Traverse(t.gameObject);
		}
		m_shift--;
	}
	
	private void DumpComponentProperty(Component cp, PropertyInfo propertyInfo)
	{
		// Name the Property
		m_stringWriter.GetStringBuilder().Append(' ', m_shift);
		m_stringWriter.GetStringBuilder().Append(propertyInfo.PropertyType + " " + propertyInfo.Name);
		
		// Getters can throw; the retry passes one null argument, which reaches indexed properties,
		// and a second failure writes the exception message instead of aborting the dump.
		try
		{
			m_stringWriter.GetStringBuilder().Append(" = " + propertyInfo.GetValue(cp, null) + "\n");
		}
		catch(Exception)
		{
			try
			{
				m_stringWriter.GetStringBuilder().Append("[0] = " + propertyInfo.GetValue(cp, new object[1]) + "\n");
			}
			catch(Exception e)
			{
				m_stringWriter.GetStringBuilder().Append("Boom : " + e.Message + "\n");
			}
		}
	}
	
	private void DumpComponent(Component cp)
	{
		// Name of the Component
		m_stringWriter.GetStringBuilder().Append(' ', m_shift);
		Type t = cp.GetType();
		m_stringWriter.GetStringBuilder().AppendLine(t + " " + cp.name);
		
		// Properties
		PropertyInfo[] properties = t.GetProperties(
			BindingFlags.Instance |
			BindingFlags.Public |
			BindingFlags.NonPublic);
		
		foreach(PropertyInfo propertyInfo in properties)
		{
			DumpComponentProperty(cp, propertyInfo);
		}
	}
	
	private void Dump(GameObject obj)
	{
		// Name of the Game Object
		m_stringWriter.GetStringBuilder().Append(' ', m_shift);
		m_stringWriter.GetStringBuilder().AppendLine(obj.name);
		
		m_shift++;
		// Components
		Component[] components = obj.GetComponents<Component>();
		foreach(Component cp in components)
		{
			DumpComponent(cp);
		}
		m_shift--;

		m_stringWriter.GetStringBuilder().Length = 0;
	}
}
