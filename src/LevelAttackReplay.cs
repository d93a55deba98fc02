/*
 * Replays a recorded attack on one area of the map as an animation, for the defender's view.
 * PlayAllReplays reads the static ReplaysDescription JSON, loads the map, spawns the attacking
 * soldier and parses the history into GameActions. PlayReplay then splits the actions at the
 * capture indices, and PlayActions sends each action to an animation coroutine through PlayAction.
 * CreateSoldier must run first, because it sets m_mirrorFactor, and later placement and flips take
 * their sign from it. The coroutines share the soldier count, the current action and capture
 * indices, and an end latch. That latch lets only one of ShowDefeat and CheckKillPlayer play, and
 * m_playBackSpeed scales nearly every wait and tween.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;

///////////////////////////////////////////////////////////////////////////////////////////////

public class LevelAttackReplay : MonoBehaviour
{
	/// <summary>
	/// Description of the replay. PlayAllReplays reads its "maps", "map_attacked" and "history"
	/// keys without a null check, so it must be set before Start runs.
	/// </summary>
	public static JSONNode ReplaysDescription = null;
	public static string PlayerAttacker = null;
	public static string SoldierSkin = null;
	public static string DateStr = null;
	public static string DateParameter = null;
	public static int AttackerStep = 0;

	///////////////////////////////////////////////////////////////////////////

	private int m_currentActionIndex = 0;
	private bool m_deadByCircle = false;
	/// <summary>
	/// Last point sent to the camera. MoveConstantSpeed compares new targets against it so that
	/// nearly equal destinations are not sent again.
	/// </summary>
	private Vector3 m_destination = new Vector3();
	private GameObject m_soldier = null;
	/// <summary>
	/// Offset of (2,8,0) added to tile local positions so the soldier stands off the tile centre.
	/// It is applied in CreateSoldier, to both lerp endpoints in PlayActions, and in CapturePoint.
	/// </summary>
	private Vector3 m_correctionOffset = new Vector3(2,8);
	/// <summary>
	/// Label on the current soldier that shows m_soldierCount. MercenaryDeathAction replaces it
	/// when it replaces the soldier.
	/// </summary>
	private UILabel m_soldierQuantity = null;
	/// <summary>
	/// Set in PlayReplay when the first action is SetMercenary with a value other than -1, and
	/// cleared in MercenaryDeathAction. GaugeAction reads it to decide the gauge offset and
	/// mirroring.
	/// </summary>
	private bool m_soldierIsMercenary = false;
	/// <summary>
	/// End latch shared by ShowDefeat and CheckKillPlayer. Whichever runs first sets it, and any
	/// later call to either one returns at once.
	/// </summary>
	private bool m_endAnimationPlayed = false;
	/// <summary>
	/// Number of PiecesCollected actions seen so far. CollectPillagingPieces resets it to 0
	/// whenever it reaches the first segment's total.
	/// </summary>
	private int m_stolenCoins = 0;
	/// <summary>
	/// Count of PiecesCollected actions per capture segment, filled in PlayAllReplays. Slot 0
	/// covers everything up to and including the first capture.
	/// </summary>
	private List<int> stolenCoinsNumberList;
	/// <summary>
	/// Index of the next coin pile in goCoinsList to animate and destroy.
	/// </summary>
	private int m_coinIndex = 0;
	/// <summary>
	/// Coin piles created by SetPillaging, in creation order: first the tile 3 pile, then the tile
	/// 9 pile.
	/// </summary>
	private List<GameObject> goCoinsList;
	private AreaBehavior m_currentAreaBehavior = null;
	private GameHistory m_currentHistory = null;
	/// <summary>
	/// Number shown on the soldier. CreateSoldier starts it at 9, losses subtract each action's
	/// Value, and GainSoldiers adds one per unit.
	/// </summary>
	private int m_soldierCount = 0;
	/// <summary>
	/// 0 before the first capture, 1 while the first capture segment plays, and 2 from the final
	/// segment on. CapturePoint, LosePoint and DestroyItemAction use it to choose between tile 3
	/// and tile 9.
	/// </summary>
	private int m_currentCaptureIndex = 0;
	/// <summary>
	/// Facing sign, -1 when the soldier moves toward smaller x and 1 otherwise. It stays 0 until
	/// CreateSoldier sets it, and x offsets, flips and boss placement are multiplied by it.
	/// </summary>
	private float m_mirrorFactor = 0f;
	/// <summary>
	/// Most recent enemy made by CreateSoldierAndMove. LoseSoldierAction and MercenaryDeathAction
	/// fade it and destroy it.
	/// </summary>
	private GameObject m_enemySoldier = null;
	/// <summary>
	/// Set by StartBossFight. From then on LoseSoldier actions play as boss fire, and ShowDefeat
	/// runs DestroyBoss.
	/// </summary>
	private bool m_isFightingBoss = false;
	private GameObject m_bossSlot = null;

    /// <summary>
    /// Scale factor for the length of most waits and tweens. At 0.5 a step written as 0.2 lasts 0.1
    /// s. DestroyBoss changes it for a while and then puts it back.
    /// </summary>
    private float m_playBackSpeed = 0.5f;

	///////////////////////////////////////////////////////////////////////////

	void Awake()
	{
        // Fades in and hides the attack button and the top anchors. GameObject.Find only finds
        // active objects, so each of these must be active in the scene, or SetActive is called on
        // null.
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
		GameObject.Find("ButtonAttack").SetActive(false);
		GameObject.Find("AnchorTop").SetActive(false);
		GameObject.Find("AnchorTopLeft").SetActive(false);
		GameObject.Find("AnchorTopRight").SetActive(false);
	}

	///////////////////////////////////////////////////////////////////////////

	void Start()
	{
		// The whole replay runs as one coroutine chain started here.
		StartCoroutine(PlayAllReplays());
	}

	///////////////////////////////////////////////////////////////////////////

	IEnumerator PlayAllReplays()
	{
		// Change Camera zoom
		CreationCameraUpdater.Instance.SetZoomDestination(0.9f);

		// Load map
		string selectedMap = ReplaysDescription["maps"].ToString();
		// LoadLevel fills MacroLevelCommon.Instance.Areas, which the loop and the index lookup
		// below depend on.
		MacroLevelCommon.Instance.LoadLevel(selectedMap);


		// Frame sides
		foreach( AreaBehavior area in MacroLevelCommon.Instance.Areas)
		   {
		       // Every area gets its decorations prepared and its locks hidden, not only the
		       // attacked one.
		       LevelAttack.PrepareDecorations(area);
		       area.LocksParent.SetActive(false);
		   }

		// Find areas in MacroLevelCommon referenced by index in replay
		int map_attacked = ReplaysDescription["map_attacked"].AsInt;
		// map_attacked is used directly as an index into Areas, so a value out of range throws
		// here.
		m_currentAreaBehavior = MacroLevelCommon.Instance.Areas[map_attacked];


		// A missing Boss_ignore child only logs an error, and the replay continues.
		Transform b = m_currentAreaBehavior.gameObject.transform.Find("Decorations/Boss_ignore");
		if(b != null)
		{
			b.gameObject.SetActive(false);
		}
		else
		{
			Debug.LogError("Can't find Boss_ignore on "+m_currentAreaBehavior.name);
		}

		// CreateSoldier has to come before HideItems and the boss setup. It sets m_mirrorFactor,
		// which HideItems uses to flip items, and the boss slot is parented under the soldier's
		// parent.
		CreateSoldier();
		HideItems();

		// Set start point
		GameObject start = m_currentAreaBehavior.GetStartPoint();
		UISprite startSprite = start.GetComponent<UISprite>();
		startSprite.spriteName = "Cell_Start_Attack";

		// Camera
		CreationCameraUpdater.DontBlockCamera = true;
		// The camera starts on the start point, and m_destination is set to the same point so the
		// first MoveConstantSpeed compares against it.
		CreationCameraUpdater.Instance.SetPosition(m_currentAreaBehavior.GetStartPoint().transform.position);
		m_destination = m_currentAreaBehavior.GetStartPoint().transform.position;

		// Parse Replay
		m_currentHistory = GameHistory.CreateFromText(ReplaysDescription["history"]);

		// Boss
		if(HasBoss())
		{
			// The boss slot is mirrored by multiplying its x scale by m_mirrorFactor, moved under
			// the soldier's parent and put on tile 9. It is then shifted 225 units (1.5 × 150)
			// along the facing direction and 90 units down.
			m_bossSlot = LevelAttack.Instance.BossSlot;
			m_bossSlot.SetActive(true);
			
			m_bossSlot.GetComponent<UISprite>().enabled=false;
			
			m_bossSlot.transform.localScale = new Vector3(m_mirrorFactor*m_bossSlot.transform.localScale.x, m_bossSlot.transform.localScale.y, m_bossSlot.transform.localScale.z);
			
			Vector3 p = m_currentAreaBehavior.GetTileMacro(9).transform.position;
			
			m_bossSlot.transform.parent = m_soldier.transform.parent;
			m_bossSlot.transform.position = p;
			m_bossSlot.transform.localPosition += new Vector3(m_mirrorFactor* 1.5f*150,-90,0);
			
			// Depths 8000 and 8001 draw the boss and its child above the tile and item depths that
			// SetDepth gives, which are around 4096 plus offsets.
			m_bossSlot.GetComponent<UISprite>().depth = 8000;
			m_bossSlot.transform.GetChild(0).GetComponent<UISprite>().depth=8001;
			
			// Boss invisible
			m_bossSlot.GetComponent<UISprite>().alpha = 0.2f;
			// At alpha 0.2 the boss stays faint until LoseSoldierFromBoss raises it to 1.
			m_bossSlot.transform.GetChild(0).GetComponent<UISprite>().alpha=0.2f;
		}

		m_stolenCoins = 0;
		// Four slots, one per capture segment. Only the first two are used by SetPillaging.
		stolenCoinsNumberList = new List<int>{0,0,0,0};

		int firstFlagFoundIndex = 0;
		int firstFlagCaptured = 0;

		// The first CapturePointStart does not move the slot index, so coins collected before and
		// during the first capture all count in slot 0. Each later CapturePointStart moves one
		// slot on. Example: Pieces, Pieces, CaptureStart, Pieces, CaptureStart, Pieces gives
		// [3,1,0,0].
		foreach(GameAction action in m_currentHistory.Actions)
		{
			if(action.ActionType == GameAction.GameActionType.CapturePointStart)
			{
				if(firstFlagCaptured==0)
				{
					firstFlagCaptured++;
					continue;
				}
				firstFlagFoundIndex++;
			}
			else if(action.ActionType == GameAction.GameActionType.PiecesCollected)
			{
				stolenCoinsNumberList[firstFlagFoundIndex]++;
			}
		}

		SetPillaging(stolenCoinsNumberList);

		// Waits briefly with DontBlockCamera still true before the camera is handed back.
		yield return new WaitForSeconds(m_playBackSpeed*0.1f);

		CreationCameraUpdater.DontBlockCamera = false;

		// PlayReplay may already run an end animation, through a death in an action. In that case
		// the latch in m_endAnimationPlayed makes the calls in CheckEnd and below do nothing.
		yield return StartCoroutine(PlayReplay());

		yield return StartCoroutine(CheckEnd());

		yield return new WaitForSeconds(m_playBackSpeed*1);

		// If the last action was neither AttackerGameOver nor AttackerVictory, the remaining
		// soldier count picks the ending. A count above zero plays the defeat and territory gain,
		// and zero plays the soldier's death.
		if(m_soldierCount>0)
			yield return StartCoroutine(ShowDefeat());
		else
			yield return StartCoroutine(CheckKillPlayer());

		SuccesManager.Instance.CallVerifySucces("AD010", 1);
	}

	/// <summary>
	/// Returns true if any action anywhere in the history has type HasBoss, whatever its position.
	/// </summary>
	private bool HasBoss()
	{
		foreach(GameAction a in m_currentHistory.Actions)
		{
			if(a.ActionType== GameAction.GameActionType.HasBoss)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets m_mirrorFactor from the world x of LevelAttack's start position for this area against
	/// tile 9. The factor is -1 when the start lies to the right of tile 9.
	/// </summary>
	void CheckDirection()
	{
		GameObject captureArea = GetSecondCapture();
		
		Vector3 startPos = LevelAttack.Instance.GetSoldierStartPosition(m_currentAreaBehavior.AreaId);
		
		Vector3 endPos = captureArea.transform.position;
		
		if(startPos.x > endPos.x)
			m_mirrorFactor = -1;
		else
			m_mirrorFactor = 1f;
	}

	/// <summary>
	/// Splits the history into up to four ranges at cap1, cap1end and cap2. The moving ranges walk
	/// the soldier from the start to tile 3 and from tile 3 to tile 9, and the other ranges play in
	/// place. A missing index is replaced by the last action, and nextMove records where to stop.
	/// Example: 20 actions with cap1=5, cap1end=8 and cap2=-1 give [0,6) moving, [6,9) in place,
	/// [9,20) moving with tempo2=1, and an empty last range.
	/// </summary>
	IEnumerator PlayReplay()
	{
		m_currentCaptureIndex = 0;

		if(m_currentHistory.Actions.Count==0)
			yield break;

		//Set mercenary skin
		if(m_currentHistory.Actions[0].ActionType == GameAction.GameActionType.SetMercenary)
		{
			UITexture defenderTex = LevelAttack.Instance.Soldier.transform.Find("Visual").GetComponent<UITexture>();
			
			int mercenaryType = m_currentHistory.Actions[0].Value;
			if(mercenaryType != -1)
			{
				m_soldierIsMercenary = true;
				
				// Getting Color Textures
				MercenariesManager.MercenaryInfos temp = MercenariesManager.GetMercenary(mercenaryType);
				// When GetMercenary returns null, the texture named "Mercs_Unknown" is used. The
				// mask is loaded from the "Mask/" folder under the same name.
				string newTextName = temp == null?"Mercs_Unknown":temp.UITextureName;
				Texture2D mercenaryText = (Texture2D) Resources.Load(newTextName );
				
				// Setting Color Masks
				Texture2D maskText = (Texture2D) Resources.Load("Mask/" + newTextName );
				
				// Texture
				defenderTex.material.SetColor("_MyColor", GameTools.EnemyColor );
				defenderTex.material.SetColor("_TheirColor", GameTools.PlayerColor );
				
				defenderTex.material.SetTexture("_MaskTex", maskText);
				defenderTex.mainTexture = mercenaryText;
				
			}
		}

		// Fixed 2 second pause, not scaled by m_playBackSpeed.
		yield return new WaitForSeconds(2);

		GameObject firstCaptureArea = GetFirstCapture();
		
		GameObject captureAreaEnds = GetSecondCapture();
			
		GameObject startPoint = m_currentAreaBehavior.GetStartPoint();
		
		// Local positions of the start point, tile 3 and tile 9. PlayActions lerps between them,
		// and the result is passed to TweenPosition as a local target.
		Vector3 p0 = startPoint.transform.localPosition;
		Vector3 p1 = firstCaptureArea.transform.localPosition;
		Vector3 p2 = captureAreaEnds.transform.localPosition;

		int cap1 = m_currentHistory.GetFirstCaptureIndex();
		int cap2 = m_currentHistory.GetSecondCaptureIndex();
		int cap1end = m_currentHistory.GetFirstCaptureEndIndex();


		int nextMove = 4;
		float tempo0 = 1f;
		// Action timers bound each moving range for the lerp in PlayActions. When a capture index
		// is missing, its tempo falls back to 1.
		float tempo1 = cap1 != -1 ? m_currentHistory.GetAction(cap1).Timer : tempo0;
		float tempo1end = cap1end != -1 ? m_currentHistory.GetAction(cap1end).Timer : tempo0;
		float tempo2 = cap2 != -1 ? m_currentHistory.GetAction(cap2).Timer : tempo0;

		if(cap1 == -1)
		{
			cap1 = m_currentHistory.ActionsCount - 1;
			nextMove = 1;
		}
		else
		{
			if(cap1end ==-1)
			{
            	cap1end = m_currentHistory.ActionsCount - 1;
                nextMove = 2;
            }
			else
			{
				if(cap2 == -1)
				{
	                cap2 = m_currentHistory.ActionsCount - 1;
	                nextMove = 3;
	            }
			}
		}

		//1st capture
		yield return StartCoroutine(PlayActions(0, cap1 + 1, 0, tempo1, p0, p1, true));

		// With no first capture, everything already played as a single walk toward tile 3, so the
		// replay stops.
		if(nextMove <= 1)
			yield break;

		//here we capture first point and lose soldiers
		m_currentCaptureIndex = 1;
		// Range after the first capture starts. No positions are given and move stays false, so
		// the soldier stays at tile 3 while fights and pickups play.
		yield return StartCoroutine(PlayActions(cap1 + 1, cap1end + 1));

		if(nextMove <= 2)
			yield break;

		// End capture
		yield return StartCoroutine(PlayActions(cap1end + 1, cap2 + 1, tempo1end, tempo2, p1, p2, true));

		// 2nd capture
		m_currentCaptureIndex = 2;
		// The last range plays in place after the second capture starts. It is empty when cap2 had
		// been set to the last action.
		yield return StartCoroutine(PlayActions(cap2 + 1, m_currentHistory.ActionsCount));
	}

	/// <summary>
	/// Skipped entirely when the player has no PillagingPieces1 or is below level 9. The slot 0
	/// pile goes on tile 3 and the slot 1 pile on tile 9, each only when its count is above zero.
	/// </summary>
	void SetPillaging(List<int> coins)
	{
		
		if(GameTools.Player.PillagingPieces1 == null || GameTools.Player.Level < 9)
			return;

		AreaBehavior area = m_currentAreaBehavior;
		m_coinIndex = 0;
		goCoinsList = new List<GameObject>();

		if(coins[0] > 0)
		{
			CreatePillagingPieces(area, coins[0], 3, 0);
		}

		if(coins[1] > 0)
		{
			CreatePillagingPieces(area, coins[1], 9, 1);
		}
	}

	/// <summary>
	/// Instantiates a pile, gives it the area, count and circle index, and parents it under the
	/// tile at half scale. It is offset 37 units along the facing direction and 10 up, and the tile
	/// gets a reference to it.
	/// </summary>
	void CreatePillagingPieces(AreaBehavior area, int count, int tileIndex, int circleIndex)
	{
		GameObject tile = area.GetTileMacro(tileIndex).gameObject;
		
		GameObject piecesMacro = GameObjectExtension.Instantiate("Macro3/PillagingPieces", tile.transform.position, Quaternion.identity) as GameObject;
		goCoinsList.Add(piecesMacro);

		piecesMacro.GetComponent<PillagingPieceMacro>().Area = area;
		piecesMacro.GetComponent<PillagingPieceMacro>().PiecesCount = count;
		piecesMacro.GetComponent<PillagingPieceMacro>().CircleIndex = circleIndex;
		GenericTool.SetParentNGUI(piecesMacro, tile);
		piecesMacro.transform.localScale = Vector3.one * 0.5f;
		
		piecesMacro.transform.localPosition += new Vector3(37 * m_mirrorFactor ,10, 0);

		area.GetTileMacro(tileIndex).PillagingPiece = piecesMacro.GetComponent<PillagingPieceMacro>();
	}

	/// <summary>
	/// For every tile, sets the item depth, fades the item to 0.2 and flips it when the soldier
	/// faces left. SetDepth returns at once for tiles without an item.
	/// </summary>
	void HideItems()
	{
		foreach(TileMacro t in m_currentAreaBehavior.Tiles)
		{	
			GameObject go = t.GetTileItem();
			
			SetDepth(go, m_currentAreaBehavior, t);

			if(go!=null)
			{
				go.GetComponentInChildren<UISprite>().alpha = 0.2f;

				if(m_mirrorFactor < 0)
				{
					go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
				}
			}
		}
	}

	/// <summary>
	/// Plays actions in [startIndex, endIndex). When move is true, the soldier walks between the
	/// two positions according to each action's timer.
	/// </summary>
	IEnumerator PlayActions(int startIndex, int endIndex, float timerStart=0, float timerEnd=0, Vector3 startPosition = new Vector3(), Vector3 endPosition = new Vector3(), bool move = false)
	{
		float lastTimer = 0;
 
		for(int i = startIndex; i < endIndex; i++)
		{
			GameAction action = m_currentHistory.GetAction(i);
			
			// Progress along the path is how far the action's timer lies between timerStart and
			// timerEnd. It is capped at 0.7 so the CapturePoint action brings the soldier the rest
			// of the way, and never drops below the previous value so the soldier never walks
			// back. Example with 0..10 and timers 2, 9, 4: 0.2, then 0.7, then 0.7.
			// Mathf.InverseLerp returns 0 when both bounds are equal.
			float durationPercent = Mathf.InverseLerp(timerStart, timerEnd, action.Timer);
			
			durationPercent = Mathf.Min(0.7f, durationPercent);
			durationPercent = Mathf.Max(lastTimer, durationPercent);
			lastTimer = durationPercent;
 
			Vector3 actionEndPosition = Vector3.Lerp(startPosition+m_correctionOffset, endPosition+m_correctionOffset, durationPercent);
 
            // The walk happens before the action unless the action asks to move after itself.
            // After-action walks are skipped once the soldier count is zero.
            if(!action.MoveAfterThisAction() && move)
			{
				yield return StartCoroutine(MoveConstantSpeed(actionEndPosition));
			}

			// Set before PlayAction, because the handlers read the neighbouring actions from it
			// and compare it with ActionsCount - 2 to detect the closing actions.
			m_currentActionIndex = i;
			yield return StartCoroutine(PlayAction(action));
 
			if(action.MoveAfterThisAction() && move)
			{
				if(m_soldierCount > 0 )
					yield return StartCoroutine(MoveConstantSpeed(actionEndPosition));
			}
		}
 
	}

	/// <summary>
	/// Takes 0.01 × distance × m_playBackSpeed seconds. For example, 300 units at 0.5 take 1.5 s,
	/// and the move loop sound plays only above 0.1 s.
	/// </summary>
	IEnumerator MoveConstantSpeed(Vector3 destination)
	{
		AudioObject audioMove = null;

		float distance = Vector3.Distance(m_soldier.transform.localPosition, destination);

		float timeFactor = distance * 0.01f;

		if(m_playBackSpeed*timeFactor>0.1f)
		{
			audioMove = AudioController.Play("Gui_Debrief_Soldier_Move_Lp");
		}
		
		Vector3 oldMove = m_soldier.transform.position;//approx speed delta

		TweenPosition.Begin(m_soldier, m_playBackSpeed * timeFactor, destination);

		//camera move slowly, soldier goes faster
		yield return new WaitForSeconds(m_playBackSpeed * timeFactor*0.1f);

		//approx distance
		Vector3 deltaMove = m_soldier.transform.position + 9 * (m_soldier.transform.position-oldMove);

		if(Vector3.Distance(m_destination, deltaMove) > 0.3f || Math.Abs(m_destination.y -deltaMove.y) > 0.1f)
		{
			CreationCameraUpdater.Instance.SetDestination(deltaMove);
			m_destination = deltaMove;
		}

		// Waits out the other 90% before the move sound is stopped.
		yield return new WaitForSeconds(m_playBackSpeed * timeFactor * 0.9f);

		if(audioMove!=null)
		{
			audioMove.Stop();
		}
	}

	/// <summary>
	/// Sends one action to its animation. Types not listed return at once, without the closing 0.1
	/// pause. The two item actions add another 0.25 pause.
	/// </summary>
	IEnumerator PlayAction(GameAction action)
	{
		if(action.ActionType == GameAction.GameActionType.LoseSoldier)
		{
			yield return StartCoroutine(LoseSoldierAction(action));
		}
		else if(action.ActionType == GameAction.GameActionType.GainSoldiers)
		{
			yield return StartCoroutine(GaugeAction(action));
		}
		else if(action.ActionType == GameAction.GameActionType.StartBossFight)
		{
			yield return StartCoroutine(StartBossFight(action));
		}
		else if(action.ActionType == GameAction.GameActionType.LoseSoldierFromItem)
		{
			yield return StartCoroutine(LoseSoldierFromItem(action));
			yield return new WaitForSeconds(m_playBackSpeed*0.25f);
		}
		else if(action.ActionType == GameAction.GameActionType.DestroyItem)
		{
			yield return StartCoroutine(DestroyItemAction(action));
			yield return new WaitForSeconds(m_playBackSpeed*0.25f);
		}
		else if(action.ActionType == GameAction.GameActionType.CapturePointStart)
		{
			yield return StartCoroutine(CapturePoint());
		}
		else if(action.ActionType == GameAction.GameActionType.MercenaryDeath)
		{
			yield return StartCoroutine(MercenaryDeathAction());
		}
		else if(action.ActionType == GameAction.GameActionType.GameOverCircle)
		{
			m_deadByCircle = true;
			yield return StartCoroutine(LosePoint());
		}
		else if(action.ActionType == GameAction.GameActionType.PiecesCollected)
		{
			yield return StartCoroutine(CollectPillagingPieces());
		}
		else
		{
			yield break;
		}

		yield return new WaitForSeconds(m_playBackSpeed*0.1f);
	}

	/// <summary>
	/// The pile animation plays only when m_stolenCoins is 0, that is on the first pickup of each
	/// run. The counter resets when it reaches slot 0's total. Example with slot 0 = 3: pickups 1
	/// to 3 animate pile 0 once, and pickup 4 resets the counter and animates the next pile.
	/// </summary>
	IEnumerator CollectPillagingPieces()
	{
		if(m_stolenCoins == stolenCoinsNumberList[0])
			m_stolenCoins = 0;
		
		if(goCoinsList!= null && m_coinIndex< goCoinsList.Count && m_stolenCoins == 0)
		{
			float duration = m_playBackSpeed * 0.6f;

			Transform goODR = goCoinsList[m_coinIndex].transform;
			Transform goODR2 = goODR.GetChild(0);
			
			// Offset from the pile to the soldier, taken from the pile's and its tile's local
			// positions. It is used as the tween target of every coin.
			Vector3 startPositionCoin = goODR.parent.localPosition + goODR.localPosition;
			Vector3 lastMove = m_soldier.transform.localPosition - startPositionCoin;
			
			AudioController.Play("Gui_Debrief_Pickup_GoldCoin");

			//hide piece by piece
			for(int i=stolenCoinsNumberList[m_coinIndex]-1;i>=0;i--)
			{
				GameObject go = goODR2.GetChild(i).gameObject;
				
				m_soldier.transform.localScale = Vector3.one;
				TweenScale ts = TweenScale.Begin(m_soldier, m_playBackSpeed * 0.25f, 1.1f*Vector3.one);
				ts.enabled = true;
				// The curve's first two keys are replaced by 0, 1, 0 keys, so the soldier swells
				// to 1.1 and shrinks back instead of keeping the larger size.
				ts.animationCurve.RemoveKey(0);ts.animationCurve.RemoveKey(0);
				ts.animationCurve.AddKey(0, 0);
				ts.animationCurve.AddKey(0.5F, 1);
				ts.animationCurve.AddKey(1,0);
				
				TweenPosition.Begin(go, duration, lastMove);
				TweenAlpha.Begin(go, duration, 0);
				yield return new WaitForSeconds(duration/1.5f);
			}
			Destroy(goCoinsList[m_coinIndex++]);
		}

		m_stolenCoins++;
		yield return 0;
	}

	/// <summary>
	/// Spawns an enemy 75 units in front of the soldier and fires three shots from it. After each
	/// hit the soldier is knocked 20 units back and then returned.
	/// </summary>
	IEnumerator SoldierShoot()
	{
		yield return StartCoroutine(CreateSoldierAndMove(m_soldier.transform.localPosition + new Vector3(m_mirrorFactor*75, 0)));

		for(int i=0; i<3; i++)
		{
			AudioController.Play("Gui_Debrief_Shoot_Small_Rnd");
			GameObject shot = SpawnShot(m_enemySoldier.transform.position);
			GenericTool.SetParentNGUI(shot, m_soldier.transform.parent.gameObject);
			shot.transform.localPosition += new Vector3(0, 30);
			TweenAlpha.Begin(shot, m_playBackSpeed * 0.05f, 1);
			TweenPosition.Begin(shot, m_playBackSpeed * 0.15f, m_soldier.transform.localPosition + new Vector3(0,30));
			yield return new WaitForSeconds(m_playBackSpeed*0.15f);
			Destroy(shot);
			TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, m_soldier.transform.localPosition + new Vector3(-m_mirrorFactor*20, 0));
			yield return new WaitForSeconds(m_playBackSpeed*0.1f);
			TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, m_soldier.transform.localPosition + new Vector3(m_mirrorFactor*20, 0));
		}
	}

	/// <summary>
	/// Shows a cross 200 units ahead of the soldier, with its local x clamped to ±320 on the facing
	/// side. An enemy is spawned at the cross's world position, facing the soldier, and then walks
	/// to positionToReach.
	/// </summary>
	IEnumerator CreateSoldierAndMove(Vector3 positionToReach)
	{
		GameObject cross = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayCross", m_soldier.transform.position, Quaternion.identity) as GameObject;
		UISprite crossSprite = cross.GetComponent<UISprite>();
		crossSprite .color = GameTools.EnemyColor;
		GenericTool.SetParentNGUI(cross, m_soldier);

		cross.transform.localPosition += new Vector3(m_mirrorFactor*200,0,0);
		TweenScale.Begin(cross, m_playBackSpeed * 0.15f, 1 * Vector3.one);
		TweenAlpha.Begin(cross, m_playBackSpeed * 0.1f, 1);
		
		if(m_mirrorFactor < 0)
		{
			Vector3 pos = cross.transform.localPosition;
			if(pos.x<-320)
				cross.transform.localPosition = new Vector3(-320, cross.transform.localPosition.y, 0);
		}
		else
		{
			Vector3 pos = cross.transform.localPosition;
			if(pos.x>320)
				cross.transform.localPosition = new Vector3(320, cross.transform.localPosition.y, 0);
		}

		Vector3 startPosition = cross.transform.position;
		
		yield return new WaitForSeconds(m_playBackSpeed * 0.05f);
		
		Destroy(cross, 0.2f*m_playBackSpeed);
		
		TweenAlpha.Begin(cross, m_playBackSpeed * 0.2f, 0);

		AudioController.Play("Gui_Debrief_Unity_Spawn_Gen");
		
		m_enemySoldier = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplaySoldier",startPosition , Quaternion.identity) as GameObject;
		GenericTool.SetParentNGUI(m_enemySoldier, m_soldier.transform.parent.gameObject);
		
		GameObject visual = m_enemySoldier.transform.Find("Visual").gameObject;
		
		float scaleY1 = visual.transform.localScale.y;
		
		// The visual starts with y scale 0 and grows to its original height. The extra curve keys
		// add an overshoot to 1.22 and a dip to 0.96.
		visual.transform.localScale = new Vector3(-m_mirrorFactor*visual.transform.localScale.x,0f,visual.transform.localScale.z);
		
		TweenScale t3 = TweenScale.Begin(visual, 0.15f, new Vector3(visual.transform.localScale.x,scaleY1,visual.transform.localScale.z));
		t3.animationCurve.AddKey(0.46f,1.22f);
			t3.animationCurve.AddKey(0.7f,0.96f);
		
		for(int i =0;i<m_enemySoldier.transform.childCount;i++)
		{
			TweenAlpha.Begin(m_enemySoldier.transform.GetChild(i).gameObject, m_playBackSpeed * 0.25f, 1);
		}

		yield return new WaitForSeconds(m_playBackSpeed * 0.45f);//after spawn
		
		AudioObject audioMove = AudioController.Play("Gui_Debrief_Soldier_Move_Lp");
		
		TweenPosition.Begin(m_enemySoldier, m_playBackSpeed * 0.3f, positionToReach);
		
		yield return new WaitForSeconds(m_playBackSpeed*0.3f);
		
		if(audioMove!=null)
		{
			audioMove.Stop();
		}
	}

    /// <summary>
    /// Depth is 4096 + 210 minus the area's y and the tile's y, so lower tiles draw on top.
    /// Example: area y -100 and tile y 50 give 100 - 50 + 4096 + 210 = 4356. The item needs a
    /// "Visual" child that has a UISprite.
    /// </summary>
    void SetDepth(GameObject macroItem, AreaBehavior area, TileMacro tile)
    {
		if(area == null || macroItem == null)
		{
			return;
		}

        // Set depth
		int y = -(int) tile.transform.localPosition.y;
        int relativeDepth = -(int)area.transform.localPosition.y + y +  4096;
        int offset = 210 + 0;
        Transform visual = macroItem.transform;
        UISprite visualSprite = visual.Find("Visual").GetComponent<UISprite>();
        visualSprite.depth = relativeDepth + offset;
    }

	/// <summary>
	/// The enemy shoots and fades, then the mercenary is squashed and replaced by a fresh
	/// MacroSoldier at the same world position, which gets its own quantity label. The count is not
	/// reduced here. Near the end with fewer than one soldier, the death animation plays. Otherwise
	/// the new visual grows in, facing m_mirrorFactor.
	/// </summary>
	IEnumerator MercenaryDeathAction()
	{
		yield return StartCoroutine(SoldierShoot());

		TweenAlpha.Begin(m_enemySoldier, m_playBackSpeed * 0.3f, 0);
		// The enemy prefab must have at least three children, since each of the first three is
		// faded by index.
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(0).gameObject, m_playBackSpeed * 0.3f, 0);
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(1).gameObject, m_playBackSpeed * 0.3f, 0);
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(2).gameObject, m_playBackSpeed * 0.3f, 0);

		yield return new WaitForSeconds(m_playBackSpeed * 0.2f);

		Destroy(m_enemySoldier);

		TweenScale.Begin(m_soldier.transform.Find("Visual").gameObject, m_playBackSpeed * 0.2f, new Vector3(1, 0, 0));

		yield return new WaitForSeconds(m_playBackSpeed * 0.2f);

		Vector3 defenderPos = m_soldier.transform.position;
		
		Destroy(m_soldier);
		
		m_soldier = GameObjectExtension.Instantiate("Macro3/MacroSoldier", defenderPos, Quaternion.identity ) as GameObject;
		m_soldierQuantity = m_soldier.transform.FindChild("Quantity").GetComponent<UILabel>();
		GenericTool.SetParentNGUI(m_soldier, m_currentAreaBehavior.transform.Find("Points").gameObject);
		if(m_currentActionIndex >= m_currentHistory.ActionsCount - 2 && m_soldierCount < 1)
		{
			UpdateSoldierCount(true);
			yield return StartCoroutine(CheckKillPlayer());
			yield break;
		}
		
		UpdateSoldierCount();
		
		m_soldier.transform.position = defenderPos;
		
		m_soldierIsMercenary = false;
		
		GameObject visual = m_soldier.transform.FindChild("Visual").gameObject;
		
		Vector3 scale = new Vector3(m_mirrorFactor, 1 , 1);
		
		visual.transform.localScale = new Vector3(m_mirrorFactor, 0 , 0);
		
		TweenScale.Begin(visual, m_playBackSpeed * 0.2f, scale);
		
		yield return new WaitForSeconds(m_playBackSpeed*0.2f);
	}

	/// <summary>
	/// Enemy shots enable the SpriteColorSwitcher. Other shots keep the prefab's setting.
	/// </summary>
	GameObject SpawnShot(Vector3 position, bool enemy = true)
	{
		GameObject shot = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayShoot", position, Quaternion.identity) as GameObject;
		if(enemy)
		{
			shot.GetComponent<SpriteColorSwitcher>().enabled = true;
		}
		return shot;
	}

	/// <summary>
	/// Walks onto tile 3, or onto tile 9 while the first capture segment plays, and switches a
	/// "Cell_0001" sprite to its captured variant. The full 1 × speed pause follows.
	/// </summary>
	IEnumerator CapturePoint()
	{
		TileMacro t = m_currentAreaBehavior.GetTileMacro(3);
		if(m_currentCaptureIndex == 1) t = m_currentAreaBehavior.GetTileMacro(9);
		
		yield return StartCoroutine(MoveConstantSpeed(t.transform.localPosition + m_correctionOffset ));

		UISprite sprite = t.GetComponent<UISprite>();
		if(sprite != null && sprite.spriteName == "Cell_0001")
		{
			sprite.spriteName = "Cell_0001Captured";
		}

		yield return new WaitForSeconds(m_playBackSpeed * 1f);
		
	}

	/// <summary>
	/// An enemy walks onto tile 3, or onto tile 9 in the final segment, and the tile's captured
	/// sprite goes back to the plain one. Setting the count to 0 stops later after-action walks and
	/// makes PlayAllReplays end with the death animation.
	/// </summary>
	IEnumerator LosePoint()
	{
		AudioController.Play("Gui_Debrief_Player_Bark_Victory");
		
		TileMacro t = m_currentAreaBehavior.GetTileMacro(3);
		if(m_currentCaptureIndex == 2) t = m_currentAreaBehavior.GetTileMacro(9);
		
		yield return StartCoroutine(CreateSoldierAndMove(t.transform.localPosition));

		UISprite sprite = t.GetComponent<UISprite>();
		if(sprite != null && sprite.spriteName == "Cell_0001Captured")
		{
			sprite.spriteName = "Cell_0001";
		}
		
		m_soldierCount = 0;
		AudioController.Play("Gui_Debrief_Player_Bark_Ejection");
		TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.3f, m_soldier.transform.localPosition + new Vector3(m_mirrorFactor * -100, 0));
	}

	/// <summary>
	/// Only raises the boss flag. The boss is shown when the first LoseSoldier arrives.
	/// </summary>
	IEnumerator StartBossFight(GameAction action)
	{
		m_isFightingBoss = true;
		yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
	}

	IEnumerator LoseSoldierFromBoss(GameAction action)
	{
		bool attackRunning = false;
		
		// A LoseSoldier action just before means the boss is already visible, so the reveal and
		// wind-up are skipped.
		GameAction t = m_currentHistory.GetAction(m_currentActionIndex-1);
		if(t!=null && t.ActionType == GameAction.GameActionType.LoseSoldier)
		{
			attackRunning = true;
		}
		
		// Each scale target is normalized × 1.732, about √3. For a scale whose axes have equal
		// size, such as (-1,1,1), this gives about unit size while keeping each sign, so the
		// mirror survives the pulse.
		GameObject bossSubSprite = m_bossSlot.transform.GetChild(0).gameObject;
		
		if(!attackRunning)
		{
			TweenAlpha.Begin(m_bossSlot.GetComponent<UISprite>().gameObject, m_playBackSpeed * 0.2f, 1);
			TweenAlpha.Begin(bossSubSprite.GetComponent<UISprite>().gameObject, m_playBackSpeed * 0.2f, 1);
		}
		
		Vector3 soldierStartPosition = m_soldier.transform.localPosition;
		
		yield return new WaitForSeconds(m_playBackSpeed * 0.6f);
		
		if(!attackRunning)
		{
			TweenScale.Begin(bossSubSprite, m_playBackSpeed * 0.1f, bossSubSprite.transform.localScale.normalized * 1.732f * 1.1f);
			yield return new WaitForSeconds(m_playBackSpeed * 0.1f);
			
			TweenScale.Begin(bossSubSprite, m_playBackSpeed * 0.1f, bossSubSprite.transform.localScale.normalized * 1.732f);
			yield return new WaitForSeconds(m_playBackSpeed * 0.05f);
		}

		AudioObject a = AudioController.Play("Gui_Debrief_Tank_Move_Lp");
		if(a!=null)
			a.Stop();
		
		// Three big shots from 260 above the boss to just above the soldier. After each one the
		// soldier is knocked 20 units toward -x, whatever the facing.
		for(int i=0;i<3;i++)
		{
			TweenScale.Begin(bossSubSprite, m_playBackSpeed * 0.1f, bossSubSprite.transform.localScale.normalized * 1.732f * 1.1f);
			yield return new WaitForSeconds(m_playBackSpeed * 0.1f);

			TweenScale.Begin(bossSubSprite, m_playBackSpeed * 0.1f, bossSubSprite.transform.localScale.normalized * 1.732f);
			
			GameObject shot = SpawnShot(m_bossSlot.transform.position);
			shot.transform.localScale = Vector3.one * 2;
			AudioController.Play("Gui_Debrief_Shoot_Big");
			GenericTool.SetParentNGUI(shot, m_bossSlot.transform.parent.gameObject);
			shot.transform.localPosition += new Vector3(0,260);
			TweenPosition.Begin(shot, m_playBackSpeed * 0.15f, m_soldier.transform.localPosition + new Vector3(0,30));
			yield return new WaitForSeconds(m_playBackSpeed*0.15f);
			Destroy(shot);
			TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, m_soldier.transform.localPosition + new Vector3(-20,0));
			yield return new WaitForSeconds(m_playBackSpeed*0.1f);
		}
		//Shot
		AudioController.Play("Gui_Debrief_Player_Bark_Hit");
		// UpdateSoldierCount is called without allowDeath, so boss hits never take the displayed
		// count below 1.
		m_soldierCount -= action.Value;
		
		UpdateSoldierCount();
		TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, soldierStartPosition);
		
		yield return new WaitForSeconds(m_playBackSpeed*0.6f);
		
		attackRunning = false;
		// The boss stays fully visible when the next action is another LoseSoldier or
		// AttackerVictory. Otherwise it fades back to 0.2. Both neighbour lookups are null-checked
		// before their type is read.
		t = m_currentHistory.GetAction(m_currentActionIndex+1);
		if(t!=null)
		{
			if(t.ActionType == GameAction.GameActionType.LoseSoldier || t.ActionType == GameAction.GameActionType.AttackerVictory)
			{
				attackRunning = true;
			}
		}
		
		if(!attackRunning)
		{
			TweenAlpha.Begin(m_bossSlot.GetComponent<UISprite>().gameObject, m_playBackSpeed * 0.2f, 0.2f);
			TweenAlpha.Begin(bossSubSprite.GetComponent<UISprite>().gameObject, m_playBackSpeed * 0.2f, 0.2f);
		}
	}

	/// <summary>
	/// The item on the tile named by Value2 attacks the soldier and is not null-checked. It is
	/// fully faded in and moved under the soldier's parent, keeping its start position for the
	/// return.
	/// </summary>
	IEnumerator LoseSoldierFromItem(GameAction action)
	{
		TileMacro t = m_currentAreaBehavior.GetTileMacro(action.Value2.Value);
		GameObject itemOnMap = t.GetTileItem();
		TileItem itemOnMapTileItem = itemOnMap.GetComponent<TileItem>();
		
		AudioController.Play("Gui_Debrief_Unity_Spawn_Gen");
		if (Math.Abs(itemOnMap.GetComponentInChildren<UISprite>().alpha - 1) > 0.01f)
		{
			TweenAlpha.Begin(itemOnMap.GetComponentInChildren<UISprite>().gameObject, m_playBackSpeed * 0.2f, 1);
			yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
		}
		
		Transform itemFather = itemOnMap.transform.parent;
		Vector3 offsetPosition = new Vector3(0, itemOnMapTileItem.ItemInfos.PositionOffset.y, 0);
		itemOnMap.transform.parent = m_soldier.transform.parent;
		Vector3 startPosition = itemOnMap.transform.localPosition;
		Vector3 startPosSoldier = m_soldier.transform.localPosition;
		
		// Terrain items too close to the soldier move 70 units back first so the charge can be
		// seen.
		if (itemOnMapTileItem.ItemInfos.Type == ItemInfos.ItemType.Terrain && GenericTool.GetDistanceWithoutZ(m_soldier.transform.localPosition, itemOnMap.transform.localPosition) < 70 )
		{
			TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.2f, m_soldier.transform.localPosition + new Vector3(70, 0) + offsetPosition);
			yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
		}
		else
		{
			yield return new WaitForSeconds(m_playBackSpeed * 0.6f);
		}
		
		// Depth 5000 keeps the attacking item drawn above the other items.
		itemOnMap.GetComponentInChildren<UISprite>().depth = 5000;
		
		TweenScale.Begin(itemOnMap, m_playBackSpeed * 0.1f, itemOnMap.transform.localScale.normalized * 1.732f * 1.1f);
		yield return new WaitForSeconds(m_playBackSpeed * 0.1f);
		
		TweenScale.Begin(itemOnMap, m_playBackSpeed * 0.1f, itemOnMap.transform.localScale.normalized * 1.732f);
		yield return new WaitForSeconds(m_playBackSpeed * 0.05f);
		
		// Terrain items charge into the soldier and explode. Bomb, Geyser, DalleTrap and Tesla
		// items are destroyed. Other items move 100 units toward +x of the soldier and fire three
		// shots.
		if (itemOnMapTileItem.ItemInfos.Type == ItemInfos.ItemType.Terrain)
		{
			TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.3f, m_soldier.transform.localPosition + offsetPosition);
			yield return new WaitForSeconds(m_playBackSpeed * 0.28f);

			AudioController.Play("Gui_Debrief_MineGeyser_Explosion");
			GameObject itemExplosion = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayExplosion", itemOnMap.transform.position, Quaternion.identity) as GameObject;
			itemExplosion.GetComponent<SpriteColorSwitcher>().enabled = true;
			GenericTool.SetParentNGUI(itemExplosion, m_soldier.transform.parent.gameObject);

			if(RemoveItemWhenDoingDamage(itemOnMapTileItem.ItemInfos.MicroItem))
			{
				Destroy(itemOnMap);
			}

			TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, m_soldier.transform.localPosition - new Vector3(20, 0));
			yield return new WaitForSeconds(m_playBackSpeed * 0.1f);
		}
		else
		{
			GameObject explosion;
			AudioObject audioTransportMove = null;
			
			if(itemOnMapTileItem.ItemInfos.Family == SalesGroups.TROOPS)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_Soldier_Move_Lp");
			}
			else if(itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Tank)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_Tank_Move_Lp");
			}
			else if(itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Canon || itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Turret)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_CannonTurret_Move_Lp");
			}
			
			TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.3f, m_soldier.transform.localPosition + new Vector3(100, 0) + itemOnMapTileItem.ItemInfos.PositionOffset);
			yield return new WaitForSeconds(m_playBackSpeed * 0.5f);
			
			if(audioTransportMove != null)
			{
				audioTransportMove.Stop();
			}
			
			for (int i = 0; i < 3; i++)
			{
				explosion = SpawnShot(itemOnMapTileItem.transform.position);
				if(itemOnMapTileItem.ItemInfos.Family == SalesGroups.TROOPS)
				{
					AudioController.Play("Gui_Debrief_Shoot_Small_Rnd");
				}
				else
				{
					AudioController.Play("Gui_Debrief_Shoot_Big");
				}
				
				GenericTool.SetParentNGUI(explosion, itemOnMap.transform.parent.gameObject);
				explosion.transform.localPosition -= offsetPosition;
				
				TweenPosition.Begin(explosion, m_playBackSpeed * 0.15f, m_soldier.transform.localPosition + new Vector3(0, 30));
				yield return new WaitForSeconds(m_playBackSpeed * 0.15f);
				
				Destroy(explosion);
				
				TweenPosition soldierSquash = TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, m_soldier.transform.localPosition - new Vector3(20, 0));
				yield return new WaitForSeconds(m_playBackSpeed * 0.1f);
			}
		}
		
		AudioController.Play("Gui_Debrief_Player_Bark_Hit");
		// Near the end with fewer than one soldier, the death animation plays and the item stays
		// at the soldier. Otherwise the count is clamped to at least 1.
		m_soldierCount -= action.Value;
		if(m_currentActionIndex >= m_currentHistory.ActionsCount - 2 && m_soldierCount < 1)
		{
			UpdateSoldierCount(true);
			yield return StartCoroutine(CheckKillPlayer());
			yield break;
		}
		
		UpdateSoldierCount();
		
		TweenPosition.Begin(m_soldier, m_playBackSpeed * 0.1f, startPosSoldier);
		
		// Items that survive return to their start, go back under their original parent and fade
		// to 0.2.
		if(!RemoveItemWhenDoingDamage(itemOnMapTileItem.ItemInfos.MicroItem))
		{
			TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.25f, startPosition);
			yield return new WaitForSeconds(m_playBackSpeed * 0.3f);
			itemOnMap.transform.parent = itemFather;
			TweenAlpha.Begin(itemOnMap.GetComponentInChildren<UISprite>().gameObject, m_playBackSpeed * 0.5f, 0.2f);
			yield return new WaitForSeconds(m_playBackSpeed * 0.5f);
		}
	}

	/// <summary>
	/// Fights an enemy, then subtracts the action's Value.
	/// </summary>
	IEnumerator LoseSoldierAction(GameAction action)
	{

		// While the boss fight is on, every LoseSoldier action is shown as boss fire.
		if(m_isFightingBoss)
		{
			yield return StartCoroutine(LoseSoldierFromBoss(action));
			yield break;
		}

		yield return StartCoroutine(SoldierShoot());

		AudioController.Play("Gui_Debrief_Player_Bark_Hit");
		m_soldierCount -= action.Value;
		
		// Only at one of the last two actions can the count reach zero and kill the soldier.
		// Earlier, for example, count 3 minus Value 5 gives -2, which UpdateSoldierCount raises to
		// 1.
		if(m_currentActionIndex >= m_currentHistory.ActionsCount - 2 && m_soldierCount < 1)
		{
			UpdateSoldierCount(true);
			yield return StartCoroutine(CheckKillPlayer());
			yield break;
		}
		else
		{
			UpdateSoldierCount();
		}

		AudioController.Play("Gui_Debrief_Unity_Death_Gen");
		
		TweenAlpha.Begin(m_enemySoldier, m_playBackSpeed * 0.3f, 0);
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(0).gameObject, m_playBackSpeed * 0.3f, 0);
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(1).gameObject, m_playBackSpeed * 0.3f, 0);
		TweenAlpha.Begin(m_enemySoldier.transform.GetChild(2).gameObject, m_playBackSpeed * 0.3f, 0);
		
		yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
		
		Destroy(m_enemySoldier);
	}

	/// <summary>
	/// Item depth is set from the current capture tile before the null check, and SetDepth returns
	/// on null. An empty tile plays nothing.
	/// </summary>
	IEnumerator DestroyItemAction(GameAction action)
	{
		TileMacro t = m_currentAreaBehavior.GetTileMacro(action.Value2.Value);
		GameObject itemOnMap = t.GetTileItem();
		
		TileMacro center = m_currentAreaBehavior.GetTileMacro(3);
		if(m_currentCaptureIndex == 1) center = m_currentAreaBehavior.GetTileMacro(9);
		SetDepth(itemOnMap, m_currentAreaBehavior, center);
		
		if (itemOnMap != null)
		{
			TileItem itemOnMapTileItem = itemOnMap.GetComponent<TileItem>();

			AudioObject audioTransportMove = null;
			
			if(itemOnMapTileItem.ItemInfos.Family == SalesGroups.TROOPS)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_Soldier_Move_Lp");
			}
			else if(itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Tank)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_Tank_Move_Lp");
			}
			else if(itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Canon || itemOnMapTileItem.ItemInfos.MicroItem == CommonLoader.SpecialItem.Turret)
			{
				audioTransportMove = AudioController.Play("Gui_Debrief_CannonTurret_Move_Lp");
			}

			if (Math.Abs(itemOnMapTileItem.GetComponentInChildren<UISprite>().alpha - 1) > 0.01f)
			{
				TweenAlpha.Begin(itemOnMapTileItem.GetComponentInChildren<UISprite>().gameObject, m_playBackSpeed * 0.2f, 1);
				yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
			}
			
			GenericTool.SetParentNGUI(itemOnMap, m_soldier.transform.parent.gameObject);
			// The item moves 100 units ahead along the facing, plus its position offset. The
			// soldier fires two shots at it, and it recoils after each hit.
			TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.3f, m_soldier.transform.localPosition + new Vector3(m_mirrorFactor * 100 , 0) + itemOnMapTileItem.ItemInfos.PositionOffset);
			yield return new WaitForSeconds(m_playBackSpeed * 0.5f);

			if(audioTransportMove!=null)
			{
				audioTransportMove.Stop();
			}

			GameObject shot;
			for (int i = 0; i < 2; i++)
			{
				shot = SpawnShot(m_soldier.transform.position, false);

				AudioController.Play("Gui_Debrief_Shoot_Small_Rnd");
				
				GenericTool.SetParentNGUI(shot, m_soldier.transform.parent.gameObject);
				shot.transform.localPosition += new Vector3(0,25);//soldier scale 0.8 needed
				TweenPosition.Begin(shot, m_playBackSpeed * 0.15f, itemOnMap.transform.localPosition + new Vector3(0, 50));
				yield return new WaitForSeconds(m_playBackSpeed*0.15f);
				Destroy(shot);
				TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.1f, itemOnMap.transform.localPosition + new Vector3(m_mirrorFactor*20, 0));
				yield return new WaitForSeconds(m_playBackSpeed*0.1f);
				TweenPosition.Begin(itemOnMap, m_playBackSpeed * 0.1f, itemOnMap.transform.localPosition - new Vector3(m_mirrorFactor*20, 0));
			}
			
			AudioController.Play("Gui_Debrief_Explosion");
			GameObject explosion = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayExplosion", itemOnMap.transform.position, Quaternion.identity) as GameObject;
			GenericTool.SetParentNGUI(explosion, m_soldier.transform.parent.gameObject);
			explosion.transform.localPosition = explosion.transform.localPosition - new Vector3(0, 15);
			
			
			// Spins 40° against the facing, fades and scales to 1.5 with the mirror sign over 0.5
			// × speed, then is destroyed with the explosion.
			TweenRotation tr = TweenRotation.Begin(itemOnMap, m_playBackSpeed * 0.5f, Quaternion.Euler(0, 0, m_mirrorFactor* -40));
			TweenAlpha ta = TweenAlpha.Begin(itemOnMap, m_playBackSpeed * 0.5f, 0);
			TweenScale ts = TweenScale.Begin(itemOnMap, m_playBackSpeed * 0.15f, new Vector3(m_mirrorFactor, 1, 1) * 1.5f);
			yield return new WaitForSeconds(m_playBackSpeed * 0.5f);
			
			Destroy(explosion);
			Destroy(itemOnMap);
		}
	}

	/// <summary>
	/// A gauge appears 150 above the soldier, offset -3 × m_mirrorFactor, or not offset for a
	/// mercenary. Its component is disabled for the first half step, then enabled.
	/// </summary>
	IEnumerator GaugeAction(GameAction action)
	{
		AudioController.Play("Gui_Debrief_StaffBonus");

		GameObject gauge = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayGauge", m_soldier.transform.position, Quaternion.identity) as GameObject;
		GenericTool.SetParentNGUI(gauge, m_soldier.transform.parent.gameObject);
		float offset = m_mirrorFactor * -3;
		if(m_soldierIsMercenary)
		{
			offset = 0;
		}
		
		gauge.transform.localPosition += new Vector3(offset, 150);
		ReplayFeedbackGauge replayFeedbackGauge = gauge.GetComponent<ReplayFeedbackGauge>();
		
		replayFeedbackGauge.PlayBackSpeed = m_playBackSpeed;
		if(!m_soldierIsMercenary)
		{
			replayFeedbackGauge.mirrorFactor = m_mirrorFactor;
		}
		
		replayFeedbackGauge.enabled = false;
		yield return new WaitForSeconds(m_playBackSpeed*0.5f);
		
		replayFeedbackGauge.enabled = true;
		yield return new WaitForSeconds(m_playBackSpeed*0.5f);
		
		int i = 0;
		// Adds one soldier per unit of Value, with a swell and a sound each time. A Value of 0 or
		// below adds nothing.
		while(i < action.Value)
		{
			m_soldier.transform.localScale = Vector3.one;
			TweenScale ts = TweenScale.Begin(m_soldier, m_playBackSpeed * 0.1f, 1.1f*Vector3.one);
			ts.enabled = true;
			ts.animationCurve.RemoveKey(0);ts.animationCurve.RemoveKey(0);
			ts.animationCurve.AddKey(0, 0);
			ts.animationCurve.AddKey(0.5F, 1);
			ts.animationCurve.AddKey(1,0);
			
			AudioController.Play("Gui_Debrief_StaffBonus_MoreOne");

			m_soldierCount++;
			UpdateSoldierCount();
			yield return new WaitForSeconds(m_playBackSpeed*0.1f);
			++i;
		}
		Destroy(gauge);
	}

	/// <summary>
	/// Tile 3 is the first capture point and tile 9 the second, here and wherever those indices
	/// appear above.
	/// </summary>
	private GameObject GetFirstCapture()
	{
		TileMacro t = m_currentAreaBehavior.GetTileMacro(3);
		
		return t.gameObject;
	}

	private GameObject GetSecondCapture()
	{
		TileMacro t = m_currentAreaBehavior.GetTileMacro(9);
		
		return t.gameObject;
	}

	/// <summary>
	/// Writes the clamp back into the count. Without allowDeath, a count of 0 or less is stored and
	/// shown as 1.
	/// </summary>
	private void UpdateSoldierCount( bool allowDeath = false)
	{
		if (m_soldierCount < 1 && !allowDeath)
			m_soldierCount = 1;
		m_soldierQuantity.text = m_soldierCount.ToString();
	}



	/// <summary>
	/// Looks only at the final action. AttackerGameOver zeroes the count and kills the soldier, and
	/// AttackerVictory plays the defeat. Any other type leaves the ending to PlayAllReplays.
	/// </summary>
	IEnumerator CheckEnd()
	{
		GameAction action = m_currentHistory.GetAction(m_currentHistory.ActionsCount - 1);
		
		if(action.ActionType == GameAction.GameActionType.AttackerGameOver)
		{
			// Remove soldiers
			m_soldierCount = 0;
			m_soldierQuantity.text = m_soldierCount.ToString();
			
			yield return StartCoroutine(CheckKillPlayer());
		}
		else if(action.ActionType == GameAction.GameActionType.AttackerVictory)
		{
			
			yield return StartCoroutine(ShowDefeat());
		}

		yield break;
	}

	/// <summary>
	/// While soldiers remain, an active boss fight ends with DestroyBoss and the territory gain
	/// animation plays. In every case the game-over sprite and losing sound follow. The 0.9 s waits
	/// are not scaled.
	/// </summary>
	IEnumerator ShowDefeat()
	{
		if(m_endAnimationPlayed)
			yield break;
		
		m_endAnimationPlayed = true;
		
		if(m_soldierCount >0)
		{
			if(m_isFightingBoss)
			{
				yield return StartCoroutine(DestroyBoss());
			}
			yield return new WaitForSeconds(0.9f);
			
			yield return StartCoroutine(LevelAttack.PlayAnimationGainTerritory(m_currentAreaBehavior, false, false));
		}
		yield return new WaitForSeconds(0.9f);
		
		LevelAttack.Instance.GameOverSprite.gameObject.SetActive(true);
		
		AudioController.Play("Gui_Macro_Scoring_Window_Loose");
	}

	IEnumerator DestroyBoss()
	{
		GameObject bossSubSprite = m_bossSlot.transform.GetChild(0).gameObject;
		TweenAlpha.Begin(bossSubSprite, m_playBackSpeed * 0.2f, 1);
		yield return new WaitForSeconds(m_playBackSpeed*0.2f);
		
		float savedPlayBack = m_playBackSpeed;
		
		// Volleys run for j = 1, 2, 3 and 5 with 4, 6, 9 and 15 shots, since the loop runs while i
		// < 3 + j^1.5. After each volley the speed drops by 10%, with a floor of 0.3: 0.5 becomes
		// 0.45, then 0.405, then 0.3645, then 0.328. Pauses follow only the first three volleys.
		for(int j=1;j<6;j++)
		{
			if(j==4) continue;
			for(int i=0;i<3+System.Math.Pow(j, 1.5);i++)
			{
				GameObject shot = SpawnShot(m_soldier.transform.position, false);
				AudioController.Play("Gui_Debrief_Shoot_Small_Rnd");
				GenericTool.SetParentNGUI(shot, m_soldier.transform.parent.gameObject);
				shot.transform.localPosition += new Vector3(0, 25);
				TweenPosition.Begin(shot, m_playBackSpeed * 0.4f, m_bossSlot.transform.localPosition + bossSubSprite.transform.localPosition + new Vector3(0,150));
				yield return new WaitForSeconds(m_playBackSpeed*0.4f);
				Destroy(shot);
				TweenPosition.Begin(m_bossSlot, m_playBackSpeed * 0.1f, m_bossSlot.transform.localPosition + new Vector3(m_mirrorFactor*20, 0));
				yield return new WaitForSeconds(m_playBackSpeed*0.1f);
				TweenPosition.Begin(m_bossSlot, m_playBackSpeed * 0.1f, m_bossSlot.transform.localPosition - new Vector3(m_mirrorFactor*20, 0));
			}
			m_playBackSpeed *= 0.9f;
			if(m_playBackSpeed < 0.3f)
				m_playBackSpeed = 0.3f;	
			if(j < 4)
			{
				yield return new WaitForSeconds(savedPlayBack*0.5f+m_playBackSpeed*0.5f);
			}
		}

		// Five allies spawn around the soldier, each with a depth offset so they overlap in a
		// fixed order.
		GameObject allyMulti = SpawnAlly(new Vector3(m_mirrorFactor * 70, -70), 12);
		yield return new WaitForSeconds(0.2f);

		GameObject ally = SpawnAlly(new Vector3(m_mirrorFactor * 70, 70), 0);
		
		yield return new WaitForSeconds(0.6f);
		
		GameObject ally2 = SpawnAlly(new Vector3(m_mirrorFactor * 95, 55), 1);
		yield return new WaitForSeconds(0.1f);
		
		GameObject ally3 = SpawnAlly(new Vector3(m_mirrorFactor * 95, 0), 2);
		yield return new WaitForSeconds(0.1f);
		
		GameObject ally4 = SpawnAlly(new Vector3(m_mirrorFactor * 95, -55), 3);

		//last attack, init parameters
		m_playBackSpeed = 4.0f;
		TweenOrthoSize.Begin(Camera.main.gameObject, 3, 0.75f);
		
		yield return new WaitForSeconds(m_playBackSpeed * 0.2f);
		AudioController.Play("Gui_Debrief_Shoot_Small_Rnd");
		ShootBossFromPosition(m_soldier.transform.position, bossSubSprite);
		ShootBossFromPosition(allyMulti.transform.position, bossSubSprite);
		ShootBossFromPosition(ally.transform.position, bossSubSprite);
		ShootBossFromPosition(ally2.transform.position, bossSubSprite);
		ShootBossFromPosition(ally3.transform.position, bossSubSprite);
		ShootBossFromPosition(ally4.transform.position, bossSubSprite);
		yield return new WaitForSeconds(m_playBackSpeed * 0.4f);
		
		TweenPosition.Begin(m_bossSlot, m_playBackSpeed * 0.1f, m_bossSlot.transform.localPosition + new Vector3(m_mirrorFactor*20, 0));
		yield return new WaitForSeconds(m_playBackSpeed * 0.1f);
		
		TweenPosition.Begin(m_bossSlot, m_playBackSpeed * 0.1f, m_bossSlot.transform.localPosition - new Vector3(m_mirrorFactor*20, 0));
		
		//Last boss shot
		
		AudioController.Play("Gui_Debrief_Explosion");
		GameObject explosion = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayExplosion", bossSubSprite.transform.position, Quaternion.identity) as GameObject;
		GenericTool.SetParentNGUI(explosion, m_soldier.transform.parent.gameObject);
		explosion.GetComponent<TweenScale>().to = Vector3.one * 2;
		
		TweenRotation tr = TweenRotation.Begin(bossSubSprite, m_playBackSpeed * 0.5f, Quaternion.Euler(0, 0, m_mirrorFactor* -40));
		// With ignoreTimeScale false, these tweens follow Time.timeScale. WaitForSeconds also uses
		// scaled time, so at 4.5 the 4 × 0.1 × 4.5 = 1.8 s wait passes in 0.4 real seconds.
		tr.ignoreTimeScale = false;
		TweenAlpha ta = TweenAlpha.Begin(bossSubSprite, m_playBackSpeed * 0.5f, 0);
		ta.ignoreTimeScale = false;
		TweenScale ts = TweenScale.Begin(bossSubSprite, m_playBackSpeed * 0.15f, new Vector3(m_mirrorFactor, 1, 1) * 1.5f);
		ts.ignoreTimeScale = false;
		yield return new WaitForSeconds(m_playBackSpeed*0.1f);
		
		Time.timeScale = 4.5f;
		
		yield return new WaitForSeconds(m_playBackSpeed * 0.1f * 4.5f);
		
		TweenOrthoSize oz = TweenOrthoSize.Begin(Camera.main.gameObject, 0.3f, 1);
		oz.animationCurve.AddKey(0.46f,1.22f);
			oz.animationCurve.AddKey(0.7f,0.96f);
		
		Time.timeScale = 1f;

		yield return new WaitForSeconds(m_playBackSpeed * 0.3f);
		
		Destroy(explosion);
		Destroy(m_bossSlot);

		// Restores the speed saved before the volleys, so later waits use the normal pace again.
		m_playBackSpeed = savedPlayBack;
	}

	/// <summary>
	/// Fires one shot and does not wait for it. The shot is destroyed when its tween ends, aimed
	/// 150 above the boss child's local position.
	/// </summary>
	void ShootBossFromPosition(Vector3 position, GameObject bossSprite)
	{
		GameObject shot = SpawnShot(position, false);
		GenericTool.SetParentNGUI(shot, m_soldier.transform.parent.gameObject);
		shot.transform.localPosition += new Vector3(0, 25);
		TweenPosition.Begin(shot, m_playBackSpeed * 0.4f, m_bossSlot.transform.localPosition + bossSprite.transform.localPosition + new Vector3(0,150));
		Destroy(shot, m_playBackSpeed * 0.4f);
	}

	/// <summary>
	/// Spawns an ally at the soldier's local position plus the given offset, with its visual set to
	/// 120×120. The Visual and Socle depths are raised by depthOffset, and the visual grows in
	/// facing m_mirrorFactor.
	/// </summary>
	GameObject SpawnAlly(Vector3 localPosition, int depthOffset)
	{
		GameObject ally = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplaySoldier_ally", Vector3.zero, Quaternion.identity) as GameObject;
		GenericTool.SetParentNGUI(ally, m_soldier.transform.parent.gameObject);
		ally.transform.localPosition = m_soldier.transform.localPosition + localPosition;

		GameObject visual = ally.transform.Find("Visual").gameObject;
		GameObject socle = ally.transform.Find("Socle").gameObject;

		visual.GetComponent<UISprite>().width = 120;
		visual.GetComponent<UISprite>().height = 120;
		visual.GetComponent<UISprite>().depth += depthOffset;
		socle.GetComponent<UISprite>().depth += depthOffset;

		float scaleY1 = visual.transform.localScale.y;

		visual.transform.localScale = new Vector3(m_mirrorFactor*visual.transform.localScale.x,0f,visual.transform.localScale.z);

		TweenScale t3 = TweenScale.Begin(visual, 0.15f, new Vector3(visual.transform.localScale.x,scaleY1,visual.transform.localScale.z));
		t3.animationCurve.AddKey(0.46f,1.22f);
		t3.animationCurve.AddKey(0.7f,0.96f);

		for(int i =0;i<ally.transform.childCount;i++)
		{
			TweenAlpha.Begin(ally.transform.GetChild(i).gameObject, m_playBackSpeed * 0.25f, 1);
		}

		return ally;
	}

	/// <summary>
	/// Plays the soldier's death: a helmet effect with durations scaled by speed, and the visual
	/// squashed and destroyed. Then the victory sprite and win sound appear.
	/// </summary>
	IEnumerator CheckKillPlayer(bool wait=true)
	{
		if(m_endAnimationPlayed)
			yield break;
		
		m_endAnimationPlayed = true;
		
		if(wait)
			yield return new WaitForSeconds(m_playBackSpeed*0.1f);//time for one hit
		if(wait)
			AudioController.Play("Gui_Debrief_Player_Bark_Death");
		
		AudioController.Play("Gui_Debrief_Player_Death");
		
		//last hit anim
		GameObject helmetQuart = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayHelmet", m_soldier.transform.position, Quaternion.identity) as GameObject;
		helmetQuart.transform.localScale = new Vector3(m_mirrorFactor,1,1);
		helmetQuart.GetComponentInChildren<TweenRotation>().duration *= m_playBackSpeed;
		helmetQuart.GetComponentInChildren<TweenPosition>().duration *= m_playBackSpeed;
		GenericTool.SetParentNGUI(helmetQuart, m_soldier.transform.gameObject);
		helmetQuart.transform.localPosition = new Vector3(0,8);
		
		GameObject visual = m_soldier.transform.FindChild("Visual").gameObject;
		
		TweenScale.Begin(visual, m_playBackSpeed * 0.2f, new Vector3(m_mirrorFactor*1, 0 , 0));
		
		yield return new WaitForSeconds(m_playBackSpeed*1);
		
		Destroy(visual);
		yield return new WaitForSeconds(0.5f);
		LevelAttack.Instance.VictorySprite.gameObject.SetActive(true);
		AudioController.Play("Gui_Macro_Scoring_Window_Win");
	}

	/// <summary>
	/// Takes a soldier from LevelAttack and puts it under the area's Points at the start point plus
	/// the correction offset, with a count of 9. It faces tile 9 by comparing local x values, and
	/// the visual is flipped when facing left.
	/// </summary>
	void CreateSoldier()
	{
		m_soldier = LevelAttack.Instance.CreateMacroSoldier();
		m_soldierQuantity = m_soldier.transform.FindChild("Quantity").GetComponent<UILabel>();
		GenericTool.SetParentNGUI(m_soldier, m_currentAreaBehavior.transform.Find("Points").gameObject);
		m_soldier.transform.position = m_currentAreaBehavior.GetStartPoint().transform.position;
		m_soldier.transform.localPosition += m_correctionOffset;
		m_soldierCount = 9;
		UpdateSoldierCount();

		// Face the second capture point
		GameObject captureArea = GetSecondCapture();
		Vector3 startPos = m_soldier.transform.localPosition;
		Vector3 endPos = captureArea.transform.localPosition;

		if(startPos.x > endPos.x)
			m_mirrorFactor = -1f;
		else
			m_mirrorFactor = 1f;

		if(m_mirrorFactor < 0)
		{
			GameObject visual = m_soldier.transform.FindChild("Visual").gameObject;
			visual.transform.localScale = new Vector3(-visual.transform.localScale.x, visual.transform.localScale.y, visual.transform.localScale.z);
		}
	}

	/// <summary>
	/// Items of these four types are destroyed after they deal damage. Every other item returns to
	/// its tile.
	/// </summary>
	bool RemoveItemWhenDoingDamage(CommonLoader.SpecialItem item)
	{
		return item == CommonLoader.SpecialItem.Bomb || item == CommonLoader.SpecialItem.Geyser || item == CommonLoader.SpecialItem.DalleTrap || item == CommonLoader.SpecialItem.Tesla;
	}
}
