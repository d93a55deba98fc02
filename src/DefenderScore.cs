/*
 * Turns a server list of unseen defence results into stored game records, achievement and quest
 * progress, stolen-coin and destruction summaries, and one debrief row per stored game.
 * ReceiveUnviewedGame parses each entry and prices it with GetDefenderGain, then sorts the whole
 * stored list and builds the rows. The last row built is kept in m_debrief and m_gameInfos, which
 * CheckAnalytics reads, so CheckAnalytics reports nothing until ReceiveUnviewedGame has run.
 * DebriefItemsParent must be assigned before the call, since every row is parented under it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenderScore
{
	/// <summary>
	/// Parsed by name from GamePlayedInformation.ScoreDefender with Enum.Parse, so the server
	/// strings must match these names exactly. GetGainWin pays more from D up to S; X has no entry
	/// there and yields zero gains.
	/// </summary>
	public enum EDefenderScore
	{
		D,
		C,
		B,
		A,
		S, 
		X
	}

	/// <summary>
	/// NStolenCoins, AttackerColors and AttackedAreas are parallel: each gets one entry, at the
	/// same index, for every game of the last call that holds at least one coin pickup.
	/// </summary>
	public List<int> NStolenCoins;
	public List<Color> AttackerColors;
	public List<int> AttackedAreas;
	public List<GamePlayedInformation> NewInfos;
	/// <summary>
	/// Maps an area number to the tile item ids destroyed there, built from the destruction
	/// strings; a later string for the same area replaces the earlier list.
	/// </summary>
	public Dictionary<int, List<int>> DestroyedTileItems;
	/// <summary>
	/// Set true when any parsed game contains a coin pickup; ReceiveUnviewedGame only ever sets it
	/// and never clears it.
	/// </summary>
	public bool PiecesStolen;
	public GameObject DebriefItemsParent;
	private DebriefItem m_debrief;
	private GamePlayedInformation m_gameInfos;
	/// <summary>
	/// Reward for one defence, medals and XP, as chosen by GetDefenderGain.
	/// </summary>
	private struct DefenderGain
	{
		public int MedalCount;
		public int XPCount;
	}
	
	/// <summary>
	/// Returns the raw destruction string of every entry in server order, including entries whose
	/// record failed to parse, because each string is added before the try block. The output lists
	/// are recreated at the start, so they describe only this call, while the stored
	/// GamePlayedInformations list keeps growing across calls.
	/// </summary>
	public List<string> ReceiveUnviewedGame(SimpleJSON.JSONNode result)
	{
		List<string> destructions = new List<string>();
		NStolenCoins = new List<int>();
		AttackerColors = new List<Color>();
		AttackedAreas = new List<int>();
		DestroyedTileItems = new Dictionary<int, List<int>>();
		// Loads earlier records first, so new ones are appended to the stored history and saved
		// along with it.
		GamePlayedInformation.LoadFromDisk();
		
		SimpleJSON.JSONArray array = result as SimpleJSON.JSONArray;

		NewInfos = new List<GamePlayedInformation>();
		if (array != null)
		{
			CreatePastille(array);

			for (int i = 0; i < array.Count; i++)
			{
				SimpleJSON.JSONNode informations = array[i]["informations"];
				string date = array[i]["date"];
				string eloDefender = array[i]["game_elo_offset_defender"];

				int intEloDefender = 0;
				// A missing or non-numeric elo offset leaves intEloDefender at 0.
				int.TryParse(eloDefender, out intEloDefender);

				destructions.Add(array[i]["destructions"]);
				GamePlayedInformation info = null;
				// Any exception in this block, such as a ScoreDefender string that Enum.Parse
				// rejects, removes the record from both lists, and the loop carries on with the
				// next entry.
				try
				{

					info = new GamePlayedInformation(informations, date, intEloDefender);

					info.Version = array[i]["version"];

					GameTools.Player.RemoveRevengeDone(info.AttackerID);
					info.EloChangeDefender = intEloDefender;
					GamePlayedInformation.GamePlayedInformations.Add(info);
					NewInfos.Add(info);
					EDefenderScore score = (EDefenderScore)System.Enum.Parse(typeof(EDefenderScore), info.ScoreDefender);
					DefenderGain gain = GetDefenderGain(info.DefenderVictory, score, info.NbAreas);
					info.MedalsWon = new SafeInt(gain.MedalCount);
					info.XpWon = gain.XPCount;

					if (info.DefenderVictory)
					{
						SuccesManager.Instance.AddVarData("AD004", 1);
						SuccesManager.Instance.CheckWinAgainAllColor(info.ColorId);
					}
					else
					{
						SuccesManager.Instance.CheckAttackedByAllColor(info.ColorId);
						SuccesManager.Instance.AddVarData("AD016", 1);
					}


					if ((score == DefenderScore.EDefenderScore.A) || (score == DefenderScore.EDefenderScore.S))
					{
						SuccesManager.Instance.AddVarData("AD005", 1);
					}

					if ( (score == DefenderScore.EDefenderScore.B)
					    ||(score == DefenderScore.EDefenderScore.A)
					    ||(score == DefenderScore.EDefenderScore.S))
					{
						DailyQuestSingleton.Instance.PushDailyQuest("M2015", 1);
					}
					if ((score == EDefenderScore.D))
					{
						SuccesManager.Instance.AddVarData("AD011", 1);
					}
					// Counts coin-pickup actions in the replay history. AD018 goes up once per
					// pickup, and AD021 once per boss-fight start but only on a defender victory.
					int nStolenCoins = 0;
					GameHistory history = GetHistoryFromDescription(info.GameDescriptions);
					foreach (GameAction action in history.Actions)
					{
						if (action.ActionType == GameAction.GameActionType.PiecesCollected)
						{
							SuccesManager.Instance.AddVarData("AD018", 1, true);

							nStolenCoins++;
							PiecesStolen = true;
						}

						if (info.DefenderVictory && action.ActionType == GameAction.GameActionType.StartBossFight)
						{
							SuccesManager.Instance.AddVarData("AD021", 1, true);
						}
					}
					if (nStolenCoins > 0)
					{
						NStolenCoins.Add(nStolenCoins);
						AttackerColors.Add(ColorTool.GetColorFromIndex(info.ColorId));
						AttackedAreas.Add(info.AreaID);
					}
				}
				catch (System.Exception)
				{
					if (info != null)
					{
						GamePlayedInformation.GamePlayedInformations.Remove(info);
						NewInfos.Remove(info);
					}
				}
			}
			// Each destruction string reads as area number, count, then that many item ids,
			// separated by single spaces; for example "3 2 14 27" sets DestroyedTileItems[3] to
			// [14, 27]. Null, "No_Destruction", an empty first token or "null" are skipped.
			foreach (string destruction in destructions)
			{
				if (destruction == "No_Destruction" || destruction == null)
				{
					continue;
				}

				string[] splitedStr = destruction.Split(' ');
				int strIndex = 0;
				if (string.IsNullOrEmpty(splitedStr[strIndex]) || (splitedStr[strIndex] == "null"))
					continue;
				
				int areaNumber = int.Parse(splitedStr[strIndex++]);
				DestroyedTileItems[areaNumber] = new List<int>();
				int nDestructions = int.Parse(splitedStr[strIndex++]);
				for (int i = 0; i < nDestructions; i++)
				{
					int destructionId = int.Parse(splitedStr[strIndex++]);
					DestroyedTileItems[areaNumber].Add(destructionId);
				}
				
			}
			// Saves only when the server returned entries, so an empty response leaves the stored
			// data as loaded.
			if (array.Count > 0)
			{
				GamePlayedInformation.SaveToDisk();
			}
		}

		GameObject debriefPanel = DebriefItemsParent;

		// Sorting uses GamePlayedInformation's own comparison. Walking backwards puts the last
		// element in the top row at y 0, and each following row sits 175 units lower.
		GamePlayedInformation.GamePlayedInformations.Sort();
		int index = 0;
		for (int i = GamePlayedInformation.GamePlayedInformations.Count - 1; i >= 0; --i)
		{
			GamePlayedInformation info = GamePlayedInformation.GamePlayedInformations[i];
			GameObject go = GameObjectExtension.Instantiate("Macro3/DebriefItem", Vector3.zero, Quaternion.identity) as GameObject;
			// With fewer than four stored games, dragging is disabled on every row.
			if (GamePlayedInformation.GamePlayedInformations.Count < 4)
				go.GetComponent<UIDragPanelContents>().enabled = false;


			GameObject goReplay = go.transform.FindChild("ButtonShowReplay").gameObject;
			ButtonShowReplay bSR = goReplay.GetComponent<ButtonShowReplay>();

			GenericTool.SetParentNGUI(go, debriefPanel);
			go.transform.localPosition = new Vector3(0, -index * 175, 0);
			DebriefItem debriefItem = go.GetComponent<DebriefItem>();

			debriefItem.LabelPseudo.LocalisationAvailable = false;
			debriefItem.LabelPseudo.text = info.Attacker;
			debriefItem.SoldierSkin = info.SoldierSkin;
			debriefItem.LabelPseudo.height = 40;
			// Sign and magnitude go to separate labels: an offset of -12 shows "-" and "12", and 0
			// shows "+" and "0".
			debriefItem.LabelPlusRank.text = (info.EloChangeDefender < 0 ? "-" : "+");
			debriefItem.LabelRank.text = "" + Mathf.Abs(info.EloChangeDefender);
			debriefItem.AreaID = info.AreaID;
			
			// Leagues 0 to 3 each pick a plate sprite, and any other value keeps the prefab's
			// sprite. Stars must hold at least StarCount entries.
			int starLeague = NetworkPlayer.LeagueFromElo(info.Elo);
			if (starLeague == 0)
			{
				debriefItem.SpriteLeague.spriteName = "War_Diary_Plate1";
			}
			if (starLeague == 1)
			{
				debriefItem.SpriteLeague.spriteName = "War_Diary_Plate2";
			}
			if (starLeague == 2)
			{
				debriefItem.SpriteLeague.spriteName = "War_Diary_Plate3";
			}
			if (starLeague == 3)
			{
				debriefItem.SpriteLeague.spriteName = "War_Diary_Plate4";
			}
			int starCount = NetworkPlayer.StarCount(info.Elo, starLeague);
			for (int s = 0; s < starCount; ++s)
			{
				debriefItem.Stars[s].SetActive(true);
			}

			// The revenge button only receives the attacker's name, id and version when revenge is
			// available; otherwise it is hidden and the not-available marker is left as it is.
			if (!GameTools.Player.RevengeAvailable(info.AttackerID))
			{
				debriefItem.RevengeButton.SetActive(false);
			}
			else
			{
				debriefItem.RevengeNotAvailable.SetActive(false);
				debriefItem.RevengeButton.SetActive(true);
				debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerName = info.Attacker;
				debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerID = info.AttackerID;
				debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerVersion = info.Version;
			}

			// Relative age uses local time and the largest non-zero unit. Exactly one day shows
			// YESTERDAY; otherwise the day, hour or minute count is passed as a parameter, raised
			// to at least 2, so 1 hour 20 minutes gives HOURS_AGO with 2. Under a minute shows
			// JUST_NOW.
			System.TimeSpan diff = System.DateTime.Now - info.Date;
			string dt;
			UILabel label = debriefItem.LabelDate;
			UILabelParameters param = label.GetComponent<UILabelParameters>();
			param.Parameters = new List<string>();

			if (diff.Days > 0)
			{
				if (diff.Days == 1)
				{
					dt = "YESTERDAY";
				}
				else
				{
					dt = "DAY_AGO";
					int nbDays = Mathf.Max(diff.Days, 2);
					param.Parameters.Add(nbDays.ToString());
				}
			}
			else if (diff.Hours > 0)
			{
				dt = "HOURS_AGO";
				int nbHours = Mathf.Max(diff.Hours, 2);
				param.Parameters.Add(nbHours.ToString());
			}
			else if (diff.Minutes > 0)
			{
				dt = "MINUTES_AGO";
				int nbMinutes = Mathf.Max(diff.Minutes, 2);
				param.Parameters.Add(nbMinutes.ToString());
			}
			else
			{
				dt = "JUST_NOW";
			}

			// Computed for every listed game, not only the ones parsed in this call, and written
			// to LabelMedals and LabelXP further down.
			EDefenderScore score = (EDefenderScore)System.Enum.Parse(typeof(EDefenderScore), info.ScoreDefender);
			DefenderGain gain = GetDefenderGain(info.DefenderVictory, score, info.NbAreas);
			label.text = dt;
			label.height = 25;
			
			Color attackerColor = ColorTool.GetColorFromIndex(info.ColorId);
			int areaID = info.AreaID;
			// An areaID beyond the known areas falls back to area 0, and AreaPositions is indexed
			// by that area's AreaId minus one.
			if (areaID >= MacroLevelCommon.Instance.Areas.Count)
				areaID = 0;
			int areaIndex = 0;
			// Looks up the area's own index once areaID is known to be in range.
			if (areaID < MacroLevelCommon.Instance.Areas.Count)
				areaIndex = MacroLevelCommon.Instance.Areas[areaID].AreaId - 1;
			debriefItem.ColoredArea.transform.position = debriefItem.AreaPositions[areaIndex].transform.position;
			debriefItem.ColoredArea.color = GameTools.PlayerColor;
			
			// When the attacker shares the player's colour index, the next index is used, so both
			// sides stay distinguishable; for example, both at 2 gives the attacker colour index
			// 3.
			if (info.ColorId == GameTools.Player.ColorID)
			{
				attackerColor = ColorTool.GetColorFromIndex(info.ColorId + 1);
			}
			// The first AttackerStep segments on both sides take the attacker colour.
			for (int a = 0; a < info.AttackerStep; ++a)
			{
				debriefItem.AreasLeft[a].color = attackerColor;
				debriefItem.AreasRight[a].color = attackerColor;
			}
			
			foreach (UISprite sprite in debriefItem.SpritesPlayer)
			{
				if (sprite == null)
					continue;
				sprite.color = GameTools.PlayerColor;
			}
			
			foreach (UISprite sprite in debriefItem.SpriteEnemies)
			{
				if (sprite == null)
					continue;
				sprite.color = attackerColor;
			}

			// On a defence win, segments from AttackerStep to 3 are repainted: the left one at
			// AttackerStep keeps the attacker colour, while the later left ones and all right ones
			// take the player colour. For AttackerStep 1, left segments 0 and 1 end up
			// attacker-coloured and 2 and 3 player-coloured. AttackerStep must be 0 to 3 to index
			// RIPLocations.
			if (info.DefenderVictory)
			{
				debriefItem.Flag.color = GameTools.PlayerColor;
				debriefItem.Defeat.SetActive(false);
				for (int a = info.AttackerStep; a < 4; ++a)
				{
					if (a > info.AttackerStep)
					{
						debriefItem.AreasLeft[a].color = GameTools.PlayerColor;
					}
					else
					{
						debriefItem.AreasLeft[a].color = attackerColor;
					}
					debriefItem.AreasRight[a].color = GameTools.PlayerColor;
				}
				// Score X matches none of these branches and keeps the prefab's medal sprite.
				if (score == DefenderScore.EDefenderScore.S)
				{
					debriefItem.Medal.spriteName = "Scoring_Medal_1";
				}
				else if (score == DefenderScore.EDefenderScore.A)
				{
					debriefItem.Medal.spriteName = "Scoring_Medal_2";
				}
				else if (score == DefenderScore.EDefenderScore.B)
				{
					debriefItem.Medal.spriteName = "Scoring_Medal_3";
				}
				else if (score == DefenderScore.EDefenderScore.C)
				{
					debriefItem.Medal.spriteName = "Scoring_Medal_4";
				}
				else if (score == DefenderScore.EDefenderScore.D)
				{
					debriefItem.Medal.spriteName = "Scoring_Medal_5";
				}

				// Resizes the medal to the chosen sprite's inner size in the atlas.
				debriefItem.Medal.width = (int)debriefItem.Medal.GetAtlasSprite().inner.width;
				debriefItem.Medal.height = (int)debriefItem.Medal.GetAtlasSprite().inner.height;
				
				// The RIP marker's local x is picked by AttackerStep from four fixed positions.
				int[] RIPLocations = new int[] {495, 600, 717, 835};
				debriefItem.RIP.SetActive(true);
				GenericTool.SetXLocal(debriefItem.RIP.transform, RIPLocations[info.AttackerStep]);
			}
			else
			{
				debriefItem.Flag.color = attackerColor;
				debriefItem.Defeat.GetComponent<UISprite>().color = attackerColor;
				debriefItem.Victory.SetActive(false);
			}
			debriefItem.Description = info.GameDescriptions;
			debriefItem.ColorIndex = info.ColorId;
			debriefItem.LabelMedals.text = gain.MedalCount.ToString();
			debriefItem.LabelXP.text = gain.XPCount.ToString();
			debriefItem.LabelXP.height = 30;
			debriefItem.LabelMedals.height = 30;


			// The replay button receives the same date key and, when one was added, its first
			// parameter.
			bSR.DateStr = dt;
			if (param.Parameters.Count > 0)
			{
				bSR.DateParameter = param.Parameters[0];
			}

			bSR.AttackerStep = info.AttackerStep;

			++index;

			// Achievement checks run only when this call received at least one entry, and then for
			// every listed row. The daily-quest check runs only for rows whose game arrived in
			// this call.
			if (array != null && array.Count > 0)
			{
				CheckSucces(debriefItem);
				if (NewInfos.Contains(info))
				{
					CheckDailyQuest(debriefItem);
				}
			}

			// Overwritten on each pass, so after the loop these hold element 0 of the sorted list,
			// which is the lowest row.
			m_debrief = debriefItem;
			m_gameInfos = info;
		}
		return destructions;
	}

	/// <summary>
	/// Reports the game kept from the last row built. It returns without reporting when no rows
	/// were built, when the row has no description, or when map_attacked falls outside the area
	/// list.
	/// </summary>
	public void CheckAnalytics()
	{
		if (MacroLevelCommon.Instance != null && m_debrief != null && m_debrief.Description != null)
		{
			int areaIndex = m_debrief.Description["map_attacked"].AsInt;
			if (areaIndex >= MacroLevelCommon.Instance.Areas.Count || areaIndex < 0)
			{
				return;
			}
			AreaBehavior area = MacroLevelCommon.Instance.Areas[areaIndex];
			Analytics.Instance.DefenseEnd(area.AreaId, area.SubId, m_gameInfos.ColorId,
				m_gameInfos.DefenderVictory, m_gameInfos.ScoreDefender, 0, 0, 0, -1);
		}
	}

	/// <summary>
	/// Reuses the object named newDebriefPastille. If it is absent and DebriefPastilleRoot exists,
	/// one is instantiated under the root with an identity local transform. It is shown only when
	/// entries arrived and the player's first ToolTipsNeeded flag exists and is false.
	/// </summary>
	void CreatePastille(SimpleJSON.JSONArray array)
	{
		GameObject pastille = GameObject.Find("newDebriefPastille");
		
		if (pastille == null)
		{
			GameObject root = GameObject.Find("DebriefPastilleRoot");
			if (root != null)
			{
				pastille = Object.Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
				pastille.transform.parent = root.transform;
				pastille.transform.localPosition = Vector3.zero;
				pastille.transform.localScale = Vector3.one;
				pastille.transform.localRotation = Quaternion.Euler(Vector3.zero);
				pastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
				pastille.GetComponent<NewPastilleBehavior>().setNewIcon();
			}
		}
		
		bool showTips = GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null && GameTools.Player.ToolTipsNeeded.Count > 0 && !GameTools.Player.ToolTipsNeeded[0];
		
		
		if (pastille != null)
		{
			pastille.SetActive((array.Count > 0) && showTips);
		}
	}

	/// <summary>
	/// Rebuilds the replay from the description's history field; both the new-game loop and
	/// CheckSucces rely on it.
	/// </summary>
	private GameHistory GetHistoryFromDescription(SimpleJSON.JSONNode description)
	{
		return GameHistory.CreateFromText(description["history"]);
	}
	
	/// <summary>
	/// Sets AD015 when the attacked map held at least one trap and the summed DestroyLandItem
	/// values in the history are zero.
	/// </summary>
	void CheckSucces(DebriefItem debriefItem)
	{
		GameHistory history = GetHistoryFromDescription(debriefItem.Description);
		string mapDescription = debriefItem.Description["maps"].ToString();
		MapDescription maps = new MapDescription(mapDescription);
		int mapAttacked = debriefItem.Description["map_attacked"].AsInt;
		int nTraps = maps.GetCountItemsCategory(SalesGroups.TRAPS, mapAttacked);
		int nDamageTraps = 0;
		foreach (GameAction action in history.Actions)
		{
			if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
			{
				nDamageTraps += action.Value;
			}
		}

		if (nDamageTraps == 0 && nTraps > 0)
		{
			SuccesManager.Instance.SetVarData("AD015", 1);
		}
	}

	void CheckDailyQuest(DebriefItem debriefItem)
	{
		
	}

	/// <summary>
	/// A loss pays a flat 1 medal and 50 XP, whatever the score or area count; a win uses the
	/// GetGainWin table.
	/// </summary>
	private DefenderGain GetDefenderGain(bool defenderWin, EDefenderScore score, int nbAreas)
	{
		if (defenderWin)
			return GetGainWin(score, nbAreas);
		else
			return GetGainLose();
	}
	
	private DefenderGain GetGainLose()
	{
		DefenderGain gains = new DefenderGain(){ MedalCount = 1, XPCount = 50 };
		
		return gains;
	}
	
	/// <summary>
	/// nbAreas 0 and 1 share a table, and each extra area shifts the table up one rank: 2 areas
	/// with A pays 400 XP and 10 medals, the same as 1 area with S. A score of X, or nbAreas
	/// outside 0 to 4, returns 0 XP and 0 medals. Example: 4 areas with B gives 750 XP and 15
	/// medals.
	/// </summary>
	private DefenderGain GetGainWin(EDefenderScore score, int nbAreas)
	{
		DefenderGain gains = new DefenderGain();
		if (nbAreas == 0 || nbAreas == 1)
		{
			if (score == EDefenderScore.S)
			{
				gains.XPCount = 400;
				gains.MedalCount = 10;
			}
			else if (score == EDefenderScore.A)
			{
				gains.XPCount = 250;
				gains.MedalCount = 5;
			}
			else if (score == EDefenderScore.B)
			{
				gains.XPCount = 175;
				gains.MedalCount = 4;
			}
			else if (score == EDefenderScore.C)
			{
				gains.XPCount = 100;
				gains.MedalCount = 3;
			}
			else if (score == EDefenderScore.D)
			{
				gains.XPCount = 60;
				gains.MedalCount = 2;
			}
		}
		else if (nbAreas == 2)
		{
			if (score == EDefenderScore.S)
			{
				gains.XPCount = 750;
				gains.MedalCount = 15;
			}
			else if (score == EDefenderScore.A)
			{
				gains.XPCount = 400;
				gains.MedalCount = 10;
			}
			else if (score == EDefenderScore.B)
			{
				gains.XPCount = 250;
				gains.MedalCount = 5;
			}
			else if (score == EDefenderScore.C)
			{
				gains.XPCount = 175;
				gains.MedalCount = 4;
			}
			else if (score == EDefenderScore.D)
			{
				gains.XPCount = 100;
				gains.MedalCount = 3;
			}
		}
		else if (nbAreas == 3)
		{
			if (score == EDefenderScore.S)
			{
				gains.XPCount = 1200;
				gains.MedalCount = 20;
			}
			else if (score == EDefenderScore.A)
			{
				gains.XPCount = 750;
				gains.MedalCount = 15;
			}
			else if (score == EDefenderScore.B)
			{
				gains.XPCount = 400;
				gains.MedalCount = 10;
			}
			else if (score == EDefenderScore.C)
			{
				gains.XPCount = 250;
				gains.MedalCount = 5;
			}
			else if (score == EDefenderScore.D)
			{
				gains.XPCount = 175;
				gains.MedalCount = 4;
			}
		}
		else if (nbAreas == 4)
		{
			if (score == EDefenderScore.S)
			{
				gains.XPCount = 2500;
				gains.MedalCount = 30;
			}
			else if (score == EDefenderScore.A)
			{
				gains.XPCount = 1200;
				gains.MedalCount = 20;
			}
			else if (score == EDefenderScore.B)
			{
				gains.XPCount = 750;
				gains.MedalCount = 15;
			}
			else if (score == EDefenderScore.C)
			{
				gains.XPCount = 400;
				gains.MedalCount = 10;
			}
			else if (score == EDefenderScore.D)
			{
				gains.XPCount = 250;
				gains.MedalCount = 5;
			}
		}
		
		return gains;
	}
}
