using System.Collections;
using UnityEngine;

/// <summary>
/// Executes the ScriptBehavior of its GameObject StartDelay seconds after it starts, unless that
/// script has been stopped (disabled) in the meantime.
/// </summary>
public class StartScriptBehavior : MonoBehaviour
{
	public float StartDelay;

	private void Start()
	{
		StartCoroutine(ExecuteAfterDelay());
	}

	private IEnumerator ExecuteAfterDelay()
	{
		yield return new WaitForSeconds(StartDelay);

		ScriptBehavior script = GetComponent<ScriptBehavior>();
		if (script == null)
		{
			Debug.LogError("there's no script to start on " + name);
			yield break;
		}
		if (script.enabled)
		{
			script.Execute(null);
		}
	}
}
