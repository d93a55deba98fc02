/*
 * Runs the script asset at TextAssetLocation under the tree name ScriptName. Each update adds a
 * fresh ScriptBehavior component to one shared, lazily created "ScriptExecuter" object, then
 * reports Success.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClassAttribute("Common")]
public class ExecuteScriptAction : BehaviorNode
{
	public string TextAssetLocation;
	public string ScriptName;

	/// <summary>
	/// Shared by every instance of this node. Unity's null check also turns true once the object is
	/// destroyed, so it is recreated then.
	/// </summary>
	private static GameObject s_go;

	public ExecuteScriptAction()
		: base()
	{
	}

	protected override NodeState UpdateInternal()
	{
		if (s_go == null)
		{
			s_go = new GameObject("ScriptExecuter");
		}

		ScriptBehavior scriptBehavior = s_go.AddComponent<ScriptBehavior>();
		ScriptAsset scriptAsset = ScriptAssetsManager.GetScript(TextAssetLocation);
		scriptBehavior.Initialize(scriptAsset, 0.2f);
		scriptBehavior.BehaviorTreeName = ScriptName;
		scriptBehavior.Execute(null);

		return NodeState.Success;
    }

	protected override BehaviorNode CopyInternal()
	{
		ExecuteScriptAction node = new ExecuteScriptAction();
		node.TextAssetLocation = this.TextAssetLocation;
		node.ScriptName = this.ScriptName;

		return node;
	}
}
