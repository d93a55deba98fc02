/*
 * Shows the color war recap screen. It fetches the war state from the server, reads the award,
 * bonuses, ladders, statistics and timed map states from it, then draws each color's hexagon path
 * and score and animates what changed since the player last looked. The JSON passes through a
 * static cache: the static request callback fills it, and Start polls it until it is non-null,
 * hands it to ColorWarState, then clears it so the next instance fetches again. States dated at or
 * after the stored last-seen time are queued and replayed pair by pair, which moves hexagons
 * between color paths and re-ranks the score widgets by slot position. If an award is pending and
 * no tutorial is needed, the reward panel opens instead of the recap, and OnCollectReward later
 * starts the intro tweens.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ColorwarContainer : MonoBehaviour
{
	#region Public members
	public GameObject Couronne;
	public GameObject InfoPanel;
	public GameObject HomeRoot;
	public GameObject ScorePanel;
	public GameObject ShowTuto;
	public GameObject BonusRoll;
	
	public List<ColorWarButton> ColorWarButton;
	public ColorWarPathRoot[] ColorWarPathRoots;
	public ColorScoreUI[] Scores;
	public UILabel LabelDateColorWar;
	public UILabel LabelDateNextTurn;
	public ColorWarBonusRoll ColorWarBonusRoll;
	public Transform AnchorTop;
	public GameObject PrefabBonusPreview;

	[NonSerialized]
	[HideInInspector]
	public JSONNode Ladders;
	/// <summary>
	/// Static, so the ranking from the last finished war stays shared across instances. It is
	/// replaced only when the response carries a "ranking" array.
	/// </summary>
	public static List<int> PreviousRanking = new List<int>();
	/// <summary>
	/// End of the current war, parsed from "endtime". UpdateTimer counts down to it.
	/// </summary>
	public DateTime TimeEnd;
	#endregion

	#region Private members
	/// <summary>
	/// Queue of map states newer than or equal to the last-seen time, in response order. Each
	/// adjacent pair becomes one transition animation.
	/// </summary>
	private List<ColorWarState> m_colorWarStates = new List<ColorWarState>();
	/// <summary>
	/// Response handed from the static request callback to Start. It stays null until a successful
	/// response arrives, and Start resets it after use.
	/// </summary>
	private static JSONNode s_currentColorWar = null;
	/// <summary>
	/// Set while a request is in flight, so Start does not send a second request.
	/// </summary>
	private static bool s_gettingColorWarState = false;
	/// <summary>
	/// World positions of the six score slots, indexed by rank slot. GetFromPosition matches score
	/// widgets against these by x.
	/// </summary>
	private Vector3[] m_scorePositions;
	/// <summary>
	/// Date of the newest state already shown, persisted under "LastSeenColorWar". It defaults to
	/// DateTime.MinValue, so every dated state is new on first run.
	/// </summary>
	private DateTime m_lastSeenColorWar;
	/// <summary>
	/// Zero-based award id, or -1 when the response has no award. This value decides between
	/// opening the reward panel and playing the recap.
	/// </summary>
	private int m_awardId;
	private int m_awardCount = 1;
	private ColorWarPanelButton m_colorWarPanelButton;
	private static bool s_bonusSeen = false;
	#endregion

	private void Awake()
	{
		// Everything starts hidden. PlayBumps and PlayButtonAndUITweens reveal and slide the
		// panels in later.
		HomeRoot.SetActive(false);
		if (ShowTuto != null)
			ShowTuto.SetActive(false);
		if (BonusRoll != null)
			BonusRoll.SetActive(false);
		ScorePanel.SetActive(false);		
		LabelDateColorWar.gameObject.SetActive(false);
		LabelDateColorWar.gameObject.transform.parent.gameObject.SetActive(false);
		LabelDateNextTurn.alpha = 0f;

		DateTime time;
		// An absent or unparsable key leaves the last-seen date at its default, so all states are
		// treated as unseen.
		if (PlayerPrefs.HasKey("LastSeenColorWar") && DateTime.TryParse(PlayerPrefs.GetString("LastSeenColorWar"), out time))
		{
			m_lastSeenColorWar = time;
		}

		// One slot per color. The rest of the class assumes six colors.
		m_scorePositions = new Vector3[6];
	}

	private IEnumerator Start()
	{
		// A zero Y scale hides the crown until PlayBumps grows it back to full size.
		Couronne.transform.localScale = new Vector3(1f, 0f, 1f);
		StartCoroutine(PlayBumps());

		// A request is sent only when none is pending and no response is cached. A second instance
		// that starts while a request is in flight just waits for the same result.
		if (!s_gettingColorWarState && s_currentColorWar == null)
		{
			GetColorWarState();
		}

		// Polls every 0.1 s. After a failed request, or at tutorial step 12 where nothing is
		// requested, the cache stays null and this keeps waiting.
		while (s_currentColorWar == null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		foreach (var colorwar in ColorWarPathRoots)
		{
			colorwar.FindOpponent();
		}

		// While the tutorial popup is needed, parsing and animations wait until the popup has been
		// seen.
		if (GameTools.Player.NeedGDCTutorial())
		{
			while (!ColorWarTutoPopup.TutoSeen)
			{
				yield return new WaitForSeconds(1f);
			}
		}

		ColorWarState(s_currentColorWar);
		// Clearing the cache makes the next Start fetch fresh data instead of replaying this
		// response.
		s_currentColorWar = null;
	}

	public static void Reset()
	{
		// Drops any cached response and the pending flag, so the next Start sends a new request. A
		// callback still in flight will store its result anyway.
		s_currentColorWar = null;
		s_gettingColorWarState = false;
	}

	#region RESPONSE
	/// <summary>
	/// Gets the state of the color war.
	/// </summary>
	public static void GetColorWarState()
	{
		// At tutorial step 12 no request is sent and the pending flag stays untouched.
		if (GameTools.Player.TutorialStep == 12)
			return;
		s_gettingColorWarState = true;
		NetworkWrapper.Instance.GetColorWarState(GetColorWarState);
	}

	/// <summary>
	/// Request callback. It clears the pending flag first. On error it leaves the cache as it was,
	/// so Start keeps polling.
	/// </summary>
	static void GetColorWarState(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
	{
		s_gettingColorWarState = false;
		if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			return;

		s_currentColorWar = jsonNode;
	}

	/// <summary>
	/// Colorwars the state.
	/// </summary>
	/// <param name="jsonNode">Json node.</param>
	private void ColorWarState(JSONNode jsonNode)
	{
		ColorWarScene colorWarScene = ColorWarScene.Instance;
		// Both start at -1 so that a response without "award" means no reward. The -1 count
		// replaces the field's initial value of 1.
		m_awardId = -1;
		m_awardCount = -1;

		JSONNode jsonColorWarAward = jsonNode["award"];
		if (jsonColorWarAward != null)
		{
			// The server id is one-based, so server id 1 becomes 0 here.
			m_awardId = jsonColorWarAward["id"].AsInt - 1;
			m_awardCount = jsonColorWarAward["maxlevel"].AsInt;

			JSONArray jsonArray = jsonColorWarAward["forced"] as JSONArray;
			if (jsonArray != null)
			{
				// Marshall takes priority: it sets the state and stops the loop. Otherwise the
				// last matching entry wins, e.g. [BestKiller, BestDefender] leaves BestDefender.
				for (int i = 0; i < jsonArray.Count; i++)
				{
					int id = jsonArray[i].AsInt;
					if (id == (int)BonusText.IndexID.Marshall)
					{
						colorWarScene.BestPlayerState = ColorWarScene.BestPlayer.Marshal;
						break;
					}
					else if (id == (int)BonusText.IndexID.BestPlayer)
					{
						colorWarScene.BestPlayerState = ColorWarScene.BestPlayer.BestPlayer;
					}
					else if (id == (int)BonusText.IndexID.BestKiller)
					{
						colorWarScene.BestPlayerState = ColorWarScene.BestPlayer.BestScorer;
					}
					else if (id == (int)BonusText.IndexID.BestDefender)
					{
						colorWarScene.BestPlayerState = ColorWarScene.BestPlayer.BestDefender;
					}
					else if (id == (int)BonusText.IndexID.BestAttacker)
					{
						colorWarScene.BestPlayerState = ColorWarScene.BestPlayer.BestAttacker;
					}
				}

				// Separate pass that adds one "AP032" increment for each BestPlayer or Marshall
				// entry, including entries after a Marshall that the first loop skipped.
				for (int i = 0; i < jsonArray.Count; i++)
				{
					if (jsonArray[i].AsInt == (int)BonusText.IndexID.BestPlayer || jsonArray[i].AsInt == (int)BonusText.IndexID.Marshall)
					{
						// IsBestPlayer or isMarshal
						SuccesManager.Instance.AddVarData("AP032", 1, true);
					}
				}
			}
		}

		// GESTION BONUS
		JSONNode jsonBonusNode = jsonNode["color_bonus"];
		// Reset before parsing, so a response without "color_bonus" leaves no bonus color.
		// CurrentBonus itself is not reset here.
		global::ColorWarState.CurrentColorBonus = -1;
		var currentBonus = -1;
		if (jsonBonusNode != null)
		{
			global::ColorWarState.CurrentColorBonus = jsonBonusNode["color"]["id"].AsInt;
			JSONNode jsonBonusType = jsonBonusNode["bonus"]; // Attack or credits

			var jsonEndTime = jsonBonusNode["date_end"];
			if (jsonEndTime != null)
			{
				global::ColorWarState.BonusTimeEnd = DateTime.Parse(jsonEndTime.Value);
			}
			
			if (jsonBonusType != null)
			{
				var bonusTypeName = (string)jsonBonusType["name"];
				// The bonus name is matched against the enum's names. The position of the match in
				// GetValues order is cast back to the enum. If no name matches, CurrentBonus keeps
				// its previous value.
				var bonuses = Enum.GetValues(typeof(ColorWarState.ColorWarBonus));
				int count = 0;
				foreach (var bonus in bonuses)
				{
					if (bonus.ToString() == bonusTypeName)
					{
						global::ColorWarState.CurrentBonus = ColorWarBonusRoll.GetBonusInformations((ColorWarState.ColorWarBonus)count);
						break;
					}
					count++;
				}
			}
		}

		// GESTION BONUS DU ROULEMENT
		global::ColorWarState.CurrentBonusSupportColor = -1;
		JSONNode jsonBonusSupportNode = jsonNode["color_support_bonus"];
		if (jsonBonusSupportNode != null)
		{
			var bonusSupportJson = jsonBonusSupportNode["bonus"];
			var colorSupportjson = jsonBonusSupportNode["color"];
			
			if (bonusSupportJson != null)
			{
				var bonusTypeName = (string)bonusSupportJson["name"];
				// The support bonus is looked up by name. The support color stays -1 unless the
				// node has a "color".
				global::ColorWarState.SetSupportBonus(ColorWarBonusRoll.GetBonusSupportInformations(bonusTypeName));
			}

			if (colorSupportjson != null)
			{
				global::ColorWarState.CurrentBonusSupportColor = colorSupportjson["id"].AsInt;
			}
		}

		// Ne pas lancer les animations si j'ai un award a prendre ou si je passe mon premier combat colorwar
		if (m_awardId == -1 || GameTools.Player.NeedGDCTutorial())
		{
			// Intro tweens start now only without a pending award or during the tutorial.
			// Otherwise OnCollectReward starts them after the reward is taken.
			StartCoroutine(PlayButtonAndUITweens());
		}

		// Recup le last
		JSONNode jsonLast = jsonNode["last"];

		// Les couleurs de chaque best
		JSONNode jsonLadders = jsonLast["ladders"];

		// Each ladder stores only its first entry's color. These lookups assume "last" and its
		// "ladders" are present.
		JSONArray jsonBestAttackerColor = jsonLadders["attackers"] as JSONArray;
		if (jsonBestAttackerColor != null)
		{
			global::ColorWarState.BestAttackerColor = jsonBestAttackerColor[0]["player_color"].AsInt;
		}

		JSONArray jsonBestDefenderColor = jsonLadders["defenders"] as JSONArray;
		if (jsonBestDefenderColor != null)
		{
			global::ColorWarState.BestDefenderColor = jsonBestDefenderColor[0]["player_color"].AsInt;
		}

		JSONArray jsonBestScorerColor = jsonLadders["scorers"] as JSONArray;
		if (jsonBestScorerColor != null)
		{
			global::ColorWarState.BestScorerColor = jsonBestScorerColor[0]["player_color"].AsInt;
		}

		JSONArray jsonBestPlayerColor = jsonLadders["generals"] as JSONArray;
		if (jsonBestPlayerColor != null)
		{
			global::ColorWarState.BestPlayerColor = jsonBestPlayerColor[0]["player_color"].AsInt;
		}

		// PREVIOUS RANKING
		JSONArray jsonRanking = jsonLast["ranking"] as JSONArray;
		if (jsonRanking != null)
		{
			PreviousRanking.Clear();
			for (int i = 0; i < jsonRanking.Count; i++)
			{
				PreviousRanking.Add(jsonRanking[i].AsInt);
			}
		}

		JSONNode jsonCurrent = jsonNode["current"];

		JSONNode jsonStats = jsonCurrent["stats"];
		// The info panel's static statistics object is created on first use and then overwritten
		// field by field on each parse.
		if (ColorwarInfoPanel.Infos == null)
		{
			ColorwarInfoPanel.Infos = new ColorWarInfos();
		}

		ColorwarInfoPanel.Infos.AllFights = jsonStats["fights"].AsInt;
		ColorwarInfoPanel.Infos.SoldiersKilled = jsonStats["soldiers_kill"].AsInt;
		ColorwarInfoPanel.Infos.MercenaryKilled = jsonStats["mercenary_lost"].AsInt;
		ColorwarInfoPanel.Infos.DefenseUnitsDestroyed = jsonStats["defense_units_destroyed"].AsInt;
		ColorwarInfoPanel.Infos.FireShot = jsonStats["fire_shot"].AsLong;
		ColorwarInfoPanel.Infos.SoldiersCrushedByTank = jsonStats["soldiers_crushed_by_tank"].AsInt;

		// BEST PLAYER / BEST SCORER PER COLOR
		PrepareLadders(jsonCurrent["ladders"]);
		
		// Without a "state" array nothing is drawn and no timer or animation starts.
		JSONArray jsonArray2 = jsonCurrent["state"] as JSONArray;
		if (jsonArray2 == null)
		{
			return;
		}

		ColorWarState previousJsonState = null;
		ColorWarState currentJsonState = null;

		for (int i = 0; i < jsonArray2.Count; i++)
		{
			// One entry per wave. "pieces" holds, for each color, the owner color of each hexagon
			// in that color's path, and "points" holds each color's score.
			var colorStates = new ColorWarState();
			currentJsonState = colorStates;

			// Get one hexagon color war state
			// For now there are 7 states (7 waves)
			// Each state have state for each color (6 colors)
			// Should be integrated in the generic parsing when we clean all this gdc, and we sure that we will receive the information from the WS in the good order
			JSONNode jsonNode2 = jsonArray2[i];
			JSONArray jsonPieces = jsonNode2["pieces"] as JSONArray;
			JSONArray jsonPoints = jsonNode2["points"] as JSONArray;

			for (int colorIndex = 0; colorIndex < jsonPieces.Count; colorIndex++)
			{
				// Get color pieces
				JSONArray jsonColorPieces = jsonPieces[colorIndex] as JSONArray;

				// Add hexagons to color state
				for (int hexaIndex = 0; hexaIndex < jsonColorPieces.Count; hexaIndex++)
				{
					var jsonHexaColor = jsonColorPieces[hexaIndex];
					var hexaColor = jsonHexaColor.AsInt;

					colorStates.ColorStates[colorIndex].HexagonValue.Add(hexaColor);
				}

				// Get hexagons count and test if it match
				if (previousJsonState != null && colorIndex == GameTools.Player.ColorID)
				{
					int previousJsonStateHexagonCount = previousJsonState.ColorStates[colorIndex].HexagonValue.Count;
					int newJsonStateHexagonCount = colorStates.ColorStates[colorIndex].HexagonValue.Count;

					if (previousJsonStateHexagonCount < 12 && newJsonStateHexagonCount >= 12)
					{
						SuccesManager.Instance.AddVarData("AP031", 1, true);
					}
				}
				colorStates.ColorStates[colorIndex].Points = jsonPoints[colorIndex].AsInt;
			}

			// After the loop this holds the last wave. It is used as the display state when
			// nothing new is queued.
			previousJsonState = colorStates;

			JSONNode jsonDate = jsonNode2["date"];
			if (jsonDate != null)
			{
				// Date format :  "date":"2014-04-23T13:48:02"
				colorStates.Date = DateTime.Parse(jsonDate.Value);
				// The >= check queues the last state already seen as well, which gives the first
				// transition its starting point. For example, with last-seen 13:00 and waves at
				// 12:00, 13:00 and 14:00, the 13:00 and 14:00 states are queued, which gives one
				// transition.
				if (colorStates.Date >= m_lastSeenColorWar)
				{
					m_colorWarStates.Add(colorStates);
					m_lastSeenColorWar = colorStates.Date;
					// The newest queued date is written straight back to PlayerPrefs, so these
					// states count as seen even if the animation is interrupted.
					PlayerPrefs.SetString("LastSeenColorWar", m_lastSeenColorWar.ToString());
				}
			}
		}

		TimeEnd = DateTime.Parse((string)jsonCurrent["endtime"]);

		// UpdateTimer adds another hour to this tick, so the next-turn countdown targets last-seen
		// plus two hours.
		StartCoroutine(UpdateTimer(TimeEnd, m_lastSeenColorWar + new TimeSpan(1, 0, 0)));
		PlayerPrefs.Save();

		ColorWarState jsonState = null;
		// The board first shows the oldest queued state, so the recap can animate forward from it.
		// With nothing queued it shows the latest wave directly.
		if (m_colorWarStates.Count == 0)
		{
			jsonState = previousJsonState;
		}
		else
		{
			jsonState = m_colorWarStates[0];
		}

		// Paints each color's path from the display state. Path roots, Scores and the state's
		// colors share the same color index.
		for (int i = 0; i < ColorWarPathRoots.Length; i++)
		{
			var progressionIndex = 0;
			var hexagonIndex = 0;

			// Generate score
			Scores[i].BGColor.color = ColorTool.GetColorFromIndex(i);
			Scores[i].ColorIndex = i;
			Scores[i].LabelScore.text = jsonState.ColorStates[i].Points.ToString();
			Scores[i].Score = jsonState.ColorStates[i].Points;

			if (i == global::ColorWarState.CurrentBonusSupportColor)
			{
				Scores[i].SetGift();
			}

			if (GameTools.Player != null && i == GameTools.Player.ColorID)
			{
				Scores[i].LittleCrown.SetActive(false);
				Scores[i].BigCrown.SetActive(true);
			}

			// Generate colors
			// Parcours les big hexa
			for (int progressionTab = 0; progressionTab < 4; progressionTab++)
			{
				ColorWarPathRoots[i].HexaProgression[progressionTab].SetInactive(false);
			}

			// Fills the path three small hexes per big hex. For example, 7 hexagons fill big hexes
			// 0 and 1, and big hex 2 gets one small hex with SubHexaActivated = 1.
			for (int j = 0; j < jsonState.ColorStates[i].HexagonValue.Count; j++)
			{
				var sprite = ColorWarPathRoots[i].HexaProgression[progressionIndex].Hexagons[hexagonIndex];
				sprite.gameObject.SetActive(true);
				sprite.color = ColorTool.GetColorFromIndex(i);
				sprite.alpha = 1f;

				hexagonIndex++;

				// Affiche les pastille de la grande tuille
				ColorWarPathRoots[i].HexaProgression[progressionIndex].SubHexaActivated = hexagonIndex;

				// Test si on change de big hexa
				if (hexagonIndex == 3)
				{
					ColorWarPathRoots[i].HexaProgression[progressionIndex].SetActive(false);

					progressionIndex++;
					hexagonIndex = 0;
				}
			}
		}

		var tmpScorePositionsByColorIndex = new List<ColorScoreUI>();
		// Records each widget's color as SortingColorIndex and the current position of each slot.
		// The widgets are then sorted with ColorScoreUI's own ordering.
		for (int i = 0; i < 6; i++)
		{
			Scores[i].SortingColorIndex = i;
			tmpScorePositionsByColorIndex.Add(Scores[i]);
			m_scorePositions[i] = Scores[i].transform.position;
		}
		tmpScorePositionsByColorIndex.Sort();

		// Puts the widget ranked i into slot i. Whatever widget was there takes the moved widget's
		// old place. Scores is rewritten in rank order.
		for (int i = 0; i < 6; i++)
		{
			Vector3 position = m_scorePositions[i];
			if (position != tmpScorePositionsByColorIndex[i].gameObject.transform.position)
			{
				var scoreUI = GetFromPosition(position);
				Vector3 oldPosition = tmpScorePositionsByColorIndex[i].gameObject.transform.position;
				tmpScorePositionsByColorIndex[i].gameObject.transform.position = position;
				if (scoreUI != null)
				{
					scoreUI.gameObject.transform.position = oldPosition;
				}
			}
			Scores[i] = tmpScorePositionsByColorIndex[i];
		}

		// With a pending award and no tutorial, the reward panel opens and the recap animation is
		// skipped.
		if (m_awardId != -1 && !GameTools.Player.NeedGDCTutorial())
		{
			if (ColorWarScene.Instance != null)
			{
				ColorWarScene.Instance.OpenColorWarRewardPanel(m_awardId, m_awardCount);
			}
		}
		else
		{
			StartCoroutine(PlayColorWarAnimations());
		}
	}

	private void PrepareLadders(JSONNode ladders)
	{
		this.Ladders = ladders;
	}
	#endregion

	#region Animations
	/// <summary>
	/// Runs until the component is disabled, refreshing both labels every 0.3 s.
	/// </summary>
	IEnumerator UpdateTimer(DateTime endTime, DateTime nextTick)
	{
		while (enabled)
		{
			TimeSpan timeSpan = endTime - DateTime.Now;
			// Under five minutes left the label shows the localisation key "GDCR31" instead of a
			// time. Otherwise the format gives days:hours:minutes:seconds with two digits each,
			// e.g. 1 d 2 h 3 m 4 s gives "01:02:03:04".
			if (timeSpan.TotalMinutes < 5)
				LabelDateColorWar.text = "GDCR31"; // Plus de bouscule
			else
				LabelDateColorWar.text = string.Format("{00:00}:{01:00}:{02:00}:{03:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

			timeSpan = (nextTick + new TimeSpan(1, 0, 0)) - DateTime.Now;
			// Only the minutes component is checked, not total minutes. A span of 1 h 2 min
			// therefore shows the key, and 45 min 9 s shows "45:09".
			if (timeSpan.Minutes < 4)
				LabelDateNextTurn.text = "GDCR31"; // "Tour en cours"
			else
				LabelDateNextTurn.text = string.Format("{00:00}:{01:00}", timeSpan.Minutes, timeSpan.Seconds);
			yield return new WaitForSeconds(0.3f);
		}
	}

	IEnumerator PlayColorWarAnimations()
	{
		yield return new WaitForSeconds(1.5f);
		// Joue l'ensemble des animations qui sont en attente dans le tableau m_colorWarStates. Il faut au minimum 2 états pour faire une transition
		for (int i = 0; i < m_colorWarStates.Count - 1; i++)
		{
			yield return StartCoroutine(PlayNewColorWarState(m_colorWarStates[i], m_colorWarStates[i + 1]));
		}
	}

	/// <summary>
	/// Animates one wave: each hexagon a color gained flies from the losing color's path into the
	/// gaining color's next free slot. After that, gained points count up, the score labels update,
	/// and the widgets swap into the new ranking.
	/// </summary>
	IEnumerator PlayNewColorWarState(ColorWarState currentState, ColorWarState nextState)
	{
		var delay = 0.5f;
		yield return new WaitForSeconds(1f * delay);
		// Pour chaque couleur, compare state 0 et 1
		for (int i = 0; i < 6; i++)
		{
			// Links each color's state to its next state and keeps the color index on both before
			// sorting. After the sort, list position no longer equals color.
			currentState.ColorStates[i].ColorIndex = i;
			currentState.ColorStates[i].NextStateHaxagonCount = nextState.ColorStates[i].HexagonValue.Count;
			currentState.ColorStates[i].NextState = nextState.ColorStates[i];
			currentState.ColorStates[i].NextState.ColorIndex = i;
		}

		currentState.ColorStates.Sort();

		List<int> alreadyInstantiatedList = new List<int>();
		for (int i = 0; i < 6; i++)
		{
			// On cape la couleur courante
			var state = currentState.ColorStates[i].NextState;
			var colorIndex = state.ColorIndex;

			// Pour chaque pastille différente créer une pastille prénseque de tailla égale à la tuille et positionné par dessus via les events. En fin d'animation supprimer puis jouer le son
			var hexaCount = 0;
			// Walks the gaining color's next-state hexagons. A value equal to the color itself is
			// an owned hexagon and is skipped. Any other value names the color the hexagon was
			// taken from.
			for (int j = 0; j < state.HexagonValue.Count; j++)
			{
				// Increment the count
				// this is needed because the last state hexagon value != hexagon count we have
				var hexaValue = state.HexagonValue[j];
				if (hexaValue == colorIndex)
				{
					continue;
				}

				UISprite targetSprite = null;
				int targetHexagonIndex;
				ColorWarHexaProgression targetBigHexa;
				bool isLastHexagonOfThisColor;
				// Finds the gaining color's first free slot. The flag is set when the path has no
				// inactive hexagon left.
				targetSprite = GetNextHexagon(colorIndex, out targetHexagonIndex, out targetBigHexa, out isLastHexagonOfThisColor);
				
				// setup the count for the next iteration
				hexaCount++;

				GameObject animatedHexagon = null;

				// Get last hexagon for animation 
				int oldHexagonIndex;
				ColorWarHexaProgression oldBigHexa;
				// The losing color loses its last active hexagon, searching backwards through its
				// path.
				var lastHexa = GetLastHexagon(hexaValue, out oldHexagonIndex, out oldBigHexa);
				// Play the animation
				if (lastHexa != null && !alreadyInstantiatedList.Contains(hexaValue))
				{
					// Flashes the losing hexagon toward the gaining color, restores its color, and
					// then flies a clone on top at depth 99.
					var color = TweenColor.Begin(lastHexa.gameObject, 0.2f * delay, ColorTool.GetColorFromIndex(state.ColorIndex));
					color.style = UITweener.Style.PingPong;

					yield return new WaitForSeconds(0.8f * delay);

					color.enabled = false;
					lastHexa.color = color.from;

					animatedHexagon = (GameObject)GameObject.Instantiate(lastHexa.gameObject, lastHexa.transform.position, Quaternion.identity);
					animatedHexagon.AddComponent<UIPanel>().sortByDepth = true;
					GenericTool.SetParentNGUI(animatedHexagon, lastHexa.transform.parent.gameObject);
					animatedHexagon.GetComponent<UISprite>().color = color.to;
					animatedHexagon.GetComponent<UISprite>().depth = 99;

					// remove old hexagon
					if (oldHexagonIndex == 2)
						{
						oldBigHexa.SetInactive(true);
						PlaySound("Gui_ColorWars_Recap_CellComplete_From");
						}
					else
						PlaySound("Gui_ColorWars_Recap_CellSmall_From");

					var scale = TweenScale.Begin(animatedHexagon, 0.4f * delay, Vector3.one * 1.6f);
					yield return new WaitForSeconds(0.4f * delay);

					lastHexa.gameObject.SetActive(false);

					if (targetSprite != null)
					{
						// Half of the target-to-clone vector, rotated by 90 degrees.
						Vector3 delta = animatedHexagon.transform.position - targetSprite.transform.position;
						float swap = delta.x;
						delta.x = -delta.y;
						delta.y = swap;
						delta /= 2f;

						Vector3 origin = targetSprite.transform.position;
						Vector3 destination = animatedHexagon.transform.position;
						Vector3 centerCouronne = Couronne.transform.position;

						// The sign of the 2D cross product tells which side of the target-to-clone
						// line the crown is on. Mathf.Sign returns 1 for 0, so a collinear crown
						// counts as positive.
						float cross = Mathf.Sign((destination.x - origin.x) * (centerCouronne.y - origin.y) -
							                (destination.y - origin.y) * (centerCouronne.x - origin.x));

						Vector3 middle = (animatedHexagon.transform.position + targetSprite.transform.position) / 2f;
						Vector3 middleTmp = middle;

						// The control point is pushed five times the rotated half vector toward
						// the crown side. For example, with target (0,0), clone (2,0) and crown
						// (1,1), delta is (0,1), the sign is 1, and the midpoint (1,0) becomes
						// (1,5).
						if (Math.Abs(cross - 1f) < 0.001f)
						{
							middleTmp += delta * 5f;
						}
						else
						{
							middleTmp -= delta * 5f;
						}

						Debug.DrawRay(middleTmp, Vector3.up, Color.red, 5f);

						var tra = TweenGlobalPositionCurve.Begin(animatedHexagon, 0.6f, targetSprite.transform.position);
						tra.Point1 = middleTmp;
						tra.Point2 = middleTmp;

						TweenRotation rotation = null;
						// Six quick half turns, each followed by a rotation reset, give the spin
						// during the flight.
						for (int k = 0; k < 6; k++)
						{
							rotation = TweenRotation.Begin(animatedHexagon, 0.1f * delay, Quaternion.Euler(0f, 0f, 180f));
							yield return new WaitForSeconds(0.1f * delay);
							animatedHexagon.transform.rotation = Quaternion.identity;
						}
						rotation.enabled = false;

						yield return new WaitForSeconds(0.3f * delay);

						animatedHexagon.transform.rotation = Quaternion.identity;
						// The X scale tweens to -1, which mirrors the clone as it lands.
						var scale3 = TweenScale.Begin(animatedHexagon, 0.4f * delay, new Vector3(-1f, 1f, 1f));
						var rotation2 = TweenRotation.Begin(animatedHexagon, 0.4f * delay, Quaternion.Euler(0f, 0f, 180f));
					}

					yield return new WaitForSeconds(0.4f * delay);
				}
				else
				{
					// Either no losing hexagon was found, or the losing color is in the list
					// because it filled its own path earlier in this wave. That color's entry is
					// removed once, and a pop plays at the target instead of a flight.
					if (alreadyInstantiatedList.Contains(hexaValue))
					{
						alreadyInstantiatedList.Remove(hexaValue);
					}

					animatedHexagon = (GameObject)GameObject.Instantiate(targetSprite.gameObject, targetSprite.transform.position, Quaternion.identity);
					GenericTool.SetParentNGUI(animatedHexagon, targetSprite.transform.parent.gameObject);
					animatedHexagon.GetComponent<UISprite>().color = ColorTool.GetColorFromIndex(state.ColorIndex);
					var scale2 = TweenScale.Begin(animatedHexagon, 0.4f * delay, Vector3.one * 1.6f);
					scale2.style = UITweener.Style.PingPongOnce;
					yield return new WaitForSeconds(0.4f * delay);

					var scale4 = TweenScale.Begin(animatedHexagon, 0.4f * delay, new Vector3(-1f, 1f, 1f));
					yield return new WaitForSeconds(0.4f * delay);
				}

				// Registers a color whose path just ran out of free slots, so the next hexagon
				// taken from it uses the pop branch.
				if (isLastHexagonOfThisColor)
				{
					alreadyInstantiatedList.Add(colorIndex);
				}

				if (targetSprite != null)
				{
					PlaySound("Gui_ColorWars_Recap_CellGen_To");
					targetSprite.gameObject.SetActive(true);
					targetSprite.color = ColorTool.GetColorFromIndex(colorIndex);
					targetSprite.alpha = 1f;
					var targetColor = TweenColor.Begin(targetSprite.gameObject, 0.1f * delay, Color.white);
					targetColor.style = UITweener.Style.PingPongOnce;
				}

				if (animatedHexagon != null)
				{
					yield return new WaitForSeconds(0.1f * delay);
					Destroy(animatedHexagon);
				}

				// Remove hexa animation
				if (targetHexagonIndex == 2)
				{
					targetBigHexa.SetActive(true);
					PlaySound("Gui_ColorWars_Recap_CellComplete_To");
				}

				yield return new WaitForSeconds(0.5f * delay);
			}
		}

		// Animate new score
		for (int i = 0; i < 6; i++)
		{
			// Visits the score slots from left to right through the stored slot positions, and
			// resolves each slot to its color through SortingColorIndex.
			var nextScore = GetFromPosition(m_scorePositions[i]);
			var colorIndex = nextScore.SortingColorIndex;

			var colorState = currentState.GetColorWarState(colorIndex);
			// Only colors whose points rose get the count-up and hex pulse, e.g. 40 to 43 counts
			// to 3.
			var newScore = colorState.NextState.Points - colorState.Points;
			if (newScore > 0)
			{
				// Update label
				// Anim label
				var targetScore = GetColorScore(colorIndex);
				if (targetScore.LabelPoints != null)
					StartCoroutine(UpdateCount(targetScore.LabelPoints, newScore));

				if (targetScore.ScoreAnimation != null)
					targetScore.ScoreAnimation.PlayAnimation("Show");

				yield return new WaitForSeconds(0.6f);

				for (int j = 0; j < ColorWarPathRoots[colorIndex].HexaProgression.Count; j++)
				{
					if (ColorWarPathRoots[colorIndex].HexaProgression[j].Active)
					{
						PlaySound("Gui_ColorWars_Recap_CellGroup_CompleteAnim");
						var scale = TweenScale.Begin(ColorWarPathRoots[colorIndex].HexaProgression[j].gameObject, 0.3f, Vector3.one * 1.25f);
						scale.style = UITweener.Style.PingPongOnce;

						var color = TweenColor.Begin(ColorWarPathRoots[colorIndex].HexaProgression[j].gameObject, 0.3f, Color.white);
						color.style = UITweener.Style.PingPongOnce;
					}
					yield return new WaitForSeconds(0.1f);
				}

				// An active fourth big hex means the path is complete, which triggers the outline
				// fade and a crown bump.
				if (ColorWarPathRoots[colorIndex].HexaProgression[3].Active)
				{
					yield return new WaitForSeconds(0.1f);

					ColorWarPathRoots[colorIndex].SpriteOutline.SetActive(true);
					var sprites = ColorWarPathRoots[colorIndex].SpriteOutline.GetComponentsInChildren<UISprite>();
					for (int j = 0; j < sprites.Length; j++)
					{
						var sprite = sprites[j];
						sprite.alpha = 0f;
						var alpha = TweenAlpha.Begin(sprite.gameObject, 0.3f, 1f);
						var color = TweenColor.Begin(sprite.gameObject, 0.3f, Color.white);
						color.style = UITweener.Style.PingPongOnce;
					}

					GenericTool.TweenScaleBumpOneY(Couronne, Vector3.one, 0.3f, 1.5f, 0.9f, 0.9f);

					PlaySound("Gui_Macro_ColorSelect_CrownAnim");
					
					yield return new WaitForSeconds(0.6f);

					sprites = ColorWarPathRoots[colorIndex].SpriteOutline.GetComponentsInChildren<UISprite>();
					for (int j = 0; j < sprites.Length; j++)
					{
						var sprite = sprites[j];
						var alpha = TweenAlpha.Begin(sprite.gameObject, 0.3f, 0f);
					}
				}
				yield return new WaitForSeconds(0.6f);
			}
		}

		yield return new WaitForSeconds(0.2f);

		// Update Score
		for (int i = 0; i < 6; i++)
		{
			var nextScore = GetFromPosition(m_scorePositions[i]);
			var colorIndex = nextScore.SortingColorIndex;

			var colorState = currentState.GetColorWarState(colorIndex);
			var newScore = colorState.NextState.Points - colorState.Points;
			if (newScore > 0)
			{
				// Update label
				// Anim label
				var targetScore = GetColorScore(colorIndex);
				targetScore.LabelScore.text = colorState.NextState.Points.ToString();

				if (targetScore.ScoreAnimation != null)
					targetScore.ScoreAnimation.PlayAnimation("Hide");

				yield return new WaitForSeconds(0.1f);
			}
		}

		yield return new WaitForSeconds(0.6f);

		// Move score
		var newScorePositions = new List<ColorScoreUI>();
		for (int i = 0; i < 6; i++)
		{
			newScorePositions.Add(Scores[i]);
			var colorState = currentState.ColorStates[i].NextState;
			var targetScore = GetColorScore(colorState.ColorIndex);
			targetScore.LabelScore.text = colorState.Points.ToString();
			targetScore.Score = colorState.Points;
		}
		newScorePositions.Sort();

		for (int i = 0; i < 6; i++)
		{
			var newPosition = m_scorePositions[i];
			var currentPosition = newScorePositions[i].gameObject.transform.position;
			// Only x is compared, because slots are told apart by x. The displaced widget is
			// tweened to the mover's current position.
			if (newPosition.x != currentPosition.x)
			{
				PlaySound("Gui_ColorWars_Recap_Counter_Swich");
				// Move
				var swapScore = GetFromPosition(newPosition);
				Vector3 destination = new Vector3(newPosition.x, newScorePositions[i].gameObject.transform.position.y, newPosition.z);
				TweenGlobalPosition.Begin(newScorePositions[i].gameObject, 0.3f, destination);
				TweenGlobalPosition.Begin(swapScore.gameObject, 0.3f, newScorePositions[i].gameObject.transform.position);
				yield return new WaitForSeconds(0.61f);
			}
		}
	}

	/// <summary>
	/// Resets the label to "0" and then counts up by one every 0.1 s. For example, max 5 ends about
	/// 1.1 s after the start.
	/// </summary>
	IEnumerator UpdateCount(UILabel label, int max)
	{
		label.text = "0";
		yield return new WaitForSeconds(0.6f);

		for (int i = 1; i <= max; i++)
		{
			PlaySound("Gui_ColorWars_Recap_Counter_Incrementing");
			label.text = i.ToString();
			var scale = TweenScale.Begin(label.gameObject, 0.04f, Vector3.one * 1.25f);
			scale.style = UITweener.Style.PingPongOnce;
			yield return new WaitForSeconds(0.1f);
		}
	}
	#endregion

	#region Tools
	/// <summary>
	/// Linear search by SortingColorIndex. Returns null when no widget has that color.
	/// </summary>
	private ColorScoreUI GetColorScore(int colorIndex)
	{
		foreach (var score in Scores)
		{
			if (score.SortingColorIndex == colorIndex)
				return score;
		}
		return null;
	}

	/// <summary>
	/// Matches on x alone within 0.0001, so score widgets must sit at distinct x positions. Returns
	/// null when none matches.
	/// </summary>
	private ColorScoreUI GetFromPosition(Vector3 position)
	{
		foreach (var score in Scores)
		{
			if (Math.Abs(score.transform.position.x - position.x) < 0.0001f)
				return score;
		}
		return null;
	}

	/// <summary>
	/// Scans big hexes and their small hexes backwards and returns the last active sprite. Returns
	/// null, -1 and a null big hex when nothing is active.
	/// </summary>
	private UISprite GetLastHexagon(int colorIndex, out int hexagonIndex, out ColorWarHexaProgression bigHexa)
	{
		hexagonIndex = -1;
		bigHexa = null;

		// 4 big hexa
		for (int i = ColorWarPathRoots[colorIndex].HexaProgression.Count - 1; i >= 0; i--)
		{
			// Search for last activated hexagon
			for (int j = ColorWarPathRoots[colorIndex].HexaProgression[i].Hexagons.Length - 1; j >= 0; j--)
			{
				if (ColorWarPathRoots[colorIndex].HexaProgression[i].Hexagons[j].gameObject.activeSelf)
				{
					hexagonIndex = j;
					bigHexa = ColorWarPathRoots[colorIndex].HexaProgression[i];
					return ColorWarPathRoots[colorIndex].HexaProgression[i].Hexagons[j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first inactive sprite in path order. When every sprite is active it sets the
	/// flag and returns the last sprite scanned rather than null.
	/// </summary>
	private UISprite GetNextHexagon(int colorIndex, out int hexagonIndex, out ColorWarHexaProgression bigHexa, out bool error)
	{
		hexagonIndex = -1;
		bigHexa = null;
		error = false;

		UISprite sprite = null;
		for (int i = 0; i < ColorWarPathRoots[colorIndex].HexaProgression.Count; i++)
		{
			// Search for first inactive hexagon
			for (int j = 0; j < ColorWarPathRoots[colorIndex].HexaProgression[i].Hexagons.Length; j++)
			{
				sprite = ColorWarPathRoots[colorIndex].HexaProgression[i].Hexagons[j];

				if (!sprite.gameObject.activeSelf)
				{
					hexagonIndex = j;
					bigHexa = ColorWarPathRoots[colorIndex].HexaProgression[i];
					return sprite;
				}
			}
		}
		error = true;
		return sprite;
	}

	/// <summary>
	/// Turns a flat hexagon index into big and small indexes at three per big hex. For example, 7
	/// gives big 2 and small 1.
	/// </summary>
	private void GetHexaFromIndex(int index, out int currentBigHexa, out int currentSubHexa)
	{
		currentBigHexa = 0;
		currentSubHexa = 0;
		for (int i = 0; i < index; i++)
		{
			currentSubHexa++;

			if (currentSubHexa == 3)
			{
				currentBigHexa++;
				currentSubHexa = 0;
			}
		}
	}
	#endregion

	public void OnCollectReward()
	{
		// Closes the reward panel and starts the intro tweens that ColorWarState held back while
		// the award was pending.
		FindObjectOfType<ColorWarPanelButton>().TooglePanel();
		StartCoroutine(PlayButtonAndUITweens());
	}

	IEnumerator PlayBumps()
	{
		yield return new WaitForSeconds(1.1f);
		PlaySound("Gui_Macro_ColorSelect_CrownAnim");
		// The crown grows from its zero Y scale, overshooting to 1.22 on the tween curve before
		// settling.
		var coroTween = TweenScale.Begin(Couronne, 0.3f, Vector3.one);
		coroTween.animationCurve.AddKey(0.46f, 1.22f);
		coroTween.animationCurve.AddKey(0.7f, 0.96f);
		
		yield return new WaitForSeconds(0.3f);
		// At tutorial step 12 only HomeRoot appears. The info, score and tutorial panels stay
		// hidden.
		if (GameTools.Player.TutorialStep != 12)
		{
			InfoPanel.SetActive(true);
			ScorePanel.SetActive(true);
			if (ShowTuto != null)
				ShowTuto.SetActive(true);
		}
		HomeRoot.SetActive(true);
	}

	IEnumerator PlayButtonAndUITweens()
	{
		if (GameTools.Player.TutorialStep != 12)
		{
			// Vie du theater
			LabelDateColorWar.transform.parent.GetComponent<UILabel>().alpha = 0f;
			LabelDateColorWar.alpha = 0f;
			LabelDateColorWar.gameObject.SetActive(true);
			LabelDateColorWar.transform.parent.gameObject.SetActive(true);
			LabelDateNextTurn.gameObject.SetActive(true);
			LabelDateNextTurn.alpha = 0f;
			TweenAlpha.Begin(LabelDateNextTurn.gameObject, 0.5f, 1f);
		}

		// The date labels and the next-turn label start transparent. The war date fades in after
		// this 2.5 s pause, while the next-turn label fades in right away.
		yield return new WaitForSeconds(2.5f);

		if (GameTools.Player.TutorialStep != 12)
		{
			TweenAlpha.Begin(LabelDateColorWar.transform.parent.gameObject, 0.5f, 1f);
			TweenAlpha.Begin(LabelDateColorWar.gameObject, 0.5f, 1f);
		}

		var tween = TweenPosition.Begin(HomeRoot, 0.3f, new Vector3(-26f, -82f, 0f));
		TweenPosition.Begin(ScorePanel, 0.3f, new Vector3(0f, -150f, 0f));

		if (GameTools.Player.TutorialStep != 12)
		{
			TweenAlpha.Begin(FindObjectOfType<ColorWarPanelButton>().Grey, 0.3f, 0f);
			TweenPosition.Begin(InfoPanel, 0.3f, new Vector3(0f, 0f, 0f));

			if (ShowTuto != null)
				TweenPosition.Begin(ShowTuto, 0.3f, new Vector3(50f, -46f, 0f));
		}

		yield return new WaitForSeconds(0.35f);

		// Slot positions are read again after the slides settle, so later lookups compare against
		// where the widgets now are.
		for (int i = 0; i < Scores.Length; i++)
		{
			m_scorePositions[i] = Scores[i].transform.position;
		}

		yield return new WaitForSeconds(0.6f);
		
		if (GameTools.Player.TutorialStep != 12)
		{
			if (GameTools.Player.NeedGDCTutorial())
			{
				while (!ColorWarTutoPopup.TutoSeen)
				{
					yield return new WaitForSeconds(1f);
				}
			}

			if (BonusRoll != null)
			{
				BonusRoll.GetComponent<UIPanel>().alpha = 0f;
				BonusRoll.GetComponent<ColorWarBonusRoll>().Initialize();
				BonusRoll.SetActive(true);
				BonusRoll.GetComponent<ColorWarBonusRoll>().PlayRollAnimation();

				AudioController.Play("Gui_Bonus_Wheel_Appartion");

				yield return new WaitForSeconds(0.2f);

				TweenAlpha.Begin(BonusRoll, 0.3f, 1f);
				GenericTool.TweenScaleBump2(BonusRoll, BonusRoll.transform.localScale, 0.3f, default(Vector3), 1.22f);

				// Le pop du bonus
				if (!s_bonusSeen && global::ColorWarState.CurrentBonus.BonusType != global::ColorWarState.ColorWarBonus.None)
				{
					s_bonusSeen = true;
					BonusRoll.GetComponent<ColorWarBonusRoll>().OnClick();
					yield return new WaitForSeconds(1f);
				}
			}
		}
	}

	/// <summary>
	/// Receives the info panel, parks it left at x = -80 and hides it. PlayButtonAndUITweens later
	/// slides it to x = 0.
	/// </summary>
	public void InfoPanelReady(GameObject infoPanel)
	{
		InfoPanel = infoPanel;
		InfoPanel.transform.localPosition = new Vector3(-80f, 0f, 0f);
		InfoPanel.SetActive(false);
	}

	public void NeedShowContainerItem(bool show)
	{
		foreach (ColorWarButton button in ColorWarButton)
		{
			button.ShowButtonComponent(show);
		}
		HomeRoot.GetComponentInChildren<UIButton>().enabled = show;
	}

	/// <summary>
	/// Returns the panels to their pre-intro positions and hides them, so the intro tweens can play
	/// again.
	/// </summary>
	public void ResetButtonPosition()
	{
		if (InfoPanel != null)
		{
			InfoPanel.transform.localPosition = new Vector3(-180f, 0f, 0f);
			InfoPanel.gameObject.SetActive(false);
		}

		HomeRoot.transform.localPosition = new Vector3(100f, -82f, 0f);
		HomeRoot.gameObject.SetActive(false);
		ScorePanel.transform.localPosition = new Vector3(0f, -200f, 0f);
		ScorePanel.gameObject.SetActive(false);
		
		if (ShowTuto != null)
			ShowTuto.gameObject.SetActive(false);

		if (BonusRoll != null)
			BonusRoll.gameObject.SetActive(false);
		
		LabelDateColorWar.transform.parent.gameObject.SetActive(false);
		LabelDateColorWar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sounds are muted while the panel button reports open. A missing panel button is searched for
	/// again on every call.
	/// </summary>
	private void PlaySound(string soundName)
	{
		if (m_colorWarPanelButton == null)
		{
			m_colorWarPanelButton = FindObjectOfType<ColorWarPanelButton>();
		}

		if (m_colorWarPanelButton != null && m_colorWarPanelButton.IsOpen)
		{
			return;
		}

		AudioController.Play(soundName);
	}
}
