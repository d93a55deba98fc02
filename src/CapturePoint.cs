/*
 * A capture zone changes hands when enemy units stay inside it long enough. TriggerBehavior's
 * Update fills m_unitsInTrigger each frame. This Update then raises m_capturePercent while any of
 * those units is an enemy of the holding team, lets it fall back when none is, and calls Capture
 * when it reaches 1. Progress is drawn as two flat Vectrosity circles built in Start: the attacker
 * arc grows as the holder's arc shrinks. A player capture either runs the point's script through
 * Execute or starts the boss sequence, while a capture by another team outside the tutorial scene
 * ends the game. EndCapture and Disappear retire the point and its linked partner and may start
 * pillaging pieces.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Capture point
/// </summary>
public class CapturePoint : TriggerBehavior
{
    //-------------------------------------------
    // Const
    //-------------------------------------------
    //
    private const int CircleSize = 36;

    //-------------------------------------------
    // Static
    //-------------------------------------------
    //
    public static CapturePoint CurrentPoint;

	//-------------------------------------------
	// Properties
	//-------------------------------------------
	//
	private static int s_currentCaptureIndex = -1;
    /// <summary>
    /// Counts points finished through EndCapture since the last Start reset it to 0. EndCapture
    /// hands the value to SpawnPieces before incrementing it, and Capture starts the boss sequence
    /// only when it is above 0.
    /// </summary>
    public static int CurrentPointIndex
    {
        get
        {
            return s_currentCaptureIndex;
        }
    }

	/// <summary>
	/// public Material
	/// </summary>
	public Material Material;
    
    /// <summary>
    /// Linked CapturePoint
    /// </summary>
    public CapturePoint LinkedPoint;

	/// <summary>
	/// Starts false so the base Update counts only player squads. Capture sets it true after a
	/// player capture, which lets enemy squads into m_unitsInTrigger so they can retake the point.
	/// </summary>
	private bool m_acceptEnnemies = false;
	protected override bool AcceptEnemies
    {
        get
        {
			return m_acceptEnnemies;
        }
    }

    /// <summary>
    /// True makes the base Update collect units into m_unitsInTrigger instead of firing Execute on
    /// first contact. It also keeps Execute from disabling the trigger.
    /// </summary>
    protected override bool ManualExecute
    {
        get
        {
			return true;
        }
    }

	/// <summary>
	/// Pourcent of capturing (from 0 to 1)
	/// </summary>
	private float m_capturePercent = 0;

	/// <summary>
	/// Team holding the point; a unit counts as an attacker only when TeamInformations reports its
	/// team as an enemy of this one. It starts as team 1, matching the colour Start gives
	/// m_lineCurrent.
	/// </summary>
	private int m_currentTeam = 1;

	private CaptureState m_captureState = CaptureState.Nothing;

	/// <summary>
	/// Shared counter used only to give each point's two lines distinct names; it is separate from
	/// s_currentCaptureIndex.
	/// </summary>
	private static int s_currentIndex = -1;
	/// <summary>
	/// State from the previous frame, compared with the new one so looping sounds switch once per
	/// start or stop of capturing rather than every frame.
	/// </summary>
	private CaptureState m_lastCaptureState = CaptureState.Nothing;
	/// <summary>
	/// Progress arc, drawn from segment 0 up to the progress segment.
	/// </summary>
	private VectorLine m_lineAttacker;
	/// <summary>
	/// Holder's arc, drawn from the progress segment to segment 36 in the holder's colour.
	/// </summary>
	private VectorLine m_lineCurrent;
	/// <summary>
	/// Set by Disappear; Update then does nothing even while Enabled is still true.
	/// </summary>
	private bool m_isDisappeared = false;

	//-------------------------------------------
	// Start / Update
	//-------------------------------------------
	//
	void Start()
	{
		// Init particle
		s_currentCaptureIndex         = 0;
		this.m_acceptEnnemies = false;
		this.m_currentTeam    = 1;
		
		// One extra slot lets the last point repeat the first, so the continuous line closes into
		// a full circle.
		Vector3[] positions = new Vector3[CircleSize+1]; //36
		float currentAngle = 0.0f;
		// Each step advances about 0.1745 radians, so the 36 steps make one full turn of radius 15
		// on the XZ plane.
		for (int i = 0 ; i < CircleSize ; i++) //36
		{
			float x   = Mathf.Cos(currentAngle) * 15.0f;
			float z   = Mathf.Sin(currentAngle) * 15.0f;
			positions[i] = new Vector3(x, 0, z);
			currentAngle += 0.17453294f;
		}
		positions[positions.Length - 1] = positions[0];

		// Current line
		this.m_lineCurrent = new VectorLine("CapturePointCurrent" + CapturePoint.s_currentIndex, positions, new Material(this.Material), 1.5f, LineType.Continuous);
		this.m_lineCurrent.joins = Joins.Fill;
		this.m_lineCurrent.drawStart      = 0;
		// The holder's arc starts full, covering segments 0 to 36, while the attacker arc below
		// starts empty with drawStart equal to drawEnd.
		this.m_lineCurrent.drawEnd        = positions.Length - 1;
		this.m_lineCurrent.material.color = TeamInformations.Instance.GetColorFromTeam(1);
		this.m_lineCurrent.Draw3DFlat(0.3f);

		// attacker line
		this.m_lineAttacker = new VectorLine("CapturePointAttacker" + CapturePoint.s_currentIndex, positions, new Material(this.Material), 1.5f, LineType.Continuous);
		this.m_lineAttacker.joins = Joins.Fill;
		this.m_lineAttacker.drawStart      = 0;
		this.m_lineAttacker.drawEnd        = 0;
		this.m_lineAttacker.material.color = TeamInformations.Instance.GetColorFromTeam(TeamInformations.TeamPlayer);
		this.m_lineAttacker.Draw3DFlat(0.3f);
		// Parenting both circles at local zero makes them follow the point and be destroyed along
		// with its GameObject, as happens to LinkedPoint when a boss fight starts.
		this.m_lineAttacker.vectorObject.transform.parent = this.gameObject.transform;
		this.m_lineCurrent.vectorObject.transform.parent = this.gameObject.transform;
		this.m_lineAttacker.vectorObject.transform.localPosition = Vector3.zero;
		this.m_lineCurrent.vectorObject.transform.localPosition = Vector3.zero;

		CapturePoint.s_currentIndex++;

		// Check if we have defined correctly the LinkedPoint
		if(this.LinkedPoint == this)
		{
			Logger.LogError("LinkedPoint error !");
		}

		// Makes the link two-way, so only one point of a pair needs LinkedPoint set in the scene.
		if ( this.LinkedPoint != null )
		{
			this.LinkedPoint.LinkedPoint = this;
		}
	}
	
	/// <summary>
	/// Update Method
	/// </summary>
	void Update()
	{
		// Checked before base.Update, so a disabled or vanished point neither refreshes its unit
		// list nor changes its progress.
		if(!this.Enabled || m_isDisappeared)
		{
			return;
		}

		base.Update();

		// Holder at the start of the frame; it chooses which loop to restore if capturing stops
		// this frame.
		int savedTeam = this.m_currentTeam;
		this.m_captureState = CaptureState.Nothing;

		int teamCapturing = 0;
		// Any single enemy unit is enough to capture, and the last enemy in the list decides
		// teamCapturing.
		for (int i = 0 ; i < m_unitsInTrigger.Count ; i++)
		{
			Unit unit = m_unitsInTrigger[i];
			if(TeamInformations.Instance.IsEnemyTeam(unit.Team, this.m_currentTeam))
			{
				teamCapturing      = unit.Team;
				this.m_captureState = CaptureState.Capturing;
			}
		}

		if(m_captureState == CaptureState.Nothing)
		{
            // Decays only while progress is above a tiny threshold. At 1/5 per second a half-full
            // point (0.5) empties in 2.5 seconds; in the tutorial scene, at 1/3 per second, it
            // takes 1.5 seconds.
            if (System.Math.Abs(m_capturePercent) > 0.0000001f)
            {
                if (Application.loadedLevelName == "scene_tuto_micro")
                {
                    m_capturePercent -= Time.deltaTime / 3;
                }
                else
                {
                    m_capturePercent -= Time.deltaTime / 5;
                }

                // Clamping at 0 keeps the arc index from going negative and stops both capture
                // loops once the point has fully recovered.
                if (m_capturePercent <= 0)
                {
                    m_capturePercent = 0;
                    AudioController.Stop("Gui_CaptureCamp_Lp");
                    AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
                }
                this.UpdateCapturePercent();
            }

            if (Application.loadedLevelName == "scene_tuto_micro" && System.Math.Abs(m_capturePercent) < 0.0001f)
            {
                AudioController.Stop("Gui_CaptureCamp_Lp");
            }
		}
		else
		{
            // A full capture takes 5 seconds of continuous enemy presence, or 3 in the tutorial
            // scene. Any frame without an enemy falls into the decay branch instead.
            if (Application.loadedLevelName == "scene_tuto_micro")
            {
                m_capturePercent += Time.deltaTime / 3;
            }
            else
            {
                m_capturePercent += Time.deltaTime / 5;
            }

			if(m_capturePercent >= 1)
			{
				// Already capture the point or get best by someone..
				this.Capture(teamCapturing);
				// Capture disables the point on a game over. Returning here skips the audio
				// transitions and the state save below.
				if(!Enabled)
				{
					// We end the game
                    this.UpdateCapturePercent();
					return;
				}
			}
			else
			{
                // Starts a loop only on the frame capturing begins; which loop plays depends on
                // whether team 0 is the capturer.
                if (m_lastCaptureState == CaptureState.Nothing && m_captureState == CaptureState.Capturing)
				{
                    if (teamCapturing == 0)
                    {
                        AudioController.Play("Gui_CaptureCamp_Lp");
                    }
                    else
                    {
                        AudioController.Play("Gui_CaptureCamp_Reverse_Lp");
                    }
				}
			}
			this.UpdateCapturePercent();
		}

		// When capturing stops and the frame began with a holder other than team 0, the forward
		// loop stops and the reverse loop plays while progress remains. With team 0 holding, the
		// forward loop plays and the reverse loop stops.
		if(m_lastCaptureState == CaptureState.Capturing && m_captureState == CaptureState.Nothing)
		{
            if (savedTeam != 0)
            {
                AudioController.Stop("Gui_CaptureCamp_Lp");
                if (m_capturePercent > 0)
                {
                    AudioController.Play("Gui_CaptureCamp_Reverse_Lp");
                }
            }
            else
            {
                AudioController.Play("Gui_CaptureCamp_Lp");
                AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
            }
		}

		m_lastCaptureState  = m_captureState;
	}

	/// <summary>
	/// Hands the point to capturingTeam and resets progress. For the player team it plays music,
	/// applies ColorWar support bonuses, records the capture start, becomes CurrentPoint and starts
	/// accepting enemies. It then either destroys LinkedPoint and starts the boss sequence (during
	/// a boss fight, after at least one earlier EndCapture) or runs Execute. Any other team,
	/// outside the tutorial scene, gets a recorded game over with the camera forced onto the point;
	/// inside the tutorial only the team, progress and colours change.
	/// </summary>
	private void Capture(int capturingTeam)
	{
		if(capturingTeam == TeamInformations.TeamPlayer)
		{
			AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
			MusicsManager.Instance.PlaySecondaryMusic();
			AudioController.Play("Mus_Jingle_CampDefense");

			if(ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PointCapturedInvincibility))
			{
				PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.Invincibility, GlobalsVariables.ColorWarInvincibilityDuration, PowerUpsManager.PowerUpsType.Invincibility, false);
			}

			if(ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.PointCapturedPowerUp))
			{
				// Spawns a bonus power-up only when none is already dropped.
				if(!PowerUpsManager.Instance.DroppedPowerUp)
				{
					ClassicGameplay.Instance.SpawnPowerUp(this.transform.position, false);
				}
			}

			GameHistoriesManager.Instance.AddCapturePointStart(capturingTeam);

			CurrentPoint = this;
			this.m_acceptEnnemies = true;
		}

		this.m_capturePercent = 0;
		this.m_captureState   = CaptureState.Nothing;
		int oldTeam = this.m_currentTeam;
		this.m_currentTeam    = capturingTeam;
		// The holder's arc flashes white, then lerps to the new holder's colour over 0.2 seconds.
		this.m_lineCurrent.material.color = new Color(1f, 1f, 1f, 1f);
		Animable.AddAnimation(this.m_lineCurrent.vectorObject, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(this.m_currentTeam), 0.2f));
		// A later retake attempt shows its progress in the former holder's colour.
		this.m_lineAttacker.material.color = TeamInformations.Instance.GetColorFromTeam(oldTeam);

		// Requires the first child to be the logo object with a renderer.
		GameObject logo = this.transform.GetChild(0).gameObject;
		AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
		if(capturingTeam == TeamInformations.TeamPlayer)
		{
			logo.renderer.material.SetTexture("_MainTex", TeamInformations.Instance.Logos[TeamInformations.TeamPlayer]);
			logo.renderer.material.color = new Color(1f, 1f, 1f, 1f);
			Animable.AddAnimation(logo, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(TeamInformations.TeamPlayer), 0.2f));

			if(s_currentCaptureIndex > 0 && ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
			{
				// Boss
				if(LinkedPoint != null)
				{
					GameObject.Destroy(LinkedPoint.gameObject);
				}
				// Runs the coroutine on NetworkWrapper.Instance, so it belongs to that object
				// rather than to this point.
				NetworkWrapper.Instance.StartCoroutine(StartBoss());
			}
			else
			{
                this.Execute();
			}
		}
		else
		{
			if(Application.loadedLevelName != "scene_tuto_micro")
			{
                logo.renderer.material.SetTexture("_MainTex", TeamInformations.Instance.Logos[1]);
				logo.renderer.material.color = new Color(1f, 1f, 1f, 1f);
				Animable.AddAnimation(logo, new AnimationLerpColor(TeamInformations.Instance.GetColorFromTeam(1), 0.2f));
				AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
				AudioController.Stop("Gui_CaptureCamp_Lp");

				GameHistoriesManager.Instance.AddGameOverCapture();

				UI.Instance.CameraForcedPosition = this.transform.position;
				ClassicGameplay.Instance.GameOver();
				this.Enabled = false;
			}
		}
	}

	/// <summary>
	/// Moves every team 0 squad to the point and waits 1.5 seconds. It then sends away soldiers
	/// beyond BossMaxSoldier: with a limit of 10 and 14 soldiers, the 11th to 14th get
	/// GoOutOfScreen and a 3.5 speed boost. Afterwards it spawns BossZone, zooms the camera out to
	/// 30, updates player information, records the fight start, runs the BossMode script on a new
	/// GameObject and hides the point.
	/// </summary>
	IEnumerator StartBoss()
	{
        // Fallback délais
        foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
        {
            SoldiersManager.Instance.MoveSquad(squad, this.transform.position);
        }

		yield return new WaitForSeconds(1.5f);

		int count = 0;
		int teamSoldierCount = SoldiersManager.Instance.GetTeamSoldierCount(TeamInformations.TeamPlayer);
		// Soldiers are counted squad by squad in list order, so the earliest ones found are the
		// ones that stay.
		foreach(Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			foreach(Unit unit in squad.Units)
			{
				Soldier soldier = unit as Soldier;
				if(soldier != null)
				{
					count++;
					if(count > ClassicGameplay.Instance.BossMaxSoldier)
					{
						soldier.GoOutOfScreen = true;
						soldier.m_speedBoost  = 3.5f;
					}
				}
			}
		}

		// Zone du boss
		GameObject bossZone = Resources.Load("BossZone") as GameObject;
        var go = GameObject.Instantiate(bossZone, this.transform.position, Quaternion.identity) as GameObject;
		go.name = "BossZone";

		// Dezoom la caméra
		UI.Instance.FadeCamSize(30);

		TeamInformations.Instance.SetPlayerIndexInfos(2, 5);
		SoldiersManager.Instance.UpdatePlayerInformations();

		GameHistoriesManager.Instance.StartBossFight();
		
		ScriptBehavior behavior = new GameObject().AddComponent<ScriptBehavior>();
		
		ScriptAsset testScript = ScriptAssetsManager.GetScript("BossMode");
		behavior.Initialize(testScript, 0.05f);
		behavior.BehaviorTreeName = "BossMode";
		
		// The script runs with no owner, because the boss sequence is not tied to this trigger.
		behavior.Execute(null);

		// Disparaitre la capture point
		this.Disappear();
	}

	/// <summary>
	/// Update Capture pourcent
	/// </summary>
	private void UpdateCapturePercent()
	{
		// Line
		int value = (int)(m_capturePercent * CircleSize);
		// Progress 0.25 gives segment 9, so the holder's arc covers 9 to 36 and the attacker arc 0
		// to 9. Truncation means any progress below 1/36 shows no attacker arc at all.
		this.m_lineCurrent.drawStart = value;
		this.m_lineCurrent.drawEnd   = CapturePoint.CircleSize;
		this.m_lineCurrent.Draw3DFlat(0.3f);

		this.m_lineAttacker.drawStart      = 0;
		this.m_lineAttacker.drawEnd        = value;
		this.m_lineAttacker.Draw3DFlat(0.3f);
	}

	/// <summary>
	/// Recolours both arcs to the colour of ColorSelector.SelectedColorIndex; ownership, progress
	/// and state are left unchanged.
	/// </summary>
	public void ForceCapture()
	{
		this.m_lineCurrent.material.color = ColorTool.GetColorFromIndex(ColorSelector.SelectedColorIndex);
		this.m_lineAttacker.material.color = ColorTool.GetColorFromIndex(ColorSelector.SelectedColorIndex);
	}
	
	/// <summary>
	/// Finishes a point by disabling it, drawing the holder's arc full again, recording the end and
	/// hiding it together with LinkedPoint. It plays the next-phase jingle only for the first
	/// point, restores normal music, may start pillaging and advances the capture count. For
	/// players below level 5 it also pauses every squad and declares victory.
	/// </summary>
	public void EndCapture()
	{
		this.Enabled       = false;
		this.m_capturePercent = 0;
		this.UpdateCapturePercent();

		GameHistoriesManager.Instance.AddCapturePointEnd(TeamInformations.TeamPlayer);

		// Disparaitre la capture point
		this.Disappear();
		if(LinkedPoint != null)
		{
			LinkedPoint.Disappear();
		}
		
		// Tested before the increment below, so the jingle plays only when the first point ends.
		if(s_currentCaptureIndex == 0)
		{
			AudioController.Play("Mus_Jingle_NextPhase");
		}
		
		MusicsManager.Instance.PlayNormalMusic(String.Empty, false);
		
		// Pillage des pièces
		bool isPillagePossible = GameTools.Player != null && LevelAttack.PlayerToAttack != null && (GameTools.Player.ID != LevelAttack.PlayerToAttack.ID);
		// Pillaging happens only when the local player is attacking a different player.
		if(isPillagePossible)
		{
			// Passes the count before the increment, so SpawnPieces sees 0 for the first point.
			StartCoroutine(this.SpawnPieces(CapturePoint.s_currentCaptureIndex));
		}
		
		s_currentCaptureIndex++;

		if (GameTools.Player != null && GameTools.Player.Level < 5)
		{
			foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
			{
				squad.Paused = true;
			}

			foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
			{
				squad.Paused = true;
			}

			ClassicGameplay.Instance.SetVictory();
		}
	}

	/// <summary>
	/// Marks the point as vanished so Update stops, and silences both capture loops. The holder's
	/// arc fades to transparent over 0.8 seconds while scaling to 1.3 times its size, with two
	/// extra curve keys shaping the growth.
	/// </summary>
	public void Disappear()
	{
		this.m_isDisappeared = true;
		AudioController.Stop("Gui_CaptureCamp_Reverse_Lp");
		AudioController.Stop("Gui_CaptureCamp_Lp");
		Animable.AddAnimation(this.m_lineCurrent.vectorObject, new AnimationLerpColor(new Color(1f, 1f, 1f, 0f), 0.8f));
		TweenScale tween = TweenScale.Begin(this.m_lineCurrent.vectorObject, 0.8f, this.m_lineCurrent.vectorObject.transform.localScale * 1.3f);
		tween.animationCurve.AddKey(0.3f, 0.5f);
		tween.animationCurve.AddKey(0.8f, 0.9f);
	}


	/// <summary>
	/// Spawn Pieces
	/// </summary>
	IEnumerator SpawnPieces(int currentCaptureIndex)
	{
		// Short delay before the first piece appears.
		yield return new WaitForSeconds(0.5f);

		// Sent with the pillage request: 0 for the first point, 1 for any later one.
		int pilageBaseJaune;
		if(currentCaptureIndex == 0)
		{
			pilageBaseJaune = 0;
		}
		else
		{
			pilageBaseJaune = 1;
		}

		// The first point uses PiecesCircle1 and later points use PiecesCircle2. A count of 0
		// skips the sound and spawning, but the pillage request is still sent.
		int count = CommonLoader.PiecesCircle1;
		if(currentCaptureIndex > 0)
		{
			count = CommonLoader.PiecesCircle2;
		}
		
        if (count > 0)
        {
            AudioController.Play("Gui_Pickup_GoldCoins_Apparition_Lp");
        }
		
		// Spawns one piece every 0.1 seconds, so 20 pieces take about 2 seconds. While gameplay is
		// paused the sound stops and spawning waits frame by frame, then both resume.
		for(int i = 0; i < count; i++)
		{
			if(ClassicGameplay.Instance.GameplayPaused)
			{
				AudioController.Stop("Gui_Pickup_GoldCoins_Apparition_Lp");
				yield return new WaitForSeconds(0.1f);
				while(ClassicGameplay.Instance.GameplayPaused)
				{
					yield return null;
				}
				AudioController.Play("Gui_Pickup_GoldCoins_Apparition_Lp");
			}

			ClassicGameplay.Instance.SpawnPieces(this.gameObject.transform.position, true, "Spawn");
			yield return new WaitForSeconds(0.1f);
		}

		// The MorePillaging bonus adds a second batch of the same size 0.6 seconds later; the flag
		// sent to the server stays the same.
		if(ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.MorePillaging)
		{
			yield return new WaitForSeconds(0.6f);
			for(int i = 0; i < count; i++)
			{
				if(ClassicGameplay.Instance.GameplayPaused)
				{
					AudioController.Stop("Gui_Pickup_GoldCoins_Apparition_Lp");
					yield return new WaitForSeconds(0.1f);
					while(ClassicGameplay.Instance.GameplayPaused)
					{
						yield return null;
					}
					AudioController.Play("Gui_Pickup_GoldCoins_Apparition_Lp");
				}

				ClassicGameplay.Instance.SpawnPieces(this.gameObject.transform.position, true, "Spawn");
				yield return new WaitForSeconds(0.1f);
			}
		}

        // The request goes to the server only after all pieces have been shown.
        if (LevelAttack.PlayerToAttack != null)
        {
            NetworkWrapper.Instance.PillagePieces(LevelAttack.PlayerToAttack.ID,
                                                  CommonLoader.TerritoryID,
                                                  pilageBaseJaune);
        }

		yield return new WaitForSeconds(0.1f);
		AudioController.Stop("Gui_Pickup_GoldCoins_Apparition_Lp");
	}

	//-------------------------------------------
	// Debug
	//-------------------------------------------
	//

    public void SetColorCurrentLine(Color color)
    {
        // Sets the colour on the line object's renderer material, leaving m_lineCurrent.material
        // untouched.
        m_lineCurrent.vectorObject.renderer.material.color = color;
    }

	//-------------------------------------------
	// Enumerations
	//-------------------------------------------
	//
	private enum CaptureState
	{
		/// <summary>
		/// Nothing means no enemy unit is in the zone this frame; Capturing means at least one is.
		/// </summary>
		Nothing    = 0,
		Capturing  = 1
	}
}
