/*
 * Attack button for one colour on the colour-war map. It is hidden when its ColorIndex is the
 * player's, and a click zooms the container by 38 towards the button. ExecuteAttack, started by
 * ReceivePlayer on a successful response, waits a second, picks the enemy colour, stores the
 * target and loads the LevelAttack scene.
 */
using UnityEngine;
using System.Collections;

public class FindOpponentButton : MonoBehaviour
{
	public bool UseColorIndex;
	public int ColorIndex = -1;
	public GameObject ZoomDestination;

	public void Awake()
	{
		if (GameTools.Player == null)
		{
			GameTools.Player = new NetworkPlayer("bob", string.Empty);
		}
		gameObject.SetActive(ColorIndex != GameTools.Player.ColorID);
	}

	public void OnClick()
	{
		AudioController.Play("Gui_Button_Attack");
		ScoringLevel.MapScoringData = null;

		GameObject containerObject = GameObject.Find("ColorWarContainer");
		Vector3 pos2ZoomOut = gameObject.transform.localPosition + ZoomDestination.transform.localPosition;
		// Scaling by 38 while moving by minus 38 times the summed offset brings that point to the
		// container's origin.
		TweenPosition tp = TweenPosition.Begin(containerObject, 0.7f, (-1) * pos2ZoomOut * 38);
		tp.ignoreTimeScale = false;
		TweenScale ts = TweenScale.Begin(containerObject, 0.7f, Vector3.one * 38);
		ts.ignoreTimeScale = false;

		StartCoroutine(GotoAttackAnimation());
	}

	private IEnumerator GotoAttackAnimation()
	{
		yield return new WaitForSeconds(0.2f);
	}

	private IEnumerator ExecuteAttack(NetworkPlayer player)
	{
		yield return new WaitForSeconds(1.0f);
		GameTools.EnemyColor = player.Color;
		Color myColor = PlayerPrefsX.GetColor("PlayerColor");
		bool isDistValid = ColorDistanceComparer.IsColorDistanceValid(myColor, GameTools.EnemyColor);
		if (!isDistValid)
		{
			// A colour too close to the player's is replaced by the next of six indices, wrapping
			// from 5 to 0.
			GameTools.EnemyColor = ColorTool.GetColorFromIndex((ColorTool.GetColorIndex(myColor) + 1) % 6);
		}
		LevelAttack.PlayerToAttack = player;
		SkinMacroBuilder.SoldierSkin = player.SoldierSkinName;
		LevelAttack.StartNewAttack();
		SceneManager.ForcedAwake = true;
		Application.LoadLevel("LevelAttack");
	}

	private void ReceivePlayer(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			return;
		}
		NetworkPlayer player = new NetworkPlayer(node);
		StartCoroutine(ExecuteAttack(player));
	}
}
