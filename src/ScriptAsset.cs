using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A script as the node editor saves it: the nodes that run on their own (Actions) and the root
/// sequences. ScriptAssetsManager reads it from XML and keeps one shared instance per script, so
/// its users run copies of the nodes.
/// </summary>
[System.Serializable]
public class ScriptAsset
{
	/// <summary>
	/// The name of the text asset the script was read from (lower case like an engine asset's name,
	/// which its callers read).
	/// </summary>
	[XmlIgnore]
	public string name;

	public List<BehaviorNode> Actions = new List<BehaviorNode>();
	public List<RootSequence> RootSequences = new List<RootSequence>();
}
