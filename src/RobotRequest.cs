/*
 * Debrief-list buttons that leave the scene for a revenge attack or for a replay of a past attack,
 * plus the list item that holds each entry's data. Both buttons check and take
 * ButtonRevenge.LockRevengeStarted, disable their own collider, fade to black and load
 * LevelAttack. Revenge fetches the opponent by name while a coroutine fades out and polls for the
 * reply. Replay copies the debrief entry into LevelAttackReplay's static fields. DebriefItem moves
 * a colored marker to one area's position once areas are loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class ButtonRevenge : MonoBehaviour
{
	/// <summary>
	/// Static lock shared with the replay button and the front menu, so only one scene change can
	/// start; in these files only a failed revenge request sets it back to false.
	/// </summary>
	public static bool LockRevengeStarted;
	public string PlayerName;
	public int PlayerID;
	public string PlayerVersion;

	private NetworkPlayer m_player;
	private bool m_requestFailed;
	
	public void ClickRevenge()
	{
		if (LockRevengeStarted)
			return;

		// When IsSuperiorVersion holds for the opponent's version, an upgrade prompt is created at
		// (-5000, 5000) instead, and the lock is not taken.
		if (GameTools.IsSuperiorVersion(PlayerVersion))
		{
			GameObject upgrade = GameObjectExtension.Instantiate("SoftUpgrade", new Vector3(-5000, 5000, 0), Quaternion.identity);
			SoftUpgrade sUpgrade = upgrade.GetComponent<SoftUpgrade>();
			sUpgrade.SetText("Replay_Update");
			return;
		}
		// The lock is taken and the failure flag is reset before the coroutine and the request
		// start, so the coroutine never reads a failure left from an earlier click.
		LockRevengeStarted = true;
		m_requestFailed = false;
		StartCoroutine(StartRevenge());
		NetworkWrapper.Instance.GetPlayer(PlayerName, PlayerReceived);
		collider.enabled = false;
	}

	private void PlayerReceived(HttpServiceJSONCall.ConnectionState state, JSONNode result)
	{
		if (state.Status == HttpServiceJSONCall.Status.Success)
		{
			m_player = new NetworkPlayer(result);
		}
		else
		{
			m_requestFailed = true;
			// CancelRetry stops the call from being retried. The failure reaches StartRevenge only
			// through m_requestFailed.
			state.CancelRetry = true;
		}
	}

	private IEnumerator StartRevenge()
	{
		// The revenge is recorded before the player data arrives, and the failure path does not
		// undo it.
		GameTools.Player.AddRevengeDone(PlayerID);
		yield return new WaitForSeconds(0.1f);
		CameraFade.StartAlphaFade(Color.black, false, 1.3f, 0);
		yield return new WaitForSeconds(0.3f);

        // Scoring data is cleared and IsRevenge is set before the wait; IsRevenge is set back only
        // if the request fails.
        ScoringLevel.MapScoringData = null;
        ScoringLevel.IsRevenge = true;
		
		// Polls every 0.1 s; when the request fails the screen fades back, the lock is released
		// and the button is enabled again.
		while (m_player == null)
		{
			if (m_requestFailed)
			{
				ScoringLevel.IsRevenge = false;
				CameraFade.StartAlphaFade(Color.black, true, 1.3f, 0);
				LockRevengeStarted = false;
				collider.enabled = true;
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}

		// The opponent's color, profile and soldier skin are stored in static fields before
		// StartNewAttack and the scene load.
		GameTools.EnemyColor = m_player.Color;
		LevelAttack.PlayerToAttack = m_player;
		SkinMacroBuilder.SoldierSkin = m_player.SoldierSkinName;

		LevelAttack.StartNewAttack();
		yield return new WaitForSeconds(0.1f);
		LoadingScreen.LoadLevel("LevelAttack");
	}
}

public class ButtonShowReplay : MonoBehaviour
{
	public string DateStr;
	public string DateParameter;
	public int AttackerStep;

	public void ShowReplay()
	{
		if (ButtonRevenge.LockRevengeStarted)
			return;
		ButtonRevenge.LockRevengeStarted = true;

		AudioController.Play("Gui_Click_Gen");

		CameraFade.StartAlphaFade(Color.black, false, 1.5f, 0);
		StartCoroutine(StartReplay());
		collider.enabled = false;
	}
	
	private IEnumerator StartReplay()
	{
		// The 1 s wait lets most of the 1.5 s fade run before the scene data is set.
		yield return new WaitForSeconds(1);

		// The button must be a direct child of the object that carries DebriefItem.
		GameObject root = transform.parent.gameObject;
		DebriefItem debriefItem = root.GetComponent<DebriefItem>();
		LevelAttackReplay.ReplaysDescription = debriefItem.Description;
		LevelAttackReplay.PlayerAttacker = debriefItem.LabelPseudo.text;

		SkinMacroBuilder.Reversed = true;
		SkinMacroBuilder.SoldierSkin = debriefItem.SoldierSkin;
		LevelAttackReplay.AttackerStep = AttackerStep;
		LevelAttackReplay.DateParameter = DateParameter;
		LevelAttackReplay.DateStr = DateStr;
		LevelAttack.ReplayMode = true;
		GameTools.EnemyColor = GameTools.PlayerColor;

		// When the entry's color index equals the player's ColorID, the next index is used
		// instead. So 4 and 4 give color 5, while an entry index of 2 against a ColorID of 4 gives
		// color 2.
		if (debriefItem.ColorIndex == GameTools.Player.ColorID)
			GameTools.Player.Color = ColorTool.GetColorFromIndex(debriefItem.ColorIndex + 1);
		else
			GameTools.Player.Color = ColorTool.GetColorFromIndex(debriefItem.ColorIndex);

		Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.CreationToDebrief);

		SceneManager.ForcedAwake = true;

		LoadingScreen.LoadLevel("LevelAttack");
	}
}

public class DebriefItem : MonoBehaviour
{
	public UILabel LabelPseudo;
	public UILabel LabelDate;
	public UILabel LabelXP;
	public UILabel LabelMedals;
	public UILabel LabelDefeat;
	public UILabel LabelRank;
	public UILabel LabelPlusRank;
	public string SoldierSkin;

	public GameObject Victory;
	public GameObject Defeat;

	public SimpleJSON.JSONNode Description;

	public int ColorIndex;

	public List<UISprite> AreasLeft;
	public List<UISprite> AreasRight;

	public UISprite Flag;
	
	public UISprite Medal;

	public List<UISprite> SpriteEnemies;
	public List<UISprite> SpritesPlayer;

	public GameObject RevengeButton;
	public GameObject RevengeNotAvailable;

	public GameObject RIP;

	public UISprite ColoredArea;
	public Transform[] AreaPositions;
	
	public GameObject[] Stars;
	public UISprite SpriteLeague;

	public int AreaID = 0;
	private bool m_initialized = false;

	/// <summary>
	/// Does nothing until MacroLevelCommon has areas, and after that runs only once. An AreaID past
	/// the end falls back to the first area; for example, AreaID 5 with 3 areas uses index 0.
	/// </summary>
	private void OnEnable()
    {
        if (MacroLevelCommon.Instance == null || MacroLevelCommon.Instance.Areas.Count <= 0)
            return;
        
        if (m_initialized) 
            return;

        m_initialized = true;

        int index = AreaID;
        if (index >= MacroLevelCommon.Instance.Areas.Count)
            index = 0;

        int areaId = 0;
        if (index < MacroLevelCommon.Instance.Areas.Count)
            areaId = MacroLevelCommon.Instance.Areas[index].AreaId;

        // AreaId is treated as 1-based here: AreaId 1 picks AreaPositions[0], so the array must
        // reach the largest AreaId.
        ColoredArea.transform.position = AreaPositions[areaId - 1].transform.position;
        ColoredArea.color = GameTools.Player.Color;
    }
}
