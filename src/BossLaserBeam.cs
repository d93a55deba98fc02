/*
 * Drives one boss laser. Each frame Update advances a phase timer and, depending on UpgradeType,
 * moves the transform along one of four sweep patterns aimed at the nearest squad in
 * SoldiersManager group 0. ShootAt then damages units near that point. LateUpdate redraws a
 * Vectrosity line and its shadow from a raised anchor above TowerPosition to the beam, fading the
 * sprites in or out. While the state is ATTACK, positions also feed a spawned BossLaserGroundLines
 * trail. m_targetPosition at Vector3.zero means no sweep is running. Kill starts a one-second fade
 * that ends in destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Vectrosity;

public class BossLaserBeam : MonoBehaviour {

	/// <summary>
	/// Length of the fade in seconds. LateUpdate divides the fade timer by it to get the sprites'
	/// alpha, so 0.5 s into a fade-in gives alpha 0.5.
	/// </summary>
	private const float m_fadeDuration = 1f;
    public float LaserMinRange;
    public float LaserMaxRange;
    public float LaserToTargetSpeed = 2f;
    public int DirectDamage = 1000;
    public Vector3 TowerPosition;
    public Material aim_Mat;
    public Material aim_Mat_Shadow;
    public float squareSize = 10.0f;
    /// <summary>
    /// Raises the line anchor by 2.5 units per step. In the A and B patterns it also picks which
    /// side a beam starts on, so paired beams use 0 and 1.
    /// </summary>
    public int LazerIndex;
    public exSprite Center;
    public exSprite Frame;
    public bool InitTowardsPlayer = false;

    public GameObject GroundLinePrefab;
    public ParticleSystem GroundDamageFX;
    public Material FXMaterial;
    /// <summary>
    /// Selects the sweep pattern Update runs: None, UpgradeA, UpgradeB or UpgradeC.
    /// </summary>
    public BossMonoBehavior.BossPartCannonType UpgradeType;

    //Common
    [Header("Common")]
    public float StartDelayTimer = 0.75f;
    public float DrawTime = 0.5f;
    public float EndDrawTime = 0.5f;
    public float StartDistanceToTarget = 15f;
    public float LazerMoveSpeed = 2.0f;

    //Upgrade A
    [Header("UpgradeA")]
    public float DrawTimeA = 0.75f;
    public float SinusWidthA = 3f;
    public float LazerMoveSpeedA = 1.5f;

    //Upgrade B
    [Header("UpgradeB")]
    public float DrawTimeB = 0.75f;
    public float LazerMoveSpeedB = 2f;
    public float StartDistanceToTargetB = 20f;

    //Upgrade C
    [Header("UpgradeC")]
    public float LazerMoveSpeedC = 0.3f;

    private Vector3 m_lastAim = Vector3.zero;
    private Vector3 m_lastDirection = Vector3.zero;
    private BossLaserGroundLines m_groundLine;
    private bool m_isFXPlaying;
    private AudioObject m_audio;

    private enum LaserState { ATTACK, COOLDOWN }
    /// <summary>
    /// ATTACK while a sweep is running. COOLDOWN makes the line segments transparent, stops feeding
    /// the ground trail and, in the C pattern, stops movement.
    /// </summary>
    private LaserState m_state;
    /// <summary>
    /// Unit chosen by StartAttack; ShootAt leaves it out of the death count it reports.
    /// </summary>
    private Unit m_target;
    /// <summary>
    /// Time since the current sweep phase began. The None, A and B patterns compare it with
    /// StartDelayTimer and the draw times, and UpdateLine uses it to scroll the line points.
    /// </summary>
    private float m_curentTimer;
    private GameObject AimCursor;
	private bool m_killing;
    private bool m_killed;
	private VectorLine m_line;
    private VectorLine m_lineShadow;
    /// <summary>
    /// Per-point heights passed to Draw3DFlat; UpdateLine fills them with each point's y.
    /// </summary>
    private float[] heights;
    private float m_fadeTimer;
    /// <summary>
    /// Distance from the tower of the C pattern's zig-zag base point; it shrinks over time.
    /// </summary>
    private float m_initialDistance;
    /// <summary>
    /// Ground point the current sweep aims at. Vector3.zero means none, so a target exactly at the
    /// origin is treated as no target.
    /// </summary>
    private Vector3 m_targetPosition;
    private float m_refreshLineTimer;

    void Start () 
	{
	    m_curentTimer = 0f;
	    // The first child is used as the aim cursor, so the prefab needs one.
	    AimCursor = transform.GetChild(0).gameObject;
        Center.color = GameTools.EnemyColor;
        FXMaterial.SetColor("_EmisColor", GameTools.EnemyColor);
        m_fadeTimer = 0f;	
	}

    public delegate void OnShotAction();

    [HideInInspector]
    public OnShotAction OnShoot;

    /// <summary>
    /// Color of the player being attacked, or the color at index 0 when there is none.
    /// </summary>
    private static Color GetOtherColor() {
        return LevelAttack.PlayerToAttack == null ? ColorTool.GetColorFromIndex(0) : LevelAttack.PlayerToAttack.Color;
    }

    /// <summary>
    /// Builds the line from 5 units above the tower to the beam. LateUpdate later moves the anchor
    /// to 5 + 2.5 * LazerIndex.
    /// </summary>
    void CreateLines()
    {
        Vector3[] array = new Vector3[]
        {
            TowerPosition + new Vector3(0f,5f, 0f),
            transform.position
        };
        CreateLine(TowerPosition + new Vector3(0f, 5f, 0), transform.position, array);
    }

	/// <summary>
	/// Runs after every Update, so the line follows the beam's final position for the frame.
	/// </summary>
	void LateUpdate ()
	{
        // Nothing is drawn until a movement pattern has created the line, and nothing after
        // InternalKill.
        if (m_line == null || m_killed)
        {
            return;
        }        

		// Counts up to m_fadeDuration while alive and down toward zero once Kill has set
		// m_killing, clamped to that range.
		m_fadeTimer = Mathf.Clamp(m_fadeTimer + Time.deltaTime * (m_killing ? -1 : 1), 0f, m_fadeDuration);
        Center.color = new Color(Center.color.r, Center.color.g, Center.color.b, m_fadeTimer / m_fadeDuration);
        Frame.color = new Color(Frame.color.r, Frame.color.g, Frame.color.b, m_fadeTimer / m_fadeDuration);

		AimCursor.SetActive(true);
        m_line.active = true;
        m_lineShadow.active = true;

        // The anchor height steps by 2.5 per index, so beams with different LazerIndex values
        // start at different heights; index 1 gives 7.5 units above TowerPosition.
        Vector3[] array = new Vector3[]
        {
            TowerPosition + new Vector3(0f,5f + 2.5f*LazerIndex, 0f),
            transform.position
        };

        CreateLine(array[0], array[1], array);
        m_line.Draw3DFlat(heights);
        m_lineShadow.Draw3DFlat(0.3f);
		// The object is destroyed only once the fade-out reaches zero, one second after Kill.
		if (m_killing && m_fadeTimer <= 0f) 
		{
			InternalKill();
		}        
	}

    void CreateLine(Vector3 newpos, Vector3 end, Vector3[] vec)
    {
        // A zero range would give no points, so nothing is created and LateUpdate keeps skipping.
        if (LaserMaxRange == 0f)
        {
            return;
        }
        if (m_line == null) 
        {
            // One point per squareSize of range, truncated: a range of 100 with squareSize 10
            // gives 10 points and 9 segment colors.
            int numPoints = (int)(LaserMaxRange / squareSize);
            Vector3[] lineArray = new Vector3[numPoints];
            heights = new float[numPoints];

            Color[] colors = new Color[numPoints - 1]; 

            Vector3 dir = (end - newpos).normalized;
            for (int j = 0; j < numPoints; j++)
            {
                if (j < 1.0f && j > 0.0f)
                {
                    heights[j] = 0.3f;
                    lineArray[j] = newpos + dir * j * squareSize;
                }
            }

            // Line and shadow are built from the same point array; UpdateLine later assigns the
            // line's points to the shadow as well.
            m_line = new VectorLine("DashedWhiteLine", lineArray, colors, aim_Mat, 2f, LineType.Continuous);
            m_lineShadow = new VectorLine("DashedWhiteLine", lineArray, colors, aim_Mat_Shadow, 0.5f, LineType.Continuous);
            UpdateLine(newpos, end);

        }
        else
        {
            UpdateLine(newpos, end);

        }
    }

    /// <summary>
    /// Spreads the points along the ray from newpos toward a point LaserMaxRange away and scrolls
    /// them with the phase timer. It then makes segments white only while a sweep is live.
    /// </summary>
    void UpdateLine(Vector3 newpos, Vector3 end)
    {
        m_refreshLineTimer -= Time.deltaTime;
        heights = new float[m_line.points3.Length];

        Vector3 intersection = newpos + (end - newpos).normalized * LaserMaxRange;

        Color[] arrayColors = new Color[m_line.points3.Length - 1];
        Color[] arrayColorsShadow = new Color[m_line.points3.Length - 1];

        // Scroll rate in points per second; squareSize 10 gives 20.
        float modulationspeed = 200 / squareSize;

        for (int j = 0; j < m_line.points3.Length; j++)
        {
            // Example with 10 points, squareSize 10, range 100 and timer 0.6: point 0 gets 0 + 12
            // - 10 = 2. The modulo by 100/2 - 10 = 40 keeps it at 2, placing it 20 units from the
            // anchor. C# % keeps the sign, so negative values stay negative and are hidden below.
            float distance = j + (m_curentTimer * modulationspeed) - m_line.points3.Length;
            distance %= ((newpos - intersection).magnitude / 2 - squareSize);
            
            // Holds the point's previous y just long enough for the burn check below.
            heights[j] = m_line.points3[j].y;
            m_line.points3[j] = newpos + (intersection - newpos).normalized * distance * squareSize;
            float fardist = (newpos - end).magnitude;
            float pixeldist = fardist - (newpos - m_line.points3[j]).magnitude;


            if (j < arrayColors.Length)
            {
                arrayColors[j] = new Color(0f, 0f, 0f, 0f);
                arrayColorsShadow[j] = new Color(0f, 0f, 0f, 0f);
            }

            // A point that was below ground on the previous pass starts the burn effect and sound,
            // unless cooling down or dying. PlayFX ignores repeated starts.
            if (heights[j] < 0 && m_state != LaserState.COOLDOWN && !m_killing)
            {
                PlayFX(true);
            }

            heights[j] = m_line.points3[j].y;
            // These keep their transparent color: points less than one square before the beam's
            // end or beyond it, points at negative distance, and every point while the timer is
            // zero.
            if (pixeldist < squareSize || distance < 0 || m_curentTimer == 0) continue;

            // Alpha is 1 only during an active sweep with a target; otherwise the segments stay
            // fully transparent.
            float distanceToEnd = m_state == LaserState.COOLDOWN || (m_targetPosition == Vector3.zero) || m_killing || m_killed ? 0 : 1;

            if (j < arrayColors.Length)
            {
                arrayColors[j] = Color.white;
                arrayColors[j].a = distanceToEnd;

                // The shadow uses a quarter of the line's alpha.
                arrayColorsShadow[j] = new Color(0, 0, 0, distanceToEnd / 4);
            }
        }

        m_line.SetColors(arrayColors);
        m_lineShadow.SetColors(arrayColorsShadow);
        m_refreshLineTimer = 0.05f;
        m_lineShadow.points3 = m_line.points3;
    }

	/// <summary>
	/// Update stops entirely once Kill has been called, freezing the beam during its fade-out.
	/// </summary>
	void Update () 
	{
	    if (m_killing)
	    {
	        return;
	    }

        m_curentTimer += Time.deltaTime;

        if (UpgradeType == BossMonoBehavior.BossPartCannonType.None)
        {
            UpdateLineRay();
        }
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeA)
        {
            UpdateSinusLineRay();
        }
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeB)
        {
            UpdateLineDuo();
        }
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeC)
        {
            UpdateFollowSinus();
        }

        // The trail is created on the first ATTACK frame and receives positions from the next
        // frame on. Dropping the reference in cooldown leaves the old trail to fade and destroy
        // itself, and the next sweep creates a new one.
        if (m_state == LaserState.ATTACK)
        {
            if (m_groundLine == null)
            {
                var go = Instantiate(GroundLinePrefab) as GameObject;
                m_groundLine = go.GetComponent<BossLaserGroundLines>();

            }
            else
            {
                m_groundLine.AddPoint(transform.position);
            }
        }
        else
        {
            m_groundLine = null;
        }
	}

    /// <summary>
    /// m_isFXPlaying makes repeated calls with the same value do nothing, so the loop sound and
    /// particles start and stop once per change.
    /// </summary>
    public void PlayFX(bool play)
    {
        if (play == m_isFXPlaying)
        {
            return;
        }
        if (play)
        {
            m_audio = AudioController.Play("Fight_Boss_Laser_Burn_Lp");
            GroundDamageFX.Play();
        }
        else
        {
            if (m_audio != null)
            {
                AudioController.Stop("Fight_Boss_Laser_Burn_Lp");
            }
            GroundDamageFX.Stop();
        }
        m_isFXPlaying = play;
    }

    /// <summary>
    /// Straight sweep that starts StartDistanceToTarget short of the nearest squad, on the
    /// tower-to-target line, and moves toward it during the draw window.
    /// </summary>
    void UpdateLineRay()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        // With no sweep running, this picks the squad whose center of mass is horizontally closest
        // to the tower. With no squads the target stays zero and the search repeats next frame.
        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;
            Vector3 towerPos = TowerPosition;
            List<Squad> enemySoldierSquads = SoldiersManager.Instance.GetSquads(0);
            float minDistanceSq = float.MaxValue;
            Squad target = null;
            foreach (Squad enemySquad in enemySoldierSquads)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(towerPos, enemySquad.CenterOfMass);
                if (distance < minDistanceSq)
                {
                    minDistanceSq = distance;
                    target = enemySquad;
                }
            }

            if (target != null)
            {
                m_targetPosition = target.CenterOfMass;
            }

            LaserToTargetSpeed = LazerMoveSpeed;
            // Example: a target 40 units from the tower with the default 15 puts the start 25
            // units out, on the ground.
            Vector3 startPosition = m_targetPosition - (m_targetPosition - TowerPosition).normalized * StartDistanceToTarget;
            startPosition.y = 0;
            transform.position = startPosition;
        }

        Vector3 dir = m_targetPosition - TowerPosition;
        dir.y = 0;
        dir.Normalize();
        // Moves LaserToTargetSpeed units per frame, not per second, between StartDelayTimer and
        // StartDelayTimer + DrawTime. With the defaults that is from 0.75 s to 1.25 s.
        if (m_curentTimer > StartDelayTimer && m_curentTimer < StartDelayTimer + DrawTime)
        {
            transform.position += dir * LaserToTargetSpeed;
        }

        // The sweep ends after the end hold, at 1.75 s with defaults. Zeroing the target makes the
        // next call pick a new one and set ATTACK again, so this COOLDOWN lasts only until then.
        if (m_curentTimer > StartDelayTimer + DrawTime + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }

    /// <summary>
    /// Paired sweep: beams 0 and 1 start StartDistanceToTargetB on opposite sides of the target,
    /// across the tower-to-target line. Both then move toward and past the target along that cross
    /// direction.
    /// </summary>
    void UpdateLineDuo()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;
            m_curentTimer = 0f;
            Vector3 towerPos = TowerPosition;
            List<Squad> enemySoldierSquads = SoldiersManager.Instance.GetSquads(0);
            float minDistanceSq = float.MaxValue;
            Squad target = null;
            foreach (Squad enemySquad in enemySoldierSquads)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(towerPos, enemySquad.CenterOfMass);
                if (distance < minDistanceSq)
                {
                    minDistanceSq = distance;
                    target = enemySquad;
                }
            }

            if (target != null)
            {
                m_targetPosition = target.CenterOfMass;
            }

            LaserToTargetSpeed = LazerMoveSpeedB;
            if (LazerIndex == 0)
            {
                // (-z, 0, x) is the horizontal perpendicular; index 0 starts on its negative side.
                Vector3 vectorperp = m_targetPosition - TowerPosition;
                vectorperp = new Vector3(-vectorperp.z, 0, (m_targetPosition - TowerPosition).x);
                Vector3 startPosition = m_targetPosition - vectorperp.normalized * StartDistanceToTargetB;
                startPosition.y = 0;
                transform.position = startPosition;
            }
            else
            {
                Vector3 vectorperp = m_targetPosition - TowerPosition;
                vectorperp = new Vector3(-vectorperp.z, 0, (m_targetPosition - TowerPosition).x);
                Vector3 startPosition = m_targetPosition + vectorperp.normalized * StartDistanceToTargetB;
                startPosition.y = 0;
                transform.position = startPosition;
            }

        }

        Vector3 dir = m_targetPosition - TowerPosition;
        dir.y = 0;
        dir.Normalize();
        // This perpendicular points opposite to vectorperp, so subtracting it moves beam 0 toward
        // the target and adding it moves beam 1 toward it too.
        Vector3 orthogonalDir = new Vector3(dir.z, 0, -dir.x);

        if (m_curentTimer > StartDelayTimer && m_curentTimer < StartDelayTimer + DrawTimeB)
        {
            if (LazerIndex == 0)
            {
                transform.position -= orthogonalDir * LaserToTargetSpeed;
            }
            else
            {
                transform.position += orthogonalDir * LaserToTargetSpeed;

            }

        }

        if (m_curentTimer > StartDelayTimer + DrawTimeB + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }

    /// <summary>
    /// Wave sweep that advances from 20 units short of the target while swinging from side to side.
    /// </summary>
    void UpdateSinusLineRay()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;
            m_curentTimer = 0f;
            Vector3 towerPos = TowerPosition;
            List<Squad> enemySoldierSquads = SoldiersManager.Instance.GetSquads(0);
            float minDistanceSq = float.MaxValue;
            Squad target = null;
            foreach (Squad enemySquad in enemySoldierSquads)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(towerPos, enemySquad.CenterOfMass);
                if (distance < minDistanceSq)
                {
                    minDistanceSq = distance;
                    target = enemySquad;
                }
            }

            if (target != null)
            {
                m_targetPosition = target.CenterOfMass;
            }
            LaserToTargetSpeed = LazerMoveSpeedA;

            Vector3 dir = (m_targetPosition - TowerPosition).normalized;
            Vector3 orthogonalDir = new Vector3(dir.z, 0, -dir.x);

            Vector3 startPosition = m_targetPosition - dir * 20;
            startPosition.y = 0;
            // SinusWidthA * (LazerIndex - 0.5) gives -1.5 for index 0 and +1.5 for index 1 with
            // the default width, so paired beams mirror each other.
            startPosition += orthogonalDir * SinusWidthA * (LazerIndex - 0.5f);
            transform.position = startPosition;
        }

        Vector3 dir2 = m_targetPosition - TowerPosition;
        dir2.y = 0;
        dir2.Normalize();
        Vector3 orthogonalDir2 = new Vector3(dir2.z, 0, -dir2.x);

        if (m_curentTimer > StartDelayTimer && m_curentTimer < StartDelayTimer + DrawTimeA)
        {
            int sinusPeriodNb = 2;
            // Forward progress is elapsed draw time times LaserToTargetSpeed, 1.5 units per second
            // by default. The side offset follows a cosine with two cycles per second: at 0.25 s
            // cos is about -1, so index 0 sits 1.5 units on the positive side.
            Vector3 newPos = m_targetPosition + dir2 * (-20 + ((m_curentTimer - StartDelayTimer) * LaserToTargetSpeed)) + orthogonalDir2 * SinusWidthA * (LazerIndex - 0.5f) * Mathf.Cos((m_curentTimer - StartDelayTimer) * 6.28f * sinusPeriodNb);
            transform.position = newPos;
        }

        if (m_curentTimer > StartDelayTimer + DrawTimeA + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }

    /// <summary>
    /// Zig-zag pattern that steers the beam from beyond the nearest squad back toward the tower.
    /// Within 30 units of the tower it enters COOLDOWN, which this method never leaves on its own.
    /// </summary>
    void UpdateFollowSinus()
    {
        if (m_state == LaserState.COOLDOWN)
        {
            return;
        }

        List<Unit> soldiersInRange = FindTarget();
        LaserToTargetSpeed = LazerMoveSpeedC;
        if (m_line == null)
        {
            CreateLines();
        }

        // Before the first move FindTarget returns no units, so the timer is reset every frame.
        if (soldiersInRange.Count == 0)
        {
            StopAttack();
        }

        // StartAttack only picks m_target; m_targetPosition is set by MoveSinusToPosition.
        if (m_targetPosition == Vector3.zero)
        {
            StartAttack(soldiersInRange);
        }

        Vector3 towerPos = TowerPosition;
        towerPos.y = 0f;
        List<Squad> enemySoldierSquads = SoldiersManager.Instance.GetSquads(0);
        float minDistanceSq = float.MaxValue;
        Squad target = null;
        foreach (Squad enemySquad in enemySoldierSquads)
        {
            float distance = GenericTool.GetDistanceWithoutYSq(towerPos, enemySquad.CenterOfMass);
            if (distance < minDistanceSq)
            {
                minDistanceSq = distance;
                target = enemySquad;
            }
        }

        if (target != null)
        {
            // Steers by the first unit of the horizontally closest squad.
            Vector3 position = target.FirstUnit.Position;
            MoveSinusToPosition(position);
        }
        ShootAt(transform.position);


        Vector3 distanceFromTower = TowerPosition - transform.position;
        distanceFromTower.y =0;
        // With no target set yet the state stays ATTACK.
        if (distanceFromTower.magnitude < 30 && m_targetPosition != Vector3.zero)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
        }
        else
        {
            m_state = LaserState.ATTACK;
        }


    }

    /// <summary>
    /// The first call sets a base point 30 units beyond the aim, on the tower-to-aim ray, and
    /// places the beam 30 units to its side. Later calls alternate between easing toward the
    /// current target and moving that target 15 units to one side, while the base creeps toward the
    /// tower.
    /// </summary>
    void MoveSinusToPosition(Vector3 aim)
    {
        aim += new Vector3(0.22f, 0, 0.25f);
        Vector3 dir = aim - transform.position;
        Vector3 orthogonalDir = aim - TowerPosition;
        orthogonalDir.y = 0;
        orthogonalDir.Normalize();

        float distance = dir.magnitude;
        if (distance != 0)
        {
            dir.Normalize();
        }

        if (m_targetPosition == Vector3.zero)
        {
            m_initialDistance = (aim - TowerPosition).magnitude + 30;
            m_targetPosition = TowerPosition + m_initialDistance * orthogonalDir - 0 * new Vector3(orthogonalDir.z, 0, -orthogonalDir.x);
            m_targetPosition.y = 0;
            transform.position = m_targetPosition + 30 * new Vector3(orthogonalDir.z, 0, -orthogonalDir.x);
            m_curentTimer = 0f;
        }

        // 2·sin(3t) ranges over [-2, 2]. While its magnitude is at most 1 the beam eases 20% per
        // frame toward the current target; otherwise the target moves to the side given by its
        // sign. At t = 0.5 s the value is about 2.0, so the target is 15 units to the positive
        // side.
        float sinusAmp = Mathf.Sin(m_curentTimer * 3f) * 2f;

        if (Math.Abs(sinusAmp) <= 1)
        {
            transform.position = Vector3.Lerp(transform.position, m_targetPosition, 0.2f);
        }
        else
        {
            Vector3 target = TowerPosition + m_initialDistance * orthogonalDir;
            target.y = 0;
            target += 15 * Mathf.Sign(sinusAmp) * new Vector3(orthogonalDir.z, 0, -orthogonalDir.x);
            m_targetPosition = target;
            // The base distance shrinks by LaserToTargetSpeed per second, 0.3 by default.
            m_initialDistance -= LaserToTargetSpeed * Time.deltaTime;
        }
    }

	/// <summary>
	/// Creates the line once play is running and the beam is inside the viewport plus a 10% margin
	/// on each side.
	/// </summary>
	void CheckOnScreen()
 	{
		if (ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing || m_line != null) 
		{
            return;
        }

        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
		if (pos.x > -0.1f && pos.x < 1.1f && pos.y < 1.1f && pos.y > -0.1f)
		{
			CreateLines();
		}
	}

    /// <summary>
    /// Gives the unit a fresh push of PushBaseForce along direction, lasting time and marked as a
    /// superior hit.
    /// </summary>
    private void PushMercenary(Unit target, Vector3 direction, float time)
    {
        target.PushForce = new PushUnit();
        float initialPower = target.TeamInformation.PushBaseForce;
        target.PushForce.InitialPosition = target.Position;
        target.PushForce.Direction = direction * initialPower;
        target.PushForce.Timer = time;
        target.PushForce.SuperiorHit = true;
    }

	/// <summary>
	/// Damages every group-0 unit whose horizontal position is within 2 units (squared distance
	/// under 4) of a point 1.1 units from position toward the tower.
	/// </summary>
	void ShootAt(Vector3 position)
	{
	    Vector3 target = TowerPosition - position;
        target.y = 0;
        target.Normalize();

        float miter = 1.1f;
        Vector3 newBossLegSize = position + miter * target;

        bool feu = false;
        bool dothis = false;
        int deadByTower = 0;
        
	    foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
	    {
	        for (int k = squad.Units.Count - 1; k >= 0; k--)
	        {
	            if (feu)
	            {
	                break;
	            }

	            if (GenericTool.GetDistanceWithoutYSq(squad.Units[k].Position, newBossLegSize) < 16f / 4f)
	            {
	                squad.Units[k].Hit(DirectDamage);

                    // Counts team-0 units this hit left at zero life or less, leaving out
                    // m_target.
                    if (m_target != squad.Units[k] && squad.Units[k].Team == 0 && squad.Units[k].Life <= 0)
                    {
                        deadByTower++;
                    }
	            }
	        }
	    }
        
        // For an object with MacroItemInformation, the deaths are reported through
        // AddLoseSoldierFromItemAction, with DisableLoseSoldier set to true beforehand and back to
        // false afterwards.
        int index = -1;
        if (GetComponent<MacroItemInformation>() != null)
        {
            index = GetComponent<MacroItemInformation>().MacroTileIndex;
        }

        if (index != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }

        if (!feu)
        {
            if (!dothis)
            {
                position = position - miter * target;
            }
            
            position += new Vector3(-1.16f, 0f, -1.01f);

            if (index != -1 && deadByTower > 0)
            {
                GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(deadByTower, GetComponent<MacroItemInformation>());
            }
            if (index != -1)
            {
                GameHistoriesManager.Instance.DisableLoseSoldier = false;
            }
        }
	}

    /// <summary>
    /// True during ATTACK. Otherwise true only when squad 0's center is at least LaserMinRange from
    /// the tower horizontally; a range of 20 compares the squared distance with 400.
    /// </summary>
    public bool IsInRange()
    {
        if (m_state == LaserState.ATTACK)
        {
            return true;
        }
        Squad playerSquad = SoldiersManager.Instance.GetSquad(0);
        float distanceToPlayerSq = GenericTool.GetDistanceWithoutYSq(playerSquad.CenterOfMass, TowerPosition);
        bool range = distanceToPlayerSq >= LaserMinRange * LaserMinRange;
		if(!range)
		{
			Debug.Log(distanceToPlayerSq);
		}
        return range;
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so any unit can be picked; an empty list
    /// keeps the previous m_target.
    /// </summary>
    public void StartAttack(List<Unit> soldiersInRange)
    {
        if (soldiersInRange.Count > 0)
        {
            m_target = soldiersInRange[UnityEngine.Random.Range(0, soldiersInRange.Count)];
        }        
        m_curentTimer = 0;
    }

    /// <summary>
    /// Returns every group-0 unit once ClassicGameplay reports the first move done, otherwise an
    /// empty list.
    /// </summary>
    List<Unit> FindTarget()
    {
        List<Squad> soldierSquads = SoldiersManager.Instance.GetSquads(0);
        GameObject start = GameObject.Find("Start");
        List<Unit> soldiersInRange = new List<Unit>();
        foreach (Squad squad in soldierSquads)
        {
            foreach (Unit soldier in squad.Units)
            {
                float distanceToUnitSq = GenericTool.GetDistanceWithoutYSq(soldier.Position, TowerPosition);
                if (ClassicGameplay.Instance.FirstMoveDone)
                {
                    {
                        soldiersInRange.Add(soldier);
                    }
                }
            }
        }
        return soldiersInRange;
    }

    public void StopAttack()
    {
        m_curentTimer = 0;
    }


    /// <summary>
    /// Begins the fade-out from full; LateUpdate destroys the beam one second later. From now on
    /// Update no longer moves or fires.
    /// </summary>
    public void Kill()
	{
        PlayFX(false);
        m_fadeTimer = m_fadeDuration;
		m_killing = true;
    }

    /// <summary>
    /// Deactivates and destroys both Vectrosity lines before the object; m_killed keeps LateUpdate
    /// away from them afterwards.
    /// </summary>
    void InternalKill()
    {
        if (m_line != null)
        {
            m_line.active = false;
            VectorLine.Destroy(ref m_line);
        }
        if (m_lineShadow != null)
        {
            m_lineShadow.active = false;
            VectorLine.Destroy(ref m_lineShadow);
        }

        m_killed = true;
        Destroy(gameObject);
    }
}
