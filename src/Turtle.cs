/*
 * Builds and runs armored turtle units that march in a grid, share damage row by row and fire one
 * explosive shot each time their door opens. Create lays out the grid from the upgrade index and
 * groups each row into a TurtleLine that pools its members' life. It also attaches a TurtleSquad
 * component and hands that component to every turtle. Each frame UpdateInternal fires the door
 * shot, walks the waypoints chosen by SetDestination through Move, and keeps a looping wave tween
 * running; LateUpdate then places the sprite. A direct hit is undone and sent back through the
 * line to every member, and a kill starts a coroutine that plays the death FX and destroys the
 * unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Assets.Code.Gameplay.AI;

public class Turtle : Unit
{
    #region Enums

    /// <summary>
    /// UpdateInternal returns false in Destroyed and returns true in Death without doing any other
    /// work. SetDestination sets Moving, and KillEnumerator sets Death and then Destroyed.
    /// </summary>
    public enum AnimationState
    {
        None = 0, // Tourne sur lui même pour  définir sa position...

        Moving,  // Les soldats marchent :p

        Aiming,   // Le soldat devient rouge, et vise le joueur

        Shooting, //Shoot !!

        WaitForDeath, // Coroutine de mort

        Death, // Music for death !

        Destroyed, // Busted !!!!
    };

    #endregion

    /// <summary>
    /// Life as it stood after the last hit was handled. InternalHit subtracts the current Life from
    /// it to find how much a hit took, and TurtleLine.InitializeLife seeds it with the pooled row
    /// total.
    /// </summary>
    public int PreviousLife;

    /// <summary>
    /// Row this turtle belongs to, set by TurtleLine.Add; InternalHit reads its ApplyDamages flag
    /// and calls its Hit.
    /// </summary>
    public TurtleLine Line;

    public AnimationState State;

    public TurtleSquad TurtleSquad;

    /// <summary>
    /// While this is still true when KillEnumerator's random wait ends, the coroutine stops without
    /// running the death sequence; the turtle stays in its current state and is not destroyed.
    /// </summary>
    public bool WaitLineKilled = true;

    /// <summary>
    /// Whether the running loop sound is playing for this turtle. CheckEnterScreen changes the
    /// sound only when this flag flips, and Stop and OnLineDeath clear it.
    /// </summary>
    private bool m_isOnScreen;

    #region Variable

    /// <summary>
    /// Permet d'éviter d'appeler le navmesh pour rien
    /// </summary>
    private Vector3 m_oldDestination;

    /// <summary>
    /// Turtle death FX
    /// </summary>
    private TurtleDeathFx particle;

    #endregion

    #region Properties

    public override float Spacing { get { return 6f; } }        // Distance à laquelle les unités se placent par défaut

    public override float Radius { get { return 3.0f; } }	    // Rayon de collision /!\ Important pour l'algo d'évitement (il doit y avoir 0.2 de marge environ)

    public override bool HasDestination { get { return m_waypoints != null; } }    // A-t-on une destination en cours ?

    public Sprite Sprite { get { return m_sprite; } }

    #endregion

    #region Variables

    /// <summary>
    /// Component de la tortue de mono
    /// </summary>
    private TurtleMonoBehavior m_turtleMonoBehavior;

    /// <summary>
    /// Index into m_waypoints of the point being walked to. SetDestination resets it to 0, and Move
    /// advances it on each arrival.
    /// </summary>
    private int m_currentWaypoint;

    /// <summary>
    /// Chemin Navmesh
    /// </summary>
    private NavMeshPathWrapper m_path;

    /// <summary>
    /// Chemin courant du Soldier (si null, il n'est pas en mouvement)
    /// </summary>
    private Vector3[] m_waypoints;

    private bool m_finishRotate;

    private Shell.ShellPathInfos m_shellPathInfos;

    private int m_damageIndex;

    private bool m_hasMoved; // Utilisés que pour le bandage des armes au début
    /// <summary>
    /// Horizontal vector from the position to the current waypoint, with y zeroed. Move recomputes
    /// it every frame and passes it to LookAt.
    /// </summary>
    private Vector3 m_direction = new Vector3(1, 0, 1);

    private Sprite m_sprite;

    /// <summary>
    /// Le timer pour les animations
    /// </summary>
    private float m_animationTimer;

    /// <summary>
    /// Permet de dire si on lance ou pas la porte
    /// </summary>
    private bool m_isOpenDoor;

    private float m_timeNextTargetCheck;

    private float m_startTimerShootFrequency;

    private bool m_initTimerShootFrequency;

    /// <summary>
    /// Timer de la couleur de la fx en dehors du update !
    /// </summary>
    private float m_deathFxTimer;

    /// <summary>
    /// Couleur de la fx de mort
    /// </summary>
    private Color m_deathLerpedColor = Color.white;

    private bool m_isFollower;

    private int m_turtleLineIndex;

    // Sprite update var
    private float m_lastAngle;

    private string m_currentTextureName; // Nom de la texture courante

    /// <summary>
    /// Permet de savoir si on update la texture
    /// </summary>
    private bool m_updateTexture;

    /// <summary>
    /// Countdown in seconds. UpdateTexture lowers it by deltaTime, swaps UVs only once it reaches
    /// zero or below, and then sets it back to 0.2, so the facing sprite changes at most once every
    /// 0.2 s.
    /// </summary>
    private float m_lastTextureUpdate;

    /// <summary>
    /// Shooted !
    /// </summary>
    private bool m_shooted;

    /// <summary>
    /// Timer to shoot
    /// </summary>
    private float m_timerToShoot;

    /// <summary>
    /// The tank load.
    /// </summary>
    private GameObject m_tankLoad;

    #endregion

    #region Propriétés
    public TurtleMonoBehavior TurtleMono { get { return m_turtleMonoBehavior; } }

    public bool IsOpenDoor
    {
        get
        {
            return m_isOpenDoor;
        }

        set
        {
            m_isOpenDoor = value;
        }
    }

    public bool ForceFollower
    {
        get
        {
            return m_isFollower;
        }

        set
        {
            m_isFollower = value;
        }
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Returns null when no object named spawnPoint exists, and returns an empty grid for upgrade
    /// indexes other than 1 to 3. Squad.Units must hold at least xCounter*yCounter Turtle entries,
    /// in the same row-by-row order as positions.
    /// </summary>
    public static Squad Create(string spawnPoint, int upgradeIndex)
    {
        GameObject go = GameObject.Find(spawnPoint);
        if (go == null)
        {
            Logger.LogError("can'm_deathFxTimer find" + spawnPoint);
            return null;
        }

        // Calcul des positions
        List<Vector3> positions = new List<Vector3>();

        int xCounter = 0;
        int yCounter = 0;

        if (upgradeIndex == 1)
        {
            xCounter = 2;
            yCounter = 2;
        }
        else if (upgradeIndex == 2)
        {
            xCounter = 3;
            yCounter = 2;
        }
        else if (upgradeIndex == 3)
        {
            xCounter = 3;
            yCounter = 3;
        }

        for (int y = 0; y < yCounter; y++)
        {
            for (int x = 0; x < xCounter; x++)
            {
                // Mathf.Floor receives an int division, so for a width of 3 the offset is 1 *
                // -2.5. Both axes use xCounter, so with upgrade 2 (3 by 2) x takes -2.5, 0, 2.5
                // and z takes -2.5, 0, giving six slots.
                Vector3 position = new Vector3((Mathf.Floor(xCounter / 2) * -2.5f) + (x * 2.5f), 0, (Mathf.Floor(xCounter / 2) * -2.5f) + (y * 2.5f));
                positions.Add(position);
            }
        }

        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Turtle"), 102, go.transform.position, positions, 0, true);
        squad.DisableShoot = true;
        // The first unit keeps the spawn point's name as the area it defends.
        squad.FirstUnit.AreaToDefend = spawnPoint;

        squad.AddAI("TurtleAI1", 0.2f);

        // The index walks Units in the same order the position loops filled the grid, so each row
        // of positions becomes one TurtleLine.
        int index = 0;
        for (int i = 0; i < yCounter; i++)
        {
            TurtleLine line = new TurtleLine();

            for (int j = 0; j < xCounter; j++)
            {
                line.Add(squad.Units[index++] as Turtle, i);
            }

            // Called after the inner loop, because it sums the life of every member already added.
            // A row of three 100-life turtles leaves each of them at 300.
            line.InitializeLife();
        }

        TurtleSquad ts = squad.SquadContainer.AddComponent<TurtleSquad>();

        

        ts.Initialize(go.transform.position, squad, positions);
        

        // UpdateInternal reads TurtleSquad.State every frame, so this back-reference must be set
        // before the first update.
        foreach (Turtle turtle in squad.Units)
        {
            turtle.TurtleSquad = ts;
        }

        TurtleSquadManager.Instance.AddSquad(ts);

        return squad;
    }

    /// <summary>
    /// Sets up the path wrapper, the animation list, the component reference, the sprite and the
    /// shader colors, and removes the squad collider object.
    /// </summary>
    public override void Initialize()
    {
        m_path = new NavMeshPathWrapper();

        Animations = new List<UnitAnimation>();

        // Récupération du Mono Behaviour
        m_turtleMonoBehavior = GameObject.GetComponent<TurtleMonoBehavior>();

        // The turtle can't be damaged or targeted until OpenDoor clears these flags; CloseDoor
        // sets them back.
        Invulnerable = true;

        Focusable = false;

        ShootParameter = 0;

        m_lastAngle = float.MaxValue;

        InitializeSprite();
        SetMaterialColor();

        //Destroy Collider
        GameObject.Destroy(Squad.SquadCollider.gameObject);
    }

    public override void InitializePosition(Vector3 position)
    {
        // Initialisation de la position
        GameObject.transform.position = position;
        Position = position;
        Destination = position;

        m_turtleMonoBehavior = GameObject.GetComponent<TurtleMonoBehavior>();
    }

    /// <summary>
    /// Adds the billboard sprite to the shared batch, anchored at its bottom and tinted black. It
    /// then gives the sprite a draw layer derived from its position.
    /// </summary>
    private void InitializeSprite()
    {
        m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(this.UnitSizeX, this.UnitSizeY, "soldat_static0001_a_r", Position);
        m_sprite.Anchor = Sprite.EnumAnchor.Bottom;
        m_sprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
        int extraLayer = 0;
        DrawingOffset = new Vector3(-1, 0, -1);
        // Example: with Position (10,0,4) and DrawingOffset (-1,0,-1), (10+4-2)*1000 = 12000 plus
        // 10-4-1+1 = 6 gives layer -12006. A larger x+z draws lower, and x-z breaks ties along the
        // same diagonal.
        m_sprite.SetDrawLayer(-(int)(((Position.x + Position.z + DrawingOffset.x + DrawingOffset.z) * 1000) + Position.x - Position.z + DrawingOffset.x - DrawingOffset.z) + extraLayer);
    }

    /// <summary>
    /// Works on a copy of the team data so overrides stay local to this unit. It reads
    /// m_turtleMonoBehavior, so it must run after that reference is set.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.SoldierSpeed = 1.0f;
        m_teamInformation.ShootRange = m_turtleMonoBehavior.MoveDetectionRange;
        m_teamInformation.ShootRate = 5.0f;
        m_teamInformation.StopToFire = false;
        m_teamInformation.PushAroundDistance = 0;
        m_teamInformation.PushBackSpeed = 0;
        m_teamInformation.PushDuration = 0;
    }
    #endregion

    #region Update
    /// <summary>
    /// Returns true while waypoints remain or the turtle is in Death, and false when inactive,
    /// without a GameObject, or Destroyed.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {

        if (Inactive || GameObject == null)
            return false;

        if (this.State == AnimationState.Destroyed)
            return false;

        if (this.State == AnimationState.Death)
            return true;

        // Update Timer Open Door
        if (this.IsOpenDoor)
        {
            this.m_timerToShoot += Time.deltaTime;

            // The shot fires once per door opening: after 4.7 s of open time m_shooted turns true.
            // Only OpenDoor clears it, so resetting the timer below doesn't lead to a second shot.
            if (!this.m_shooted && this.m_timerToShoot > 4.7f)
            {
                this.m_shooted = true;

                AudioController.Play("Fight_Veh_Turtle_Shot");

                // Needs a child named TW_Tortue under the unit's transform to play the recoil bump
                // on.
                GameObject shootObject = GameObject.transform.Find("TW_Tortue").gameObject;
                GenericTool.TweenScaleBumpOneY(shootObject, Vector3.one, 0.2f, 5, 0.9f);

                // On crée le shoot exlosif ici
                ShootExplosive explosiveShoot = ShootManager.Instance.AddExplosiveShoot(this.Position + GameObject.transform.forward + Vector3.up * 1.5f, Team, 2.0f, m_turtleMonoBehavior.ShootDamage, 4, m_turtleMonoBehavior.BulletDistance, GameObject.transform.forward, m_turtleMonoBehavior.BulletSpeed, Squad.MacroItemInformations.MacroTileIndex, 2.5f);
                // On lui donne le bon délais de disparition
                explosiveShoot.DisparitionDuration = 0.15f;

                // Restarts the open-door timer after the shot.
                this.m_timerToShoot = 0.0f;
                explosiveShoot.CheckPathLifeTime(Position);
            }
        }


        // Gestion des déplacements
        Move();

        // Gestion des Animations
        UpdateAnimations();

        // On check l'animation
        if (TurtleSquad.State != TurtleSquad.TurtleSquadState.DestroyingLine)
        {
            // The wave tween is rebuilt whenever its animation is missing. This includes the frame
            // after Stop or StopMoveAnimation removed it, with fresh random amplitudes and angles.
            if (!this.Animations.Contains(this.GetAnimation<TurtleWaveAnimation>()))
            {
                this.GameObject.transform.localScale = Vector3.one * 1.3F;
                TweenScale scaleOut = TweenScale.Begin(this.GameObject, 0.4F, new Vector3(1.3f, 1.5f, 1.3f));
                scaleOut.style = UITweener.Style.Loop;
                // Drops the tween curve's two starting keys and puts in a 0, 1, 0 hump, so each
                // looped cycle swells to the target scale and returns.
                scaleOut.animationCurve.RemoveKey(0);
                scaleOut.animationCurve.RemoveKey(0);
                scaleOut.animationCurve.AddKey(0, 0.0F);
                scaleOut.animationCurve.AddKey(0.5F, 1f);
                scaleOut.animationCurve.AddKey(1, 0.0F);
                scaleOut.delay = UnityEngine.Random.Range(0, 1);

                float randomUpDown = UnityEngine.Random.Range(m_turtleMonoBehavior.TurtleUpDownMin, m_turtleMonoBehavior.TurtleUpDownMax);
                float randomAngleX = UnityEngine.Random.Range(m_turtleMonoBehavior.TurtleRightLeftAngleXMin, m_turtleMonoBehavior.TurtleRightLeftAngleXMax);
                float randomAngleY = UnityEngine.Random.Range(m_turtleMonoBehavior.TurtleRightLeftAngleYMin, m_turtleMonoBehavior.TurtleRightLeftAngleYMax);
                float randomAngleZ = UnityEngine.Random.Range(m_turtleMonoBehavior.TurtleRightLeftAngleZMin, m_turtleMonoBehavior.TurtleRightLeftAngleZMax);

                float phasePeriod = m_turtleMonoBehavior.TurtleRightLeftPhasePeriod;

                this.Animations.Add(new TurtleWaveAnimation(randomUpDown, randomAngleX, randomAngleY,
                                                            randomAngleZ, phasePeriod));
            }
        }
        else
        {
            // While the squad is destroying a line, the wave animation is removed on every frame.
            StopMoveAnimation();
        }

        return m_waypoints != null;
    }

    /// <summary>
    /// Places the sprite 0.25 units behind the transform on x and z. The draw layer uses the
    /// logical Position, as in InitializeSprite.
    /// </summary>
    public override void LateUpdate()
    {
        if (Inactive || GameObject == null)
            return;

        int extraLayer = 0;

        
        m_sprite.SetPosition(this.GameObject.transform.position + new Vector3(-0.25f, 0, -0.25f), false);
        
        m_sprite.SetDrawLayer(-(int)(((Position.x + Position.z + DrawingOffset.x + DrawingOffset.z) * 1000) + Position.x - Position.z + DrawingOffset.x - DrawingOffset.z) + extraLayer);
    }

    #endregion

    #region Déplacements

    /// <summary>
    /// Speed is SpeedSlow * 2 * (1 + TurtleSpeedupPercent / 100). For example SpeedSlow 3 with 50
    /// percent gives 9 units/s, or 0.18 units in a 0.02 s frame.
    /// </summary>
    private void Move()
    {
        if (m_waypoints != null)
        {
            // Covers an index already past the end; the path is dropped without moving.
            if (m_currentWaypoint >= m_waypoints.Length)
            {
                m_waypoints = null;

            }
            else
            {
                Vector3 wp_position = m_waypoints[m_currentWaypoint];

                m_direction = wp_position - Position;
                m_direction.y = 0;

                float direction_length = m_direction.magnitude;
                
                // La distance parcourrue
                float speed = m_turtleMonoBehavior.SpeedSlow * 2 * (1 + (GlobalsVariables.TurtleSpeedupPercent / 100.0f));
                float distanceToMove = speed * Time.deltaTime;

                // Only called while a waypoint is being walked to, so the loop sound starts or
                // stops only during movement.
                CheckEnterScreen();

                // Compares squared distances, so no square root is needed. When the waypoint is no
                // farther than one step, the turtle snaps onto it instead of overshooting.
                if (GenericTool.GetDistanceWithoutYSq(wp_position, Position) > distanceToMove * distanceToMove)
                {
                    // Déplacement
                    float moveRatio = distanceToMove / direction_length;
                    // Moves by the fraction of the remaining vector that one step covers, and
                    // keeps y at 0.
                    Position = new Vector3(Position.x + moveRatio*m_direction.x, 0, Position.z + moveRatio*m_direction.z);
                }
                else
                {
                    Position = new Vector3(wp_position.x, 0, wp_position.z);

                    m_currentWaypoint++;

                    // Display
                    if (m_currentWaypoint >= m_waypoints.Length)
                    {
                        m_waypoints = null;
                    }
                }

                // Called even on the arrival frame, using that frame's direction.
                LookAt(m_direction);

                if (m_updateTexture)
                    UpdateTexture();
            }
        }
    }

    /// <summary>
    /// Permet de checker si on entre à la volée dans l'écran ou pas
    /// </summary>
    private void CheckEnterScreen()
    {
        // Viewport x from -0.2 up to but not including 1.0, and y from -0.5 up to but not
        // including 1.1, count as on screen. The loop sound is started or stopped only when that
        // status changes.
        Vector3 screenPos = Camera.main.WorldToViewportPoint(GameObject.transform.position);
        if (screenPos.x < -0.2f || screenPos.x >= 1.0f || screenPos.y >= 1.1f || screenPos.y < -0.5f)
        {
            // Hors de l'écran !
            if (this.m_isOnScreen)
            {
                AudioController.Stop("Fol_Veh_Turtle_Run01_Lp_Rnd");
                this.m_isOnScreen = false;
            }
        }
        else
        {
            // Dans l'écran !
            if (!this.m_isOnScreen)
            {
                AudioController.Play("Fol_Veh_Turtle_Run01_Lp_Rnd");
                this.m_isOnScreen = true;
            }
        }
    }

    #endregion

    #region Fin de ligne

    /// <summary>
    /// Only clears the flag, so the next on-screen check during movement starts the loop sound
    /// again.
    /// </summary>
    public void OnLineDeath()
    {
        m_isOnScreen = false;
    }
    #endregion

    #region Update

    /// <summary>
    /// Update de toutes les informations contenues dans les components
    /// </summary>
    private void UpdateUnitInfos()
    {
        // Copies the unit's Life, Index and Focusable onto the component.
        m_turtleMonoBehavior.InGameLife = this.Life;
        m_turtleMonoBehavior.InGameIndex = this.Index;
        m_turtleMonoBehavior.Focusable = this.Focusable;
    }
    #endregion


    #region Sprite
    /// <summary>
    /// Subtracting pi/4 makes a (1,0,1) heading map to 0. Angles below -pi are wrapped by 2pi,
    /// keeping the result in (-pi, pi]; for example (0,0,-1) gives pi - pi/4 = 3pi/4.
    /// </summary>
    protected void LookAt(Vector3 direction)
    {
        // Determination de l'angle de la vue
        float angle = Mathf.Atan2(direction.x, direction.z) + (-45.0f / 180.0f * Mathf.PI);
        if (angle < -Mathf.PI)
            angle += 2 * Mathf.PI;

        // Truncating angle*8/pi splits angles into pi/8-wide bands. A texture refresh is requested
        // only when the heading crosses a band edge.
        if ((int)(m_lastAngle * 8 / Mathf.PI) != (int)(angle * 8 / Mathf.PI))
            m_updateTexture = true;

        m_lastAngle = angle;
    }

    /// <summary>
    /// Throttled by m_lastTextureUpdate. It picks one of eight facing sectors from m_lastAngle and
    /// writes the matching UVs into the sprite.
    /// </summary>
    private void UpdateTexture()
    {
        m_lastTextureUpdate -= Time.deltaTime;

        if (m_lastTextureUpdate > 0)
            return;

        Soldier.TextureInfos textureInfos = new Soldier.TextureInfos();

        #region Determine direction offset
        // Sectors are pi/4 wide and centred on multiples of pi/4: direction 0 is within pi/8 of 0,
        // and both ends near plus and minus pi give direction 4.
        if (m_lastAngle >= 0)
        {
            if (m_lastAngle < Mathf.PI * 1.0f / 8.0f)
            {
                textureInfos.Direction = 0;
                DrawingDirection = new Vector3(1, 0, 1);
            }
            else
                if (m_lastAngle < Mathf.PI * 3.0f / 8.0f)
                {
                    textureInfos.Direction = 1;
                    DrawingDirection = new Vector3(1, 0, 0);
                }
                else
                    if (m_lastAngle < Mathf.PI * 5.0f / 8.0f)
                    {
                        textureInfos.Direction = 2;
                        DrawingDirection = new Vector3(1, 0, -1);
                    }
                    else
                        if (m_lastAngle < Mathf.PI * 7.0f / 8.0f)
                        {
                            textureInfos.Direction = 3;
                            DrawingDirection = new Vector3(0, 0, -1);
                        }
                        else
                        {
                            textureInfos.Direction = 4;
                            DrawingDirection = new Vector3(-1, 0, -1);
                        }
        }
        else
        {
            // Left part
            if (m_lastAngle > -Mathf.PI * 1.0f / 8.0f)
            {
                textureInfos.Direction = 0;
                DrawingDirection = new Vector3(1, 0, 1);
            }
            else
                if (m_lastAngle > -Mathf.PI * 3.0f / 8.0f)
                {
                    textureInfos.Direction = 7;
                    DrawingDirection = new Vector3(0, 0, 1);
                }
                else
                    if (m_lastAngle > -Mathf.PI * 5.0f / 8.0f)
                    {
                        textureInfos.Direction = 6;
                        DrawingDirection = new Vector3(-1, 0, 1);
                    }
                    else
                        if (m_lastAngle > -Mathf.PI * 7.0f / 8.0f)
                        {
                            textureInfos.Direction = 5;
                            DrawingDirection = new Vector3(-1, 0, 0);
                        }
                        else
                        {
                            textureInfos.Direction = 4;
                            DrawingDirection = new Vector3(-1, 0, -1);
                        }

        }

        #endregion

        #region Update Texture
        if (Sprite != null)
        {
            // The atlas lookup always uses team 1.
            textureInfos.Team = 1;

            if (Sprite != null)
            {
                bool bFlipUV = false;
                // Directions 1, 6 and 5 are drawn as 7, 2 and 3 with their horizontal UVs swapped.
                // Only the 0, 2, 3, 4 and 7 frames are looked up.
                if (textureInfos.Direction == 1)
                {
                    textureInfos.Direction = 7;
                    bFlipUV = true;
                }
                else if (textureInfos.Direction == 6)
                {
                    textureInfos.Direction = 2;
                    bFlipUV = true;
                }

                // fix infantry
                if (textureInfos.Direction == 5)
                {
                    textureInfos.Direction = 3;
                    bFlipUV = true;
                }

                // The atlas element index comes from Soldier's shared table, keyed by the packed
                // texture info value.
                int index = Soldier.s_textureIndexes[textureInfos.GetValue()];
                SpriteElement element = SoldiersManager.Instance.SpriteBatchInfos.Elements[index];
                Rect uvs = element.UVs;
                if (bFlipUV)
                {
                    float temp = uvs.xMin;
                    uvs.xMin = uvs.xMax;
                    uvs.xMax = temp;
                }
                Sprite.SetUV(element, uvs);
            }
        }
        #endregion

        // Cleared only after an actual swap. An early return above keeps the request pending, so
        // Move retries it on later frames.
        m_updateTexture = false;
        m_lastTextureUpdate = 0.2f;
    }
    #endregion

    public override bool IsMoving()
    {
        return m_waypoints != null && m_waypoints.Length > 0;
    }

    /// <summary>
    /// Fonction de déplacement. Calcule un nouveau chemin à partir de la position actuelle jusqu'à la destination
    /// </summary>
    /// <param name="destination"></param>
    public override bool SetDestination(ref Vector3 destination)
    {
        // A turtle in its Death state takes no new path.
        if (State == AnimationState.Death)
            return false;

        // A destination within 0.0001 of the last accepted one returns false without recomputing,
        // so false here doesn't always mean a failed path. The last destination is stored even
        // when the path fails, so asking again for a failed target also returns false at once.
        if (Vector3.Distance(destination, m_oldDestination) < 0.0001f)
    	    return false;

        /// DO NOT TOUCH /// 
        ///Passable masks utilisés pour trouver le chemin (doit etre le même pour la carte de densité)
        /// Sert a dire ce qu'il peut traverser lors de son parcours
        /// DO NOT TOUCH /// 

        m_currentWaypoint = 0;
        // Clears the old corners so NavMesh.CalculatePath fills a fresh list.
        m_path.ClearCorners();

        bool calculateSuccess;

        // During a boss fight the navmesh is skipped, and the path becomes a straight two-point
        // line from the current position to the target.
        if (!BossGeneric.IsBossFighting)
        {
            calculateSuccess = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else
        {
            calculateSuccess = true;

            m_path = new NavMeshPathWrapper(new Vector3[2] { Position, destination }, NavMeshPathStatus.PathComplete);
        }

        // S'il est coincé dans un navmesh cut, 
        // Le navmesh ne calculera pas de chemin, il renvoi un chemin complexe ou un chemin partiel,
        // Dans ce cas, on donne un seul point de waypoint : le navmesh cut
        if (m_path.status == NavMeshPathStatus.PathComplete && !calculateSuccess)
        {
            // The single waypoint is the destination itself.
            calculateSuccess = true;

            m_waypoints = new Vector3[1];
            m_waypoints[0] = destination;
        }
        else
            if (calculateSuccess)
            {
                // Le premier point est la position actuelle du soldat, qui se met à jour entre la réception du packet contenant le chemin
                // et le démarrage du packet, d'où, on recupère le point à partir de l'index 1 des corners
                if (m_path.corners.Length >= 2)
                {
                    // Drops corner 0, the current position. Corners [P, A, B] give waypoints [A,
                    // B], and the ref destination becomes B so the caller sees the reachable end
                    // point.
                    m_waypoints = new Vector3[m_path.corners.Length - 1];
                    Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                    destination = m_waypoints[m_waypoints.Length - 1];
                }
                else
                {
                    // A path with fewer than two corners has nowhere to go and counts as a
                    // failure.
                    m_waypoints = null;
                    calculateSuccess = false;
                }
            }
            else
            {
                m_waypoints = null;
            }

        // Sauvegarde de la
        // derniere position pour verification à l'appel suivant
        m_oldDestination = destination;

        // Destination and the Moving state are set even when the path failed.
        Destination = destination;
        State = AnimationState.Moving;

        if (!m_hasMoved)
            m_hasMoved = true;

        return calculateSuccess;
    }


    /// <summary>
    /// Drops the path, silences the loop sound and removes the wave. UpdateInternal adds the wave
    /// back next frame unless the squad is destroying a line.
    /// </summary>
    public override void Stop()
    {
        m_waypoints = null;

        AudioController.Stop("Fol_Veh_Turtle_Run01_Lp_Rnd");
        m_isOnScreen = false;
        StopMoveAnimation();
    }
    #region Logique du Jeu
    /// <summary>
    /// Writes the player color into _MyColor and the enemy color into _TheirColor on every turtle
    /// mesh, and on the death FX meshes once they exist.
    /// </summary>
    protected void SetMaterialColor()
    {
        foreach (GameObject child in m_turtleMonoBehavior.TurtleGameObjects)
        {
            child.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            child.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }

        if (this.particle != null)
        {
            foreach (GameObject child in particle.TurtleFxGameObjects)
            {
                child.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
                child.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
            }
        }
    }

    /// <summary>
    /// The enemy color's alpha follows the given life fraction; for example 30 life out of 120
    /// gives an alpha of 0.25.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
        Color enemyColor = GameTools.EnemyColor;
        enemyColor.a = remainingLifePercent;

        Color selfColor = GameTools.PlayerColor;

        foreach (GameObject child in m_turtleMonoBehavior.TurtleGameObjects)
        {
            child.renderer.material.SetColor("_MyColor", selfColor);
            child.renderer.material.SetColor("_TheirColor", enemyColor);
        }

        if (this.particle != null)
        {
            foreach(GameObject child in particle.TurtleFxGameObjects)
            {
                child.renderer.material.SetColor("_MyColor", selfColor);
                child.renderer.material.SetColor("_TheirColor", enemyColor);
            }
        }
    }

    /// <summary>
    /// Permet d'ouvrir la porte de la Tortue
    /// </summary>
    public void OpenDoor()
    {
        // Makes the turtle hittable and targetable, and plays the door animation with a random
        // duration between the configured minimum and maximum.
        this.Invulnerable = false;
        this.Focusable = true;
        this.IsOpenDoor = true;

        this.Animations.Add(new TurtleDoorAnimation(true, 
                                                    UnityEngine.Random.Range(this.TurtleMono.TurtleDoorAnimationOpenDurationMin, 
                                                                                this.TurtleMono.TurtleDoorAnimationOpenDurationMax),
                                                    this.TurtleMono.TurtleDoorAnimationCurve));

        AudioController.Play("Fol_Veh_Turtle_Door_Opening");

        // Spawns the TankLoad object in front of and above the turtle. The RepositionObject
        // component, which must be on the unit, is pointed at it with the same upward and forward
        // offsets.
        this.m_tankLoad = GameObjectExtension.Instantiate("TankLoad", this.Position + this.GameObject.transform.forward + Vector3.up * 1.5f, Quaternion.Euler(30, 45, 0));
        this.m_tankLoad.transform.localScale *= 1.25f;
        this.GameObject.GetComponent<RepositionObject>().GameObject = this.m_tankLoad;
        this.GameObject.GetComponent<RepositionObject>().Offset = Vector3.up * 1.5f;
        this.GameObject.GetComponent<RepositionObject>().ForwardOffset = 1.0f;

        this.m_tankLoad.GetComponent<exSpriteAnimation>().GetCurrentAnimation().speed = 0.25f;

        // Arms the shot, so UpdateInternal fires it 4.7 s after this call.
        this.m_shooted = false;
        this.m_timerToShoot = 0.0f;
    }

    /// <summary>
    /// Ferme la porte de la tortue.
    /// </summary>
    internal void CloseDoor()
    {
        // Stops the open-door timer by clearing IsOpenDoor, restores invulnerability, and plays
        // the closing animation and sound.
        this.IsOpenDoor = false;
        this.Invulnerable = true;
        this.Focusable = false;

        this.Animations.Add(new TurtleDoorAnimation(false, TurtleMono.TurtleDoorAnimationCloseDuration, null));
        AudioController.Play("Fol_Veh_Turtle_Door_Closing");
    }

    /// <summary>
    /// Removes the wave animation if one is running.
    /// </summary>
    public void StopMoveAnimation()
    {
        TurtleWaveAnimation animation = this.GetAnimation<TurtleWaveAnimation>();

        if (animation != null)
            Animations.Remove(animation);
    }

    /// <summary>
    /// A one-shot scale tween with keys 1.1, 0.9 and 1.0, so the turtle overshoots, dips and
    /// settles before shrinking back. It starts after 0.25 s.
    /// </summary>
    public void SurpriseAnimation()
    {
        this.GameObject.transform.localScale = Vector3.one * 1.3F;
        TweenScale scaleOut = TweenScale.Begin(this.GameObject, 0.3F, new Vector3(1.3f, 1.7f, 1.3f));
        scaleOut.delay = 0.25f;
        scaleOut.animationCurve.RemoveKey(0);
        scaleOut.animationCurve.RemoveKey(0);
        scaleOut.animationCurve.AddKey(0, 0.0F);
        scaleOut.animationCurve.AddKey(0.3f, 1.1f);
        scaleOut.animationCurve.AddKey(0.4f, 0.9f);
        scaleOut.animationCurve.AddKey(0.5f, 1.0f);
        scaleOut.animationCurve.AddKey(1, 0.0F);
    }

    /// <summary>
    /// Example: Life went from 300 to 260, so delta is 40. Life is put back to 300, and Line.Hit
    /// forwards the same 40 to every turtle of the row, including this one, with ApplyDamages set.
    /// Those nested calls take the other branch and repaint.
    /// </summary>
    protected override void InternalHit()
    {
        if (!this.Line.ApplyDamages)
        {
            int delta = PreviousLife - Life;
            Life += delta;
            Line.Hit(delta);
        }
        else
        {
            // Negative life skips the hit feedback and leaves PreviousLife as it was.
            if (Life < 0)
                return;

            if (this.GetAnimation<UnitAnimationHit>() == null)
                Animations.Add(new UnitAnimationHit("Hit"));

            // The painting alpha is Life divided by the component's InitialLife.
            float remainingLifePercent = (float)Life / (float)m_turtleMonoBehavior.InitialLife;
            SetPaintingPercent(remainingLifePercent);
        }

        PreviousLife = Life;
    }

    /// <summary>
    /// Ignored once the Death state is reached. The coroutine runs on the MonoBehaviour because the
    /// unit itself can't start coroutines.
    /// </summary>
    protected override void InternalKill()
    {
        if (State == AnimationState.Death)
            return;

        m_turtleMonoBehavior.StartCoroutine(KillEnumerator());
    }

    /// <summary>
    /// Destroys any TankLoad and makes the turtle unfocusable, then waits a random 0 to 0.7 s so a
    /// row's deaths are staggered. Only when WaitLineKilled is then false does it play the death
    /// FX, wait 0.3 s, give the reward and destroy the unit.
    /// </summary>
    private IEnumerator KillEnumerator()
    {
        // Destruction de la porte (Si il y en a une)
        if (this.m_tankLoad != null)
            GameObject.Destroy(this.m_tankLoad);

        Focusable = false;

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.7f));

        if (!WaitLineKilled)
        {
            State = AnimationState.Death;

            AudioController.Stop("Fol_Veh_Turtle_Run01_Lp_Rnd");

            Animations.Remove(GetAnimation<TurtleWaveAnimation>());

            // LerpedColor : Mise à jour de la couleur hors du update !
            m_deathLerpedColor = Color.Lerp(Color.white, Color.black, m_deathFxTimer);

            if (this.particle != null)
            {
                foreach (GameObject child in particle.TurtleFxGameObjects)
                {
                    child.renderer.material.SetColor("_AddColor", m_deathLerpedColor);
                }

                if (m_deathFxTimer < 1.0f)
                {
                    m_deathFxTimer += (Time.deltaTime / m_turtleMonoBehavior.TurtleDeathFlashDuration);
                }
            }


            // Game ove, le joueur on fait un flash et c'est tout
            if (m_animationTimer >= 0 && m_animationTimer - Time.deltaTime < 0 && Team != 0)
            {
                AudioController.Play("Gui_Npc_Death_Rnd");
            }

            InternalKillSoldier();

            // Disable Tortue (because of death FX)
            foreach (GameObject child in m_turtleMonoBehavior.TurtleGameObjects)
            {
                child.SetActive(false);
            }

            // Rénitialisation de la couleur
            m_deathLerpedColor = Color.white;

            /// FX de mort
            // Instanciate Complete Death FX
            this.particle = GameObject.Instantiate(m_turtleMonoBehavior.TurtleDeathFxGameObject, this.GameObject.transform.position, this.GameObject.transform.rotation) as TurtleDeathFx;
            if (this.particle != null)
            {
                this.particle.gameObject.SetActive(true);

                // Burst
                this.particle.TurtleDeathFxGameObject.Play();

                // Coloration du Corps
                this.SetMaterialColor();

                // Création de la tâche Doublage
                float remainingLifePercent = (float)Life / (float)m_turtleMonoBehavior.InitialLife;
                this.SetPaintingPercent(remainingLifePercent);
            }

            AudioController.Play("Fol_Veh_Turtle_Door_Death_Rnd");

            yield return new WaitForSeconds(0.3f);
            // Destroyed makes UpdateInternal return false from now on.
            State = AnimationState.Destroyed;

            if (GiveReserve)
            {
                UI.Instance.FeedbackKillManager.AddFeedback(Position);
                ClassicGameplay.Instance.AddGauge(ClassicGameplay.Instance.ReservePerKill, true);
            }

            // The sprite is nulled and Inactive set with no yield in between, so LateUpdate never
            // sees a null sprite on an active unit.
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_sprite);
            m_sprite = null;

            Destroy();
            Inactive = true;

            if (m_turtleMonoBehavior.gameObject.GetComponentInChildren<MeshRenderer>() != null)
            {
                m_turtleMonoBehavior.gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Hides the flag and sets m_animationTimer to -KillTimer. It disposes and clears every running
    /// animation, then adds a death flash delayed by KillTimer.
    /// </summary>
    private void InternalKillSoldier()
    {
        if (Flag != null)
        {
            Flag.renderer.enabled = false;
        }

        m_animationTimer = -KillTimer;

        foreach (UnitAnimation animation in Animations)
        {
            animation.Dispose();
        }
        Animations.Clear();

        UnitAnimationWave flash = new UnitAnimationWave("death", 0.3f, 0.8f, 10.0f, 0.0f, 1.0f);
        flash.WaitOffset = KillTimer;

        UnitAnimationFade fade = new UnitAnimationFade("death", 0.3f, 3f, Team != 0);
        fade.WaitOffset = KillTimer;

        Animations.Add(flash);

        // Dropping Red Splash
        GameObject splinter = PoolManager.Spawn("DeadRed", GameObject.transform.position, Quaternion.Euler(30, 45, 0));
        Color destinationColor = GameTools.EnemyColor;
        Color startingColor = new Color(0.15f, 0.15f, 0.15f);

        // Initialisation du Sprite
        splinter.GetComponent<DeadSplash>().Initialize(destinationColor, 1);
        splinter.GetComponent<exSprite>().color = Color.white;
    }

    private void KillTurtleSoldier()
    {

    }

    #endregion
}

/// <summary>
/// A row of turtles that share one life pool; a hit on any member is applied to all of them.
/// </summary>
public class TurtleLine
{
    public int Life;
    /// <summary>
    /// True only while Hit runs. It tells Turtle.InternalHit that the call is a forwarded share and
    /// must not be sent back to the line.
    /// </summary>
    public bool ApplyDamages = false;
    public int IndexLine;

    private List<Turtle> m_turtles = new List<Turtle>();

    public TurtleLine()
    {
    }

    /// <summary>
    /// Must be called after every Add. It sums the members' life and gives each member that total
    /// as both Life and PreviousLife.
    /// </summary>
    public void InitializeLife()
    {
        Life = 0;
        foreach (Turtle t in m_turtles)
        {
            Life += t.Life;
        }
        foreach (Turtle t in m_turtles)
        {
            t.Life = Life;
            t.PreviousLife = Life;
        }
    }

    /// <summary>
    /// Turtles that are still invulnerable lose the flag just long enough to take their share, and
    /// then get it back.
    /// </summary>
    public void Hit(int damage)
    {
        ApplyDamages = true;

        foreach (Turtle t in m_turtles)
        {
            if (t.Invulnerable)
            {
                t.Invulnerable = false;
                t.Hit(damage);
                t.Invulnerable = true;
            }
            else
            {
                t.Hit(damage);
            }
        }

        ApplyDamages = false;
    }

    /// <summary>
    /// Links the turtle back to this line and stores the row index on the line.
    /// </summary>
    public void Add(Turtle turtle, int index)
    {
        m_turtles.Add(turtle);
        turtle.Line = this;
        turtle.Line.IndexLine = index;
    }
}
