using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Loads scripts and keeps them. A script is a TextAsset served by Resources at the script's name
/// (its location under Resources), holding a ScriptAsset in XML; its nodes are written with their
/// class name as xsi:type, e.g.
/// &lt;ScriptAsset xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"&gt;&lt;Actions&gt;
/// &lt;BehaviorNode xsi:type="SetVariableAction"&gt;&lt;Name&gt;Wave&lt;/Name&gt;&lt;Value&gt;1&lt;/Value&gt;&lt;/BehaviorNode&gt;
/// &lt;/Actions&gt;&lt;RootSequences&gt;&lt;RootSequence&gt;&lt;Children&gt;...&lt;/Children&gt;&lt;/RootSequence&gt;&lt;/RootSequences&gt;&lt;/ScriptAsset&gt;
/// </summary>
public static class ScriptAssetsManager
{
	private static readonly Dictionary<string, ScriptAsset> s_scripts = new Dictionary<string, ScriptAsset>();
	private static XmlSerializer s_serializer;

	/// <summary>
	/// Called when a fight scene starts: builds the XML reader of scripts ahead of the first load.
	/// </summary>
	public static void Precache()
	{
		GetSerializer();
	}

	/// <summary>
	/// Loads the named script now, so that the fight does not wait for it later.
	/// </summary>
	public static void Precache(string scriptName)
	{
		GetScript(scriptName);
	}

	/// <summary>
	/// The named script, loaded once and then kept; null (with an error logged) when there is no such
	/// text asset.
	/// </summary>
	public static ScriptAsset GetScript(string scriptName)
	{
		ScriptAsset script;
		if (s_scripts.TryGetValue(scriptName, out script))
		{
			return script;
		}

		TextAsset textAsset = Resources.Load(scriptName, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("there's no script with this name : " + scriptName);
			return null;
		}

		using (StringReader reader = new StringReader(textAsset.text))
		{
			script = (ScriptAsset)GetSerializer().Deserialize(reader);
		}
		script.name = textAsset.name;
		s_scripts[scriptName] = script;
		return script;
	}

	/// <summary>
	/// One reader for every script; it knows each node class that XML can create (the concrete
	/// subclasses of BehaviorNode with a public parameterless constructor).
	/// </summary>
	private static XmlSerializer GetSerializer()
	{
		if (s_serializer == null)
		{
			List<Type> nodeTypes = new List<Type>();
			foreach (Type type in typeof(BehaviorNode).Assembly.GetTypes())
			{
				if (type.IsSubclassOf(typeof(BehaviorNode)) && !type.IsAbstract && type.IsPublic
					&& type.GetConstructor(Type.EmptyTypes) != null)
				{
					nodeTypes.Add(type);
				}
			}
			s_serializer = new XmlSerializer(typeof(ScriptAsset), nodeTypes.ToArray());
		}
		return s_serializer;
	}
}
