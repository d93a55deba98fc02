/*
 * A single aiming laser of a sniper tower. While idle it sweeps a circle around TowerPosition.
 * When a team-0 unit is within LaserRange, it steers its cursor toward that unit with inertia and
 * then fires a shot that hits team-0 units within 3 units. Update drives the state machine Idle,
 * Attack, MultipleAttack, Reloading, Idle, with m_curentTimer shared by all states and reset at
 * most transitions. LateUpdate draws a dashed line and its shadow from above the tower to the
 * cursor and fades them. Kill starts a fade-out, after which the object destroys itself.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Vectrosity;

public class SniperLaser : MonoBehaviour
{
    [HideInInspector]
    public delegate void OnShotAction();

    /// <summary>
    /// Seconds for a full fade. Sprite and line alpha is m_fadeTimer / m_fadeDuration.
    /// </summary>
    private const float m_fadeDuration = 1f;
    public SniperLaserState State = SniperLaserState.Idle;
    public float ShootSafeTime;
    public float ShootFrequency;
    public int LaserRange;
    public float LaserMinRange;
    public Vector3 TowerPosition;
    public float LaserToTargetSpeed = 2f;
    /// <summary>
    /// Weight of the previous cursor direction against the new one in MoveToPosition.
    /// </summary>
    public float Weight = 25f;
    public int DirectDamage = 1000;
    public Material aim_Mat;
    public Material aim_Mat_Shadow;
    public float ReloadTimer;
    public int LazerIndex = 0;
    /// <summary>
    /// Per-laser stagger: Start sets m_timeDelayShoot = LazerIndex * Delay, so laser 2 locks and
    /// fires 0.5 s later than laser 0.
    /// </summary>
    public float Delay = 0.25f;
    public exSprite Center;
    public exSprite Frame;

    public Action<Vector3> OnShotDone;
    public int ShotCount = 1;
    public float MultipleShootTimer = 0.1f;
    public bool CreateGeyser;
    public bool InitTowardsPlayer;

    public OnShotAction OnShoot;

    /// <summary>
    /// Cursor position at which the lock sound last played, so the sound plays once per position.
    /// </summary>
    private Vector3 m_lastAim = Vector3.zero;
    private Vector3 m_lastDirection = Vector3.zero;

    private Unit m_target;
    private float m_timeDelayShoot = 0;
    /// <summary>
    /// Shared by all states: the sweep angle while idle, the lock and shot countdown in Attack, the
    /// burst interval and the reload time.
    /// </summary>
    private float m_curentTimer = 0f;
    /// <summary>
    /// While true, the next MoveToPosition snaps the cursor to its aim instead of easing toward it.
    /// </summary>
    public bool FirstMove = true;
    private GameObject AimCursor;
    private bool m_killing = false;
    private bool m_killed = false;
    private bool m_targetIsMercenary = false;
    private VectorLine m_line;
    private VectorLine m_lineShadow;
    private float[] heights;
    /// <summary>
    /// Length of each dash and of each gap, in world units.
    /// </summary>
    public float squareSize = 0.3333333f;
    /// <summary>
    /// Number of shots fired so far in the current burst.
    /// </summary>
    private int m_shotCount = 0;
    private Vector3 m_multipleAttackDirection;
    private Vector3 m_multipleAttackPosition;

    public float m_fadeTimer = 0f;

    private void Start()
    {
        // Idle uses m_curentTimer as the sweep angle in radians, so a random start gives each
        // laser a different starting angle.
        m_curentTimer = UnityEngine.Random.value * 100f;
        // The first child must be the aim cursor.
        AimCursor = transform.GetChild(0).gameObject;
        
        Center.color = GameTools.EnemyColor;

        // Alpha starts at 0 and rises in LateUpdate once lines exist.
        m_timeDelayShoot = LazerIndex * Delay;
        m_fadeTimer = 0f;
    }

    private static Color GetOtherColor()
    {
        if (LevelAttack.PlayerToAttack == null)
            return ColorTool.GetColorFromIndex(0);

        return LevelAttack.PlayerToAttack.Color;
    }

    void CreateLines()
    {
        // This first line starts 5 units above the tower. LateUpdate later raises it by
        // LazerIndex.
        Vector3[] lineArray = new Vector3[2] { TowerPosition + new Vector3(0f, 5f, 0f), transform.position };

        // créer les lignes
        CreateLine(TowerPosition + new Vector3(0f, 5f, 0f), transform.position, lineArray);

    }

    void LateUpdate()
    {
        if (m_line != null && !m_killed)
        {
            // The fade rises while alive and falls while killing, clamped to 0..m_fadeDuration.
            m_fadeTimer = Mathf.Clamp(m_fadeTimer + Time.deltaTime * (m_killing ? -1 : 1), 0f, m_fadeDuration);
            Center.color = new Color(Center.color.r, Center.color.g, Center.color.b, m_fadeTimer / m_fadeDuration);
            Frame.color = new Color(Frame.color.r, Frame.color.g, Frame.color.b, m_fadeTimer / m_fadeDuration);

            AimCursor.SetActive(true);
            m_line.active = true;
            m_lineShadow.active = true;

            // Each laser index adds 2.5 units of height, e.g. laser 2 starts 10 above the tower,
            // so stacked lines stay apart.
            Vector3[] lineArray = new Vector3[2] { TowerPosition + new Vector3(0f, 5f + 2.5f * LazerIndex, 0f), transform.position };

            // créer les lignes
            CreateLine(lineArray[0], lineArray[1], lineArray);
            m_line.Draw3DFlat(heights);
            m_lineShadow.Draw3DFlat(0.3f);

            if (m_killing)
            {
                // The object is destroyed only once the fade-out reaches zero.
                if (m_fadeTimer <= 0f)
                {
                    InternalKill();
                }
            }
        }
    }

    private void CreateLine(Vector3 newpos, Vector3 end, Vector3[] vec)
    {
        if (m_line == null)
        {
            // The number of points covers the full LaserRange, with two points per dash: a range
            // of 108 and squareSize 0.3333333 give (int)324.00003 = 324 dashes and 648 points.
            int count = (int)((float)LaserRange / squareSize) * 2;
            Vector3[] lineMap = new Vector3[count];
            var pos = newpos;
            heights = new float[count];

            Color[] lineColor = new Color[count / 2];
            Vector3 direction = (end - pos).normalized;
            for (int i = 0; i < count; i += 2)
            {
                if (i < 1f && i > 0f)
                {
                    float alpha = 0.3f;
                    heights[i] = 0.3f;
                    lineMap[i] = newpos + direction*i*squareSize;
                    lineMap[i+1] = newpos + direction*(i+1)*squareSize;
                    lineColor[i/2] = new Color(150f, 150f, 150f, alpha);
                }
            }
            
            // Discrete lines draw each consecutive pair of points as one dash. The shadow uses its
            // own material.
            m_line = new VectorLine("DashedWhiteLine", lineMap, lineColor, aim_Mat, 0.5f,
                LineType.Discrete);
            m_lineShadow = new VectorLine("DashedWhiteLine", lineMap, lineColor, aim_Mat_Shadow, 0.5f,
                LineType.Discrete);
        }
        else
        {
            UpdateLine(newpos, end);
        }
    }
    /// <summary>
    /// Lays the points from the start point toward the cursor and beyond, spanning LaserRange, and
    /// colours each dash. heights holds each point's y for Draw3DFlat.
    /// </summary>
    private void UpdateLine(Vector3 newpos, Vector3 end)
    {
        heights = new float[m_line.points3.Length];
        int i;
        Vector3 diffNewPosEnd = end - newpos;
        Vector3 vectorRange = ((diffNewPosEnd).normalized) * LaserRange + newpos;
        Color[] lineColor = new Color[m_line.points3.Length / 2];
        Color[] lineShadowColor = new Color[m_line.points3.Length / 2];
        for (i = 0; i < m_line.points3.Length; i += 2)
        {
            m_line.points3[i] = newpos + (vectorRange-newpos).normalized*i*squareSize;
            m_line.points3[i+1] = newpos + (vectorRange-newpos).normalized*(i+1)*squareSize;
            heights[i] = m_line.points3[i].y;
            heights[i + 1] = m_line.points3[i + 1].y;
            float diffNewPosEndMag = (newpos - end).magnitude;
            float distanceToEnd = diffNewPosEndMag - (newpos - m_line.points3[i]).magnitude;
            // Dashes beyond the cursor are fully transparent.
            if (distanceToEnd < 0f)
            {
                lineColor[i/2] = new Color(0f, 0f, 0f, 0f);
                lineShadowColor[i/2] = new Color(0f, 0f, 0f, 0f);
            }
            else
            {
                float distanceFromStart = 3f;
                float distanceFromEnd = 1f/2f;
                float distanceBetweenTargetAndVectorRange = Mathf.Min((end-m_line.points3[i+1]).magnitude, (newpos-m_line.points3[i]).magnitude);
                // Turns red once the countdown passes the lock threshold. The lock sound plays
                // each time the locked cursor has moved since it last played.
                bool close = m_curentTimer > ShootFrequency - ShootSafeTime + m_timeDelayShoot;
                Color laserColor = !close?Color.white:Color.red;
                if (close)
                {
                    if (m_lastAim != transform.position)
                    {
                        AudioController.Play("Fight_Veh_Sniper_Target_Locked_Rnd");
                        m_lastAim = transform.position;
                    }
                }
                float alpha = 0.35f;
                // Alpha is 0 within 3 units of the start or of the cursor and full beyond 5 units,
                // e.g. 4 units gives 0.5, then it is scaled by the fade.
                float ratio = Mathf.Lerp(0f, 1f, (distanceBetweenTargetAndVectorRange-distanceFromStart)*distanceFromEnd) * (m_fadeTimer / m_fadeDuration);
                // The first 35% of the way stays white, because Color.Lerp clamps negative
                // factors. After that it blends to laserColor at the cursor. With a cursor 20
                // away, a dash 10 away gives (13 - 10) / 13 ≈ 0.23.
                float colorFactor = (diffNewPosEndMag*(1f-alpha)-distanceToEnd)/(diffNewPosEndMag*(1f-alpha));
                lineColor[i/2] = Color.Lerp(Color.white, laserColor, colorFactor);
                lineColor[i/2].a = ratio;
                lineShadowColor[i/2] = new Color(0f, 0f, 0f, ratio / 4f);
            }
        }
        // The shadow shares the same point array and has a quarter of the alpha.
        m_lineShadow.points3 = m_line.points3;
        m_line.SetColors(lineColor);
        m_lineShadow.SetColors(lineShadowColor);
    }

    // Update is called once per frame
    void Update()
    {
        // Once Kill is called, targeting stops. LateUpdate only fades the line out.
        if (m_killing)
            return;

        // Runs every frame and may overwrite m_target with a mercenary found in range.
        List<Unit> unitsAttackableInRange = FindTarget();
        if (State == SniperLaserState.Idle)
        {
            m_curentTimer += Time.deltaTime;
            Vector3 newpos = TowerPosition; newpos.y = 0;
            // On the first move, the cursor snaps to the first unit of the closest player squad by
            // squared XZ distance.
            if (InitTowardsPlayer && FirstMove)
            {
                List<Squad> playerSquads = SoldiersManager.Instance.GetSquads(0);
                float distance = float.MaxValue;
                Squad closestSquad = null;

                foreach (Squad squad in playerSquads)
                {
                    float tmpDistance = GenericTool.GetDistanceWithoutYSq(newpos, squad.CenterOfMass);
                    if (tmpDistance < distance)
                    {
                        distance = tmpDistance;
                        closestSquad = squad;
                    }
                }
                if (closestSquad != null)
                {
                    Vector3 aim = closestSquad.FirstUnit.Position;
                    MoveToPosition(aim);
                }

            }
            else
            {
                Vector3 positionAround = new Vector3(Mathf.Cos(m_curentTimer), 0f, Mathf.Sin(m_curentTimer));
                // The two terms add up to LaserRange, so the sweep runs on a circle of that radius
                // at one radian per second of the timer.
                MoveToPosition((positionAround * LaserMinRange) + (positionAround * ((float)(LaserRange - LaserMinRange)) + newpos));
            }
            if (unitsAttackableInRange.Count > 0)
            {
                StartAttack(unitsAttackableInRange);
            }
            else if (m_curentTimer > ShootFrequency - ShootSafeTime + m_timeDelayShoot)
            {
                m_curentTimer = 0;
            }
            // Lines are created only when the cursor first comes near the screen.
            CheckOnScreen();
        }
        // A plain if, so a target picked in Idle is handled in the same frame.
        if (State == SniperLaserState.Attack)
        {
            if (unitsAttackableInRange.Count == 0)
                StopAttack();
            if (m_target.IsDead)
            {
                StopAttack();
            }
            else
            {
                if (m_line == null)
                {
                    CreateLines();
                }
                // Before the lock the cursor chases the target, and time counts only while it is
                // within 10 units. After the lock the cursor holds still. With frequency 2, safe
                // time 0.5 and delay 0.25, it locks at 1.75 s and fires at 2.25 s.
                bool close = m_curentTimer > ShootFrequency - ShootSafeTime + m_timeDelayShoot;
                if (!close)
                {
                    if ((m_target.Position - transform.position).magnitude < 10)
                    {
                        m_curentTimer += Time.deltaTime;
                    }
                    MoveToPosition(m_target.Position);
                }
                else
                {
                    m_curentTimer += Time.deltaTime;
                }
            }
            if (m_curentTimer > ShootFrequency + m_timeDelayShoot)
            {
                m_curentTimer -= ShootFrequency + m_timeDelayShoot;
                ShootAt(transform.position);
            }
        }
        else if (State == SniperLaserState.MultipleAttack)
        {
            // Follow-up shots fire every MultipleShootTimer seconds, each 3 units further along
            // the first shot's direction.
            m_curentTimer += Time.deltaTime;
            if (m_curentTimer > MultipleShootTimer)
            {
                m_curentTimer = 0;
                ShootAt(m_multipleAttackPosition + m_multipleAttackDirection * ((float)m_shotCount) * 3f);
            }
        }
        // After ReloadTimer seconds the laser returns to Idle.
        if (State == SniperLaserState.Reloading)
        {
            m_curentTimer += Time.deltaTime;
            if (m_curentTimer > ReloadTimer)
            {
                StopAttack();
            }
        }
    }

    void CheckOnScreen()
    {
        if (ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing)
            return;
        // Runs only while playing and only until the lines exist. The viewport check allows a 10%
        // margin.
        if (m_line != null) return;
        Vector3 transformed = Camera.main.WorldToViewportPoint(transform.position);
        if (transformed.x > -0.1f && transformed.x < 1.1f && transformed.y < 1.1f && transformed.y > -0.1f)
        {
            CreateLines();
        }
    }

    void PushMercenary(Unit target, Vector3 direction, float time)
    {
        // A new PushUnit replaces any earlier push. Its force is the team's PushBaseForce along
        // the given direction.
        target.PushForce = new PushUnit();
        float maxForce = target.TeamInformation.PushBaseForce;
        target.PushForce.InitialPosition = target.Position;
        target.PushForce.Direction = direction * maxForce;
        target.PushForce.Timer = time;
        target.PushForce.SuperiorHit = true;
    }
    
    private void MoveToPosition(Vector3 aim)
    {
        // Fixed offset added to every aim, with a larger one when the target is a mercenary.
        aim += new Vector3(0.22f, 0f, 0.25f);
        if (m_targetIsMercenary)
        {
            aim += new Vector3(0.1f, 0f, 0.1f);
        }
        
        Vector3 newAim = aim - transform.position;
        float magnitude = newAim.magnitude;
        if (magnitude != 0.0f)
        {
            newAim.Normalize();
        }
        
        if (magnitude > LaserToTargetSpeed && !FirstMove)
        {
            // A weighted average of directions: with Weight 20, each frame's new direction adds
            // 1/21. Movement is scaled by deltaTime * 60, so LaserToTargetSpeed is per frame at 60
            // fps.
            m_lastDirection = (m_lastDirection * Weight + newAim) / (Weight + 1);
            transform.position = transform.position + LaserToTargetSpeed * m_lastDirection * Time.deltaTime * 60f;
        }
        else
        {
            // Snaps to the aim when it is close enough or on the first move.
            transform.position = aim;
        }
        
        FirstMove = false;
    }

    /// <summary>
    /// Resolves one shot at position. It damages units near a point moved 1.1 units toward the
    /// tower, credits kills, spawns feedback and advances the burst state.
    /// </summary>
    void ShootAt(Vector3 position)
    {
        AudioController.Play("Fight_Veh_Sniper_Shoot_Target_Rnd");
        if (OnShoot != null)
        {
            OnShoot();
        }
        
        MercenaryTarget mercenary = m_target as MercenaryTarget;

        Vector3 shootDirection = TowerPosition - position;
        shootDirection.y = 0;
        shootDirection.Normalize();
        float shootOffset = 1.1f;
        Vector3 shootPosition = position + shootOffset * shootDirection;

        int macroTile = -1;
        if (GetComponent<MacroItemInformation>() != null)
        {
            macroTile = GetComponent<MacroItemInformation>().MacroTileIndex;
        }

        if (macroTile != -1)
        {
            // Suppresses the default soldier-loss record so the kills can be attributed to this
            // item below. The flag is cleared once the shot is resolved.
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }

        bool targetIsSideShoot = false;
        bool targetIsStillShoot = false;
        int killCount = 0;
        // Direct hit when the target is within 3 units (9 squared). A live mercenary target takes
        // a direct shot and is pushed away from the tower instead of taking damage.
        if (GenericTool.GetDistanceWithoutYSq(m_target.Position, shootPosition) < 3 * 3)
        {
            if (mercenary != null && !mercenary.IsDead)
            {
                mercenary.TakeDirectShoot();
                PushMercenary(mercenary, -shootDirection, 0.1f);
                targetIsSideShoot = true;
            }
            else
            {
                m_target.Hit(DirectDamage);
                targetIsStillShoot = true;
                if (m_target.Team == 0 && m_target.Life <= 0)
                {
                    killCount++;
                }
            }
        }
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        foreach (Squad squad in squads)
        {
            // Loops over the units from the end. It skips the target already hit directly and
            // stops once a mercenary has been pushed.
            for (int i = squad.Units.Count - 1; i >= 0; i--)
            {
                if (targetIsSideShoot)
                    break;
                if (GenericTool.GetDistanceWithoutYSq(squad.Units[i].Position, shootPosition) < 3 * 3 && !(targetIsStillShoot && squad.Units[i] == m_target))
                {
                    if (mercenary != null && !mercenary.IsDead)
                    {
                        mercenary.TakeCollateralShoot();
                        PushMercenary(mercenary, -shootDirection, 0.1f);
                        targetIsSideShoot = true;
                    }
                    else
                    {
                        squad.Units[i].Hit(DirectDamage);
                        if (m_target != squad.Units[i] && squad.Units[i].Team == 0 && squad.Units[i].Life <= 0)
                        {
                            killCount++;
                        }
                    }
                }
            }
        }
        
        // The first shot of a burst fixes the origin and the direction used by the follow-up
        // shots.
        if (m_shotCount == 0)
        {
            m_multipleAttackDirection = shootPosition - TowerPosition;
            m_multipleAttackDirection.Normalize();
            m_multipleAttackPosition = shootPosition;
        }
        if (!targetIsSideShoot)
        {
            // Without a direct hit, the explosion goes back to the aimed point.
            if(!targetIsStillShoot)
            {
                shootPosition -= shootOffset * shootDirection;
            }
            
            shootPosition += new Vector3(-1.16f, 0f, -1.01f);
            GameObject go = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, shootPosition, Quaternion.identity);

            SpriteColorSwitcher feedback = go.GetComponent<SpriteColorSwitcher>();
            feedback.enabled = true;

            // Kills are credited only to team-0 units that reached zero life in this shot.
            if (macroTile != -1 && killCount > 0)
            {
                GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(killCount, GetComponent<MacroItemInformation>());
            }
        }
        if (macroTile != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }

        m_curentTimer = 0;
        // With ShotCount 3, the count goes 1, 2, 3 through MultipleAttack, and the fourth shot
        // makes it 4, so the laser reloads after four shots.
        if (ShotCount > 1)
        {
            m_shotCount++;
            if (m_shotCount > ShotCount)
            {
                State = SniperLaserState.Reloading;
                m_shotCount = 0;
            }
            else
            {
                State = SniperLaserState.MultipleAttack;
            }
        }
        else
        {
            State = SniperLaserState.Reloading;
            m_shotCount = 0;
        }
            
        if (OnShotDone != null)
        {
            OnShotDone(shootPosition);
        }
    }

    public bool IsInRange()
    {
        float distance = GenericTool.GetDistanceWithoutYSq(transform.position, TowerPosition);
        // True when the cursor is within LaserMinRange of the tower, but never before the first
        // move.
        return !FirstMove && distance < LaserMinRange * LaserMinRange;
    }
    public void StartAttack(List<Unit> soldiersInRange)
    {
        if (soldiersInRange.Count > 0)
        {
            // Picks a random target. Time is reset so the lock countdown starts fresh.
            m_target = soldiersInRange[UnityEngine.Random.Range(0, soldiersInRange.Count)];
        }
        State = SniperLaserState.Attack;
        
        m_curentTimer = 0;
    }

    /// <summary>
    /// Collects team-0 units within LaserRange of the tower by squared XZ distance, and only after
    /// the first move of the game. A mercenary is returned alone and becomes the target at once.
    /// </summary>
    private List<Unit> FindTarget()
    {
        List<Squad> squadsPlayer = SoldiersManager.Instance.GetSquads(0);
        List<Unit> unitsInRange = new List<Unit>();
        foreach (Squad squadPlayer in squadsPlayer)
        {
            foreach (Unit unitPlayer in squadPlayer.Units)
            {
                float distance = GenericTool.GetDistanceWithoutYSq(unitPlayer.Position, TowerPosition);
                if (distance < LaserRange*LaserRange && ClassicGameplay.Instance.FirstMoveDone)
                {
                    if (unitPlayer is MercenaryTarget)
                    {
                        m_target = unitPlayer;
                        m_targetIsMercenary = true;
                        List<Unit> result = new List<Unit>();
                        result.Add(unitPlayer);
                        return result;
                    }
                    unitsInRange.Add(unitPlayer);
                }
            }
        }
        m_targetIsMercenary = false;
        return unitsInRange;
    }

    public void StopAttack()
    {
        State = SniperLaserState.Idle;
        m_curentTimer = 0;
    }

    public void Kill()
    {
        // Alpha starts full and fades out in LateUpdate, which calls InternalKill at zero.
        m_fadeTimer = m_fadeDuration;
        m_killing = true;
    }
    void InternalKill()
    {
        // Destroys both VectorLine objects before the GameObject. m_killed stops LateUpdate from
        // drawing them.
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
        Destroy(this.gameObject);
    }

    public enum SniperLaserState
    {
        Idle,
        Attack,
        MultipleAttack,
        Reloading,
    }
}
