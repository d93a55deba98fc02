/*
 * Drives one sprite-rendered infantry unit. Initialize builds the shared texture table and sets up
 * the batched sprite, the flag and the spawn animation. After that UpdateInternal runs each frame:
 * it plays attached animations, counts down after death, moves along waypoints, applies push or
 * anchor pull, and writes position, draw layer, flag and texture to the sprite. SetDestination
 * fills m_waypoints from a navmesh path held in one static wrapper that every soldier shares, and
 * that array is the moving state read elsewhere. FindTarget and Shoot pick and fire at enemies
 * with range checks and line-of-sight raycasts. The texture is chosen from LookAt's heading
 * through SetDirection, mirroring and TextureInfos keys, and m_updateTexture marks when that work
 * is due.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Soldier : Unit
{
    /// <summary>
    /// Within this class m_animationState changes only to Death, in InternalKill. Death blocks
    /// selection changes and switches UpdateInternal to the removal countdown.
    /// </summary>
    public enum AnimationState
    {
        None,
        Selection,
        Moving,
        EndMoving,
        Death,
        Reviving,
        Explosion
    }

    protected const float BulletSpeedMin = 40f;
    protected const float BulletSpeedMax = 80f;

    /// <summary>
    /// Minus a quarter turn in radians, added to the atan2 heading in LookAt. Direction (1,0,1)
    /// gives atan2 = π/4, and adding this offset gives 0, which is sector 0 in SetDirection.
    /// </summary>
    public const float CameraRotationOffset = -0.7853982f;

    /// <summary>
    /// Taken from the flag in Initialize and enabled there. While it stays enabled, UpdateFlag
    /// edits its from/to vectors instead of writing the flag's scale directly.
    /// </summary>
    private TweenScale m_tweenScale;
    /// <summary>
    /// True when the applicable skin name is one of the two listed in Initialize. Such soldiers get
    /// the glide animation instead of the move wave, unless they are special units.
    /// </summary>
    private bool m_glidingPigment;

    public bool AccelerateSplashDisappearance;

    /// <summary>
    /// Added to the computed draw layer in InitializeSprite and UpdateInternal, shifting this
    /// soldier's order among sprites at the same spot.
    /// </summary>
    protected int m_sortingOffset;

    /// <summary>
    /// Raw direction last passed to LookAt, before the camera offset is applied.
    /// </summary>
    public Vector3 LookDirection;
    public string CurrentTextureName;

    public override float Spacing
    {
        get
        {
            return 2f;
        }
    }

    public override float Radius
    {
        get
        {
            return 2.5f;
        }
    }

    /// <summary>
    /// Waypoints stay non-null from a successful SetDestination until the anchor reaches the last
    /// one, Stop is called, or a failed path clears them.
    /// </summary>
    public override bool HasDestination
    {
        get
        {
            return this.m_waypoints != null;
        }
    }

    /// <summary>
    /// Exposes the anchor point that walks the waypoint path. UpdatePushForce pulls the drawn
    /// Position toward it.
    /// </summary>
    public override Vector3 TargetPosition
    {
        get
        {
            return this.m_targetPosition;
        }
        set
        {
            this.m_targetPosition = value;
        }
    }

    public Sprite Sprite
    {
        get
        {
            return this.m_sprite;
        }
    }

    /// <summary>
    /// One path wrapper shared by every soldier. SetDestination clears and refills it on each call,
    /// so its corners hold only until the next call by any soldier. ResetNavMesh nulls it and the
    /// next Initialize recreates it.
    /// </summary>
    private static Assets.Code.Gameplay.AI.NavMeshPathWrapper s_path;

    private static int s_globalIndex;

    /// <summary>
    /// Taken from s_globalIndex, which each Initialize increments, so every initialized soldier
    /// gets a different value.
    /// </summary>
    private int m_index;

    private bool m_selected;

    private Sprite m_sprite;

    /// <summary>
    /// Default sprite width and height captured in Initialize so ResetSpriteSize can restore them
    /// after the sprite is resized.
    /// </summary>
    private float m_xDefaultSpriteSize;

    private float m_yDefaultSpriteSize;

    public bool GoOutOfScreen;

    /// <summary>
    /// Dirty flag for the sprite's UVs. Hits, selection, team changes and heading-sector changes
    /// set it, and UpdateTexture clears it on its normal path.
    /// </summary>
    private bool m_updateTexture;

    protected Soldier.AnimationState m_animationState;

    /// <summary>
    /// Set to minus KillTimer by InternalKill. The death branch adds deltaTime each frame and
    /// removes the soldier once the value exceeds 0.3.
    /// </summary>
    private float m_animationTimer;

    /// <summary>
    /// Remaining path points, indexed by m_currentWaypoint. Null means not moving.
    /// </summary>
    protected Vector3[] m_waypoints;

    private int m_currentWaypoint;

    /// <summary>
    /// Heading in radians after the camera offset, kept within [-π, π]. It is float.MaxValue before
    /// the first LookAt.
    /// </summary>
    protected float m_lastAngle;

    /// <summary>
    /// Phase in [0, 2π] passed to the glide and move animations. Each soldier draws its own value.
    /// </summary>
    private float m_randomMoveOffset;

    private Vector3 m_targetPosition;

    public bool ExplodeOnKill = true;

    /// <summary>
    /// Static scratch list, cleared and refilled inside FindTarget. Its contents are meaningful
    /// only during that call.
    /// </summary>
    protected static readonly List<Unit> s_unitsToShoot = new List<Unit>();

    /// <summary>
    /// Multiplies the per-frame step of both the drawn position and the anchor. UpdateWallAvoidance
    /// sets it, and it returns to 1 when m_boostIndex reaches zero.
    /// </summary>
    public float m_speedBoost = 1f;

    /// <summary>
    /// Decremented each time the anchor reaches a waypoint. It starts at 0, so it lands exactly on
    /// zero only after UpdateWallAvoidance has set it to 2, that is, two waypoints later.
    /// </summary>
    private int m_boostIndex;

    private float m_avoidanceTimer;

    /// <summary>
    /// When false, no glide or move animation is added or extended during updates.
    /// </summary>
    protected bool m_moveAnimationEnabled = true;

    /// <summary>
    /// Maps a direction index (0..7, in the order of s_textureNames) to the digit appended after
    /// "_000" on override textures. Index 3 gives "_0001".
    /// </summary>
    public static int[] s_textureDirections;

    public static string[] s_textureNames;

    /// <summary>
    /// Maps TextureInfos.GetValue() keys to sprite-batch element indexes. InitializeTextures fills
    /// it once for all soldiers.
    /// </summary>
    public static Dictionary<int, int> s_textureIndexes;

    /// <summary>
    /// The static constructor runs before the first use of Soldier and reads
    /// SoldiersManager.Instance, so that manager must exist by then. The name array's order (top,
    /// top-left, left, bottom-left, bottom, bottom-right, right, top-right) defines direction
    /// indices 0..7 for InitializeTextures and SetDirection.
    /// </summary>
    static Soldier()
    {
        Soldier.s_textureDirections = new int[]
        {
            6,
            7,
            8,
            1,
            2,
            3,
            4,
            5
        };
        Soldier.s_textureNames = new string[]
        {
            SoldiersManager.Instance.TextureTopName,
            SoldiersManager.Instance.TextureTopLeftName,
            SoldiersManager.Instance.TextureLeftName,
            SoldiersManager.Instance.TextureBottomLeftName,
            SoldiersManager.Instance.TextureBottomName,
            SoldiersManager.Instance.TextureBottomRightName,
            SoldiersManager.Instance.TextureRightName,
            SoldiersManager.Instance.TextureTopRightName
        };
    }

    public override void Initialize()
    {
        // Only the first soldier to initialize builds the table; all later ones reuse it.
        if (Soldier.s_textureIndexes == null)
        {
            this.InitializeTextures();
        }
        List<string> list = new List<string>();
        list.Add("SoldierSkin_704");
        list.Add("SoldierSkin_708");
        // For team 0 the skin name comes from the player object, with PlayerPrefs as the fallback
        // when no player exists. Every other team reads SkinMacroBuilder's skin.
        if (this.Team == 0)
        {
            if (GameTools.Player != null)
            {
                this.m_glidingPigment = list.Contains(GameTools.Player.SoldierSkinName);
            }
            else
            {
                this.m_glidingPigment = list.Contains(PlayerPrefs.GetString("SoldierSkin"));
            }
        }
        else
        {
            this.m_glidingPigment = list.Contains(SkinMacroBuilder.SoldierSkin);
        }
        if (Soldier.s_path == null)
        {
            Soldier.s_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper();
        }
        this.m_index = Soldier.s_globalIndex++;
        // The anchor starts at the current position, so UpdatePushForce has nothing to pull until
        // a path moves it.
        this.m_targetPosition = this.Position;
        this.m_xDefaultSpriteSize = this.UnitSizeX;
        this.m_yDefaultSpriteSize = this.UnitSizeY;
        // Sentinel angle. Until LookAt runs, SetDirection maps it to direction 4 and
        // UpdateFlagPosition returns its default offset.
        this.m_lastAngle = float.MaxValue;
        this.m_randomMoveOffset = UnityEngine.Random.Range(0f, 6.28318548f);
        // While this spawn animation is attached, UpdateInternal returns before any movement, and
        // Select adds no select wave.
        UnitAnimationSpawn unitAnimationSpawn = new UnitAnimationSpawn("spawn", 0.1f, 6f);
        unitAnimationSpawn.WaitOffset = 0.3f;
        this.Animations.Add(unitAnimationSpawn);
        this.Squad.m_waitForMove = 0.7f;
        // The flag is set up before InitializeSprite, so UpdateFlag runs while m_sprite is still
        // null. Its hidden check returns early only for an existing hidden sprite.
        if (this.Flag != null)
        {
            this.m_tweenScale = this.Flag.GetComponent<TweenScale>();
            this.m_tweenScale.enabled = true;
            this.UpdateFlag();
        }
        this.InitializeSprite();
    }

    /// <summary>
    /// Builds 3 team variants × 2 selection states × 3 damage states × 8 directions = 144 candidate
    /// names. For example, l=0, k=1, j=1, i=1 gives TextureTopName + "_d_s_r". Only names the
    /// sprite batch knows get a key.
    /// </summary>
    private void InitializeTextures()
    {
        Soldier.s_textureIndexes = new Dictionary<int, int>();
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    for (int l = 0; l < 8; l++)
                    {
                        string textureName = Soldier.s_textureNames[l];
                        // Damage index k chooses the suffix: 0 gives "_a", 1 gives "_d", 2 gives
                        // "_b". These match TextureInfos.Damage as set in UpdateTexture.
                        if (k == 1)
                        {
                            textureName += "_d";
                        }
                        else if (k == 2)
                        {
                            textureName += "_b";
                        }
                        else
                        {
                            textureName += "_a";
                        }
                        if (j == 1)
                        {
                            textureName += "_s";
                        }
                        if (i == 1)
                        {
                            textureName += "_r";
                        }
                        else if (i == 2)
                        {
                            textureName += "_black";
                        }
                        int indexByName = SoldiersManager.Instance.SpriteBatchInfos.GetIndexByName(textureName);
                        // GetIndexByName returns -1 for unknown names. Those combinations are
                        // skipped, so UpdateTexture's dictionary lookup works only for
                        // combinations that were found here.
                        if (indexByName != -1)
                        {
                            Soldier.TextureInfos textureInfos = default(Soldier.TextureInfos);
                            textureInfos.Damage = k;
                            textureInfos.Direction = l;
                            textureInfos.Selected = j;
                            textureInfos.Team = i;
                            Soldier.s_textureIndexes.Add(textureInfos.GetValue(), indexByName);
                        }
                    }
                }
            }
        }
    }

    private void InitializeSprite()
    {
        this.m_updateTexture = true;
        // The placeholder texture name is replaced right away by UpdateTexture through SetUV.
        this.m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(this.UnitSizeX, this.UnitSizeY, "soldat_static0001_a_r", this.Position);
        this.Sprite.Anchor = global::Sprite.EnumAnchor.Bottom;
        // The sprite starts fully transparent (zero alpha).
        this.Sprite.SetColor(new Color(0f, 0f, 0f, 0f));
        // Bounds are recomputed after adding the sprite, before its UVs and layer are set.
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
        if (this.m_updateTexture)
        {
            this.UpdateTexture();
        }
        // The layer falls as x+z grows, and x−z breaks ties. With position (2,0,3) and zero
        // drawing offset: (5)·1000 + 2 − 3 = 4999, giving a layer of −4999 plus m_sortingOffset.
        this.Sprite.SetDrawLayer(-(int)((this.Position.x + this.Position.z + this.DrawingOffset.x + this.DrawingOffset.z) * 1000f + this.Position.x - this.Position.z + this.DrawingOffset.x - this.DrawingOffset.z) + this.m_sortingOffset);
    }

    /// <summary>
    /// Stop runs first so no old waypoints survive. The drawn Position includes DrawingOffset,
    /// while the anchor takes the raw position.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        this.Stop();
        this.Position = position + this.DrawingOffset;
        this.m_targetPosition = position;
        this.Destination = this.Position;
    }

    /// <summary>
    /// Special units keep their Life unless they are leaders. Leaders always get LeaderLife,
    /// because that assignment runs after the first one and overrides it.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        if (!this.IsSpecialUnit)
        {
            this.Life = teamInfos.Life;
        }
        if (this.IsLeader)
        {
            this.Life = teamInfos.LeaderLife;
        }
        this.m_updateTexture = true;
    }

    public void OverrideTeamInformation(TeamInformation teaminfos)
    {
        this.SetTeamInformation(teaminfos);
        // Life is applied from the argument before the stored team information is replaced.
        this.m_teamInformation = teaminfos;
    }

    public override void LateUpdate()
    {
        this.UpdateLateAnimations();
    }

    /// <summary>
    /// Per-frame update. It returns true early while dying, while spawning or when stopMove is set.
    /// Otherwise it returns whether waypoints remain after this frame's movement.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        // Iterates backward so RemoveAt does not skip the element that shifts into the removed
        // slot. Any animation whose Update returns false is dropped.
        for (int i = this.Animations.Count - 1; i >= 0; i--)
        {
            if (!this.Animations[i].Update(this, Time.deltaTime))
            {
                this.Animations.RemoveAt(i);
            }
        }
        if (this.Flag != null)
        {
            // The flag is shown only while the sprite is visible. The death branch below forces it
            // hidden.
            this.Flag.renderer.enabled = !this.Sprite.hidden;
        }
        if (this.m_animationState == Soldier.AnimationState.Death)
        {
            if (this.Flag != null)
            {
                this.Flag.renderer.enabled = false;
            }
            // The timer increases by deltaTime each frame, so the window [0, deltaTime) catches
            // the frame where it first turns non-negative. The death sound plays once that frame,
            // for non-player teams only.
            if (this.m_animationTimer >= 0f && this.m_animationTimer - Time.deltaTime < 0f && this.Team != 0)
            {
                AudioController.Play("Gui_Npc_Death_Rnd");
            }
            // The total delay after the kill is KillTimer + 0.3 seconds. Enemy kills with
            // GiveReserve add the kill feedback and the gauge before the sprite is removed.
            if (this.m_animationTimer > 0.3f)
            {
                if (this.Team != 0 && this.GiveReserve)
                {
                    UI.Instance.FeedbackKillManager.AddFeedback(this.Position);
                    ClassicGameplay.Instance.AddGauge(ClassicGameplay.Instance.ReservePerKill, true);
                }
                SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(this.Sprite);
                this.Destroy();
            }
            this.m_animationTimer += Time.deltaTime;
            return true;
        }
        if (this.GetAnimation<UnitAnimationSpawn>() != null)
        {
            return true;
        }
        if (stopMove)
        {
            return true;
        }
        if (!this.IsParalyzed)
        {
            this.UpdatePushForce();
        }
        float targetSqrDistance = 0f;
        if (this.Target != null)
        {
            targetSqrDistance = (this.Position - this.Target.Position).sqrMagnitude;
        }
        // ShootRange/2·ShootRange/2 equals (ShootRange/2)². With ShootRange 20, a target of the
        // squad's target squad within 10 units stops the soldier, unless that squad is flagged
        // KillSquad.
        if (this.Squad.TargetSquad != null && this.Target != null && this.Target.Squad == this.Squad.TargetSquad && targetSqrDistance <= this.TeamInformation.ShootRange / 2f * this.TeamInformation.ShootRange / 2f && !this.Target.Squad.KillSquad)
        {
            this.Stop();
        }
        // StopToFire uses the same half-range test. The soldier does not advance this frame and
        // only refreshes the idle glide. This branch takes priority over waypoint movement.
        if (this.TeamInformation.StopToFire && this.Target != null && targetSqrDistance <= this.TeamInformation.ShootRange / 2f * this.TeamInformation.ShootRange / 2f)
        {
            if (this.m_glidingPigment && !this.IsSpecialUnit && this.m_moveAnimationEnabled)
            {
                UnitAnimationGlide animation = this.GetAnimation<UnitAnimationGlide>();
                if (animation == null)
                {
                    this.Animations.Add(new UnitAnimationGlide("glide", 1f, 0.003f, 1f, this.m_randomMoveOffset));
                }
                else if (animation.Name == "glide")
                {
                    animation.ChangeParameter(1f, 0.08f);
                    animation.TimeEnd = animation.Timer + 0.1f;
                }
            }
            this.Squad.IsStoppedToFire = true;
        }
        else if (this.m_waypoints != null)
        {
            // Clears an exhausted path without calling DestinationReached, for example when the
            // index was already past the end.
            if (this.m_currentWaypoint >= this.m_waypoints.Length)
            {
                this.m_waypoints = null;
                this.m_currentWaypoint = 0;
            }
            else if (!this.IsParalyzed)
            {
                if (this.m_moveAnimationEnabled)
                {
                    if (this.m_glidingPigment && !this.IsSpecialUnit)
                    {
                        UnitAnimationGlide animation2 = this.GetAnimation<UnitAnimationGlide>();
                        if (animation2 == null)
                        {
                            this.Animations.Add(new UnitAnimationGlide("glide", 1f, 0.03f, 3f, this.m_randomMoveOffset));
                        }
                        else if (animation2.Name == "glide")
                        {
                            animation2.ChangeParameter(3f, 0.3f);
                            animation2.TimeEnd = animation2.Timer + 0.1f;
                        }
                    }
                    else
                    {
                        UnitAnimationWave animation3 = this.GetAnimation<UnitAnimationWave>();
                        if (animation3 == null)
                        {
                            this.Animations.Add(new UnitAnimationWave("move", 0.1f, 0.3f, 10f, this.m_randomMoveOffset, 1f));
                        }
                        else if (animation3.Name == "move")
                        {
                            animation3.TimeEnd = animation3.Timer + 0.1f;
                        }
                    }
                }
                Vector3 waypoint = this.m_waypoints[this.m_currentWaypoint];
                Vector3 toWaypoint = waypoint - this.Position;
                toWaypoint.y = 0f;
                float sqrDistance = toWaypoint.sqrMagnitude;
                // Example: speed 10, deltaTime 0.02 and boost 1 give a step of 0.2. With the
                // waypoint 5 units away, the scale is 0.2/5 = 0.04, so x and z advance 0.2 units
                // toward it.
                float step = this.TeamInformation.SoldierSpeed * Time.deltaTime * this.m_speedBoost;
                if (sqrDistance > step * step)
                {
                    float stepScale = step / Mathf.Sqrt(sqrDistance);
                    this.Position.x = this.Position.x + stepScale * toWaypoint.x;
                    this.Position.y = 0f;
                    this.Position.z = this.Position.z + stepScale * toWaypoint.z;
                    // The heading is updated only while actually moving. Snapping onto the
                    // waypoint leaves the facing as it was.
                    this.LookAt(toWaypoint, false);
                }
                else
                {
                    this.Position.x = waypoint.x;
                    this.Position.y = 0f;
                    this.Position.z = waypoint.z;
                }
                // The anchor advances toward the same waypoint by the same step. The waypoint
                // index moves on only when the anchor arrives, not when the drawn position does.
                toWaypoint = waypoint - this.m_targetPosition;
                toWaypoint.y = 0f;
                sqrDistance = toWaypoint.sqrMagnitude;
                step = this.TeamInformation.SoldierSpeed * Time.deltaTime * this.m_speedBoost;
                if (sqrDistance > step * step)
                {
                    float anchorStepScale = step / Mathf.Sqrt(sqrDistance);
                    this.m_targetPosition = new Vector3(this.m_targetPosition.x + anchorStepScale * toWaypoint.x, this.Position.y, this.m_targetPosition.z + anchorStepScale * toWaypoint.z);
                }
                else
                {
                    this.m_targetPosition = waypoint;
                    this.m_currentWaypoint++;
                    this.m_boostIndex--;
                    if (this.m_boostIndex == 0)
                    {
                        this.m_speedBoost = 1f;
                    }
                    // DestinationReached fires once, on the frame the anchor reaches the final
                    // waypoint.
                    if (this.m_currentWaypoint >= this.m_waypoints.Length)
                    {
                        this.m_waypoints = null;
                        this.DestinationReached();
                    }
                }
            }
            // Set false only after the waypoint branch, including when paralyzed. The other two
            // branches set it true.
            this.Squad.IsStoppedToFire = false;
        }
        else
        {
            if (this.m_glidingPigment && !this.IsSpecialUnit && this.m_moveAnimationEnabled)
            {
                UnitAnimationGlide animation4 = this.GetAnimation<UnitAnimationGlide>();
                if (animation4 == null)
                {
                    this.Animations.Add(new UnitAnimationGlide("glide", 1f, 0.003f, 1f, this.m_randomMoveOffset));
                }
                else if (animation4.Name == "glide")
                {
                    animation4.ChangeParameter(1f, 0.08f);
                    animation4.TimeEnd = animation4.Timer + 0.1f;
                }
            }
            this.Squad.IsStoppedToFire = true;
        }
        if (this.UpdateRotation)
        {
            this.Sprite.SetRotation(this.Rotation);
            this.UpdateRotation = false;
        }
        // Sprite position and layer are written every frame from Position plus DrawingOffset,
        // using the same layer formula as InitializeSprite.
        this.Sprite.SetPosition(this.Position + this.DrawingOffset, false);
        this.Sprite.SetDrawLayer(-(int)((this.Position.x + this.Position.z + this.DrawingOffset.x + this.DrawingOffset.z) * 1000f + this.Position.x - this.Position.z + this.DrawingOffset.x - this.DrawingOffset.z) + this.m_sortingOffset);
        if (this.Flag != null)
        {
            this.UpdateFlag();
        }
        if (this.m_updateTexture)
        {
            this.UpdateTexture();
        }
        return this.m_waypoints != null;
    }

    /// <summary>
    /// Hook called from UpdateInternal when the anchor reaches the last waypoint. It does nothing
    /// in this class.
    /// </summary>
    protected virtual void DestinationReached()
    {
    }

    /// <summary>
    /// Reads m_waypoints[m_currentWaypoint], so it needs a non-null path with a current waypoint.
    /// It casts at random intervals of 0.3–0.6 s, not every frame.
    /// </summary>
    private void UpdateWallAvoidance()
    {
        this.m_avoidanceTimer -= Time.deltaTime;
        if (this.m_avoidanceTimer > 0f)
        {
            return;
        }
        this.m_avoidanceTimer = UnityEngine.Random.Range(0.3f, 0.6f);
        Vector3 waypoint = this.m_waypoints[this.m_currentWaypoint];
        Vector3 heading = waypoint - this.Position;
        heading.y = 0f;
        heading.Normalize();
        RaycastHit raycastHit;
        Ray ray = new Ray(this.Position, heading);
        // Looks up to 10 units along the flat heading, against the "Avoid" layer only.
        if (Physics.Raycast(ray, out raycastHit, 10f, 1 << LayerMask.NameToLayer("Avoid")))
        {
            Debug.DrawLine(this.Position, this.Position + heading * 10f, Color.red, 0.5f);
            CapsuleCollider capsuleCollider = raycastHit.collider as CapsuleCollider;
            List<Vector3> list = new List<Vector3>(this.m_waypoints);
            // Inserts two detour points before the current waypoint. The first sits three collider
            // radii to the left of the hit point (perpendicular (−z,0,x)); the second sits three
            // radii past the hit point along the heading.
            list.Insert(this.m_currentWaypoint, raycastHit.point + new Vector3(-heading.z, 0f, heading.x) * capsuleCollider.radius * 3f);
            list.Insert(this.m_currentWaypoint + 1, raycastHit.point + heading * capsuleCollider.radius * 3f);
            Debug.DrawLine(this.Position, list[this.m_currentWaypoint], Color.green, 0.5f);
            Debug.DrawLine(list[this.m_currentWaypoint], list[this.m_currentWaypoint + 1], Color.green, 0.5f);
            this.m_waypoints = list.ToArray();
            // The boost is detour length over direct distance. With a detour of 12 and a direct
            // distance of 10, the speed becomes 1.2×, so the detour takes as long as the direct
            // route would. The boost lasts for two waypoints.
            float detourLength = Vector3.Distance(this.Position, list[this.m_currentWaypoint]) + Vector3.Distance(list[this.m_currentWaypoint], list[this.m_currentWaypoint + 1]);
            float directDistance = Vector3.Distance(this.Position, list[this.m_currentWaypoint + 1]);
            this.m_boostIndex = 2;
            this.m_speedBoost = detourLength / directDistance;
        }
    }

    /// <summary>
    /// Returns when the sprite exists and is hidden. Otherwise it places the flag and resets
    /// FlagOffset.
    /// </summary>
    private void UpdateFlag()
    {
        if (this.Sprite != null && this.Sprite.hidden)
        {
            return;
        }
        Vector3 lastDestination = this.Squad.LastDestination;
        // Compares x−z of the squad's last destination with x−z of its center of mass. If the
        // destination's value is more than 0.1 larger, the flag is mirrored through a negative X
        // scale and takes the first position offset.
        float destinationDiagonal = lastDestination.x - this.Squad.LastDestination.z;
        Vector3 centerOfMass = this.Squad.CenterOfMass;
        float centerDiagonal = centerOfMass.x - this.Squad.CenterOfMass.z;
        if (destinationDiagonal - centerDiagonal > 0.1f)
        {
            if (!this.m_tweenScale.enabled)
            {
                this.Flag.transform.localScale = new Vector3(-0.9f, 0.9f, 0.9f);
            }
            else
            {
                // While the tween is enabled, only its endpoints change: Y scale grows from 0 to
                // 0.9 with the chosen X sign.
                this.m_tweenScale.from = new Vector3(-0.9f, 0f, 0.9f);
                this.m_tweenScale.to = new Vector3(-0.9f, 0.9f, 0.9f);
            }
            this.Flag.transform.position = this.FlagOffset + this.Position + this.UpdateFlagPosition() + new Vector3(0f, -2.0827918f, 0f);
        }
        else
        {
            if (!this.m_tweenScale.enabled)
            {
                this.Flag.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            else
            {
                this.m_tweenScale.from = new Vector3(0.9f, 0f, 0.9f);
                this.m_tweenScale.to = new Vector3(0.9f, 0.9f, 0.9f);
            }
            this.Flag.transform.position = this.FlagOffset + this.Position + this.UpdateFlagPosition() + new Vector3(0.98f, -1.9827919f, -1.06f);
        }
        // FlagOffset is consumed on each call, so an offset set elsewhere affects only one
        // placement.
        this.FlagOffset = Vector3.zero;
    }

    /// <summary>
    /// A push force overrides the anchor pull until its timer drops below zero. After that the
    /// soldier drifts back toward the anchor.
    /// </summary>
    private void UpdatePushForce()
    {
        if (this.PushForce != null)
        {
            this.PushForce.Timer -= Time.deltaTime;
            this.Position += this.PushForce.Direction * Time.deltaTime;
            if (this.PushForce.Timer < 0f)
            {
                this.PushForce = null;
            }
        }
        else
        {
            float pullFactor = Time.deltaTime * 8f;
            // 0.04 is 0.2 squared, so within 0.2 units on XZ the soldier counts as arrived and
            // GenericTool.SetXZ is used instead of the pull.
            if (GenericTool.GetDistanceWithoutYSq(this.m_targetPosition, this.Position) < 0.040000003f)
            {
                GenericTool.SetXZ(this.Position, this.m_targetPosition);
            }
            else
            {
                Vector3 toAnchor = this.m_targetPosition - this.Position;
                toAnchor.y = 0f;
                // The pull grows with the squared distance and is capped at 20. At distance 1,
                // with deltaTime 0.02 and PushBackSpeed 1, it is 1·0.16·1 = 0.16 units this frame.
                float pull = Mathf.Min(20f, toAnchor.sqrMagnitude * pullFactor * this.TeamInformation.PushBackSpeed);
                this.Position += pull * toAnchor.normalized;
            }
        }
    }

    public override bool IsMoving()
    {
        return this.m_waypoints != null && this.m_waypoints.Length > 0;
    }

    /// <summary>
    /// Returns true without changing anything when the soldier cannot move or the shared path is
    /// null after ResetNavMesh. On a found path it rewrites the caller's destination to the final
    /// waypoint. It returns false and clears the waypoints when no usable path exists.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        if (!this.CanMove || Soldier.s_path == null)
        {
            return true;
        }
        this.OffsetFromWantedPosition = Vector3.zero;
        this.m_currentWaypoint = 0;
        // The static wrapper is cleared before reuse, because every soldier fills the same
        // instance.
        Soldier.s_path.ClearCorners();
        // Enemies without an AI tree, or forced off pathfinding, walk straight to the destination
        // as a single waypoint.
        if (this.Team != 0 && (this.Squad.AITree == null || this.Squad.ForceDontUsePathfinding))
        {
            this.m_waypoints = new Vector3[1];
            this.m_waypoints[0] = destination;
            this.Destination = destination;
            return true;
        }
        bool pathFound;
        if (!BossGeneric.IsBossFighting)
        {
            if (Soldier.s_path == null)
            {
                Soldier.s_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper();
            }
            pathFound = NavMesh.CalculatePath(this.Position, destination, SoldiersManager.NavmeshPassableMask, Soldier.s_path.NavPath);
        }
        else
        {
            pathFound = true;
            // During a boss fight the navmesh is skipped. A new two-corner complete path (start,
            // destination) replaces the shared wrapper.
            Soldier.s_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper(new Vector3[]
            {
                this.Position,
                destination
            }, NavMeshPathStatus.PathComplete);
        }
        if (Soldier.s_path.status != NavMeshPathStatus.PathComplete)
        {
            Debug.DrawRay(this.Position, Vector3.up, Color.red, 3f);
            Vector3 direction = destination - this.Position;
            // The ray starts one unit above the soldier and is as long as the gap to the
            // destination. It tests only the "Not Walkable" layer.
            Ray ray = new Ray(this.Position + new Vector3(0f, 1f, 0f), direction);
            RaycastHit raycastHit;
            if (Physics.Raycast(ray, out raycastHit, direction.magnitude, 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                direction = raycastHit.point - this.Position;
                float distance = direction.magnitude;
                direction /= distance;
                // The new goal stops 2 units short of the hit, never behind the start. A hit 7
                // units away gives a goal 5 units along; a hit 1 unit away gives 0, so the goal is
                // the current position.
                distance = System.Math.Max(0f, distance - 2f);
                Vector3 position = this.Position + direction * distance;
                pathFound = NavMesh.CalculatePath(this.Position, position, SoldiersManager.NavmeshPassableMask, Soldier.s_path.NavPath);
                // Stores how far the reachable goal falls short of the requested destination.
                this.OffsetFromWantedPosition = destination - position;
            }
            else
            {
                this.m_waypoints = new Vector3[1];
                this.m_waypoints[0] = destination;
                this.Destination = destination;
                return true;
            }
        }
        if (pathFound && Soldier.s_path.status == NavMeshPathStatus.PathComplete)
        {
            // Navmesh corners begin at the start position, so the first corner is dropped. Corners
            // [start, A, B] become waypoints [A, B], and destination becomes B.
            if (Soldier.s_path.corners.Length >= 2)
            {
                this.m_waypoints = new Vector3[Soldier.s_path.corners.Length - 1];
                Array.Copy(Soldier.s_path.corners, 1, this.m_waypoints, 0, Soldier.s_path.corners.Length - 1);
                destination = this.m_waypoints[this.m_waypoints.Length - 1];
            }
            else if (Soldier.s_path.corners.Length == 1)
            {
                // A single corner is kept as the only waypoint.
                this.m_waypoints = new Vector3[Soldier.s_path.corners.Length];
                Array.Copy(Soldier.s_path.corners, 0, this.m_waypoints, 0, Soldier.s_path.corners.Length);
                destination = this.m_waypoints[this.m_waypoints.Length - 1];
            }
            else
            {
                this.m_waypoints = null;
                return false;
            }
        }
        else
        {
            this.m_waypoints = null;
            return false;
        }
        this.Destination = destination;
        return true;
    }

    public override void Stop()
    {
        this.m_waypoints = null;
    }

    /// <summary>
    /// Ignored while dying. The select wave is added only on the transition from unselected to
    /// selected, and not during spawn.
    /// </summary>
    public override void Select()
    {
        if (this.m_animationState == Soldier.AnimationState.Death)
        {
            return;
        }
        if (!this.m_selected && this.GetAnimation<UnitAnimationSpawn>() == null)
        {
            this.Animations.Add(new UnitAnimationWave("select", 0.1f, 0.8f, 10f, 0f, 1f));
        }
        this.m_selected = true;
        this.m_updateTexture = true;
    }

    public override void UnSelect()
    {
        if (this.m_animationState == Soldier.AnimationState.Death)
        {
            return;
        }
        this.m_selected = false;
        this.m_updateTexture = true;
    }

    /// <summary>
    /// Stores the heading and marks the texture dirty only when the heading crosses into a
    /// different π/8-wide bucket, or when forceUpdate is set.
    /// </summary>
    protected virtual void LookAt(Vector3 direction, bool forceUpdate = false)
    {
        float angle = Mathf.Atan2(direction.x, direction.z) + Soldier.CameraRotationOffset;
        // atan2 gives (−π, π]. After the −π/4 offset, values below −π wrap by 2π, which keeps the
        // angle within [−π, π].
        if (angle < -Mathf.PI)
        {
            angle += 6.28318548f;
        }
        // 2.546479 is 8/π, so the int cast counts π/8 steps. Truncation toward zero makes the
        // bucket around 0 span (−π/8, π/8).
        if (forceUpdate || (int)(this.m_lastAngle * 2.546479f) != (int)(angle * 2.546479f))
        {
            this.m_updateTexture = true;
        }
        this.m_lastAngle = angle;
        this.LookDirection = direction;
    }

    /// <summary>
    /// Returns a per-sector flag offset, using the same π/8 boundaries as SetDirection. Angles
    /// beyond ±7π/8 and the float.MaxValue sentinel fall through to the last offset.
    /// </summary>
    public Vector3 UpdateFlagPosition()
    {
        if (this.m_lastAngle > 0.3926991f)
        {
            if (this.m_lastAngle < 1.1780972f)
            {
                return new Vector3(0.9f, 2.835f, 1.98f);
            }
            if (this.m_lastAngle < 1.9634955f)
            {
                return new Vector3(0.7f, 3.005f, 1.865f);
            }
            if (this.m_lastAngle < 2.7488935f)
            {
                return new Vector3(0.84f, 2.855f, 1.98f);
            }
        }
        else
        {
            if (this.m_lastAngle > -0.3926991f)
            {
                return new Vector3(0.73f, 2.925f, 1.83f);
            }
            if (this.m_lastAngle > -1.1780972f)
            {
                return new Vector3(0.92f, 2.855f, 1.91f);
            }
            if (this.m_lastAngle > -1.9634955f)
            {
                return new Vector3(0.88f, 2.995f, 1.78f);
            }
            if (this.m_lastAngle > -2.7488937f)
            {
                return new Vector3(0.9f, 2.925f, 1.85f);
            }
        }
        return new Vector3(0.9f, 2.905f, 1.96f);
    }

    /// <summary>
    /// Maps the heading into eight sectors. [0, π/8) gives 0, [π/8, 3π/8) gives 1, and so on up to
    /// 3; |angle| ≥ 7π/8 gives 4; negative angles give 0, 7, 6, 5. Direction (0,0,1) yields −π/4,
    /// so it gets direction 7.
    /// </summary>
    protected void SetDirection(ref Soldier.TextureInfos infos)
    {
        if (this.m_lastAngle >= 0f)
        {
            if (this.m_lastAngle < 0.3926991f)
            {
                infos.Direction = 0;
                this.DrawingDirection = new Vector3(1f, 0f, 1f);
            }
            else if (this.m_lastAngle < 1.1780972f)
            {
                infos.Direction = 1;
                this.DrawingDirection = new Vector3(1f, 0f, 0f);
            }
            else if (this.m_lastAngle < 1.9634955f)
            {
                infos.Direction = 2;
                this.DrawingDirection = new Vector3(1f, 0f, -1f);
            }
            else if (this.m_lastAngle < 2.7488937f)
            {
                infos.Direction = 3;
                this.DrawingDirection = new Vector3(0f, 0f, -1f);
            }
            else
            {
                infos.Direction = 4;
                this.DrawingDirection = new Vector3(-1f, 0f, -1f);
            }
        }
        else if (this.m_lastAngle > -0.3926991f)
        {
            infos.Direction = 0;
            this.DrawingDirection = new Vector3(1f, 0f, 1f);
        }
        else if (this.m_lastAngle > -1.1780972f)
        {
            infos.Direction = 7;
            this.DrawingDirection = new Vector3(0f, 0f, 1f);
        }
        else if (this.m_lastAngle > -1.9634955f)
        {
            infos.Direction = 6;
            this.DrawingDirection = new Vector3(-1f, 0f, 1f);
        }
        else if (this.m_lastAngle > -2.7488937f)
        {
            infos.Direction = 5;
            this.DrawingDirection = new Vector3(-1f, 0f, 0f);
        }
        else
        {
            infos.Direction = 4;
            this.DrawingDirection = new Vector3(-1f, 0f, -1f);
        }
    }

    /// <summary>
    /// Folds directions 1, 6 and 5 onto 7, 2 and 3 and reports that the UVs must be flipped
    /// horizontally. After folding, only directions 0, 2, 3, 4 and 7 remain.
    /// </summary>
    protected bool IsMirror(ref Soldier.TextureInfos infos)
    {
        bool result = false;
        if (infos.Direction == 1)
        {
            infos.Direction = 7;
            result = true;
        }
        else if (infos.Direction == 6)
        {
            infos.Direction = 2;
            result = true;
        }
        if (infos.Direction == 5)
        {
            infos.Direction = 3;
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Builds a TextureInfos from heading, damage, selection and team, then points the sprite's UVs
    /// at the matching element. Horizontal mirroring is done by swapping the UV rectangle's xMin
    /// and xMax.
    /// </summary>
    private void UpdateTexture()
    {
        Soldier.TextureInfos textureInfos = default(Soldier.TextureInfos);
        this.SetDirection(ref textureInfos);
        if (this.Sprite != null)
        {
            // Float casts avoid integer division. Life 4 of 10 gives 0.4.
            float lifePercent = (float)this.Life / (float)this.TeamInformation.Life;
            // For teams 0 and 101 with an override name, the name plus a direction digit is looked
            // up in the "Soldiers" batch. This path returns before clearing m_updateTexture, so it
            // runs again every frame.
            if ((this.Team == 0 || this.Team == 101) && !string.IsNullOrEmpty(this.TextureOverride))
            {
                this.CurrentTextureName = this.TextureOverride;
                bool mirrored = this.IsMirror(ref textureInfos);
                // Example: override "X" facing direction 2 gives "X_0008".
                this.CurrentTextureName = this.CurrentTextureName + "_000" + Soldier.s_textureDirections[textureInfos.Direction];
                if (this.Sprite != null)
                {
                    SpriteElement element = SpriteManager.Instance.GetSpriteBatchInfos("Soldiers").GetElement(this.CurrentTextureName);
                    if (element != null)
                    {
                        Rect uvs = element.UVs;
                        if (mirrored)
                        {
                            float xMin = uvs.xMin;
                            uvs.xMin = uvs.xMax;
                            uvs.xMax = xMin;
                        }
                        this.Sprite.SetUV(element, new Rect?(uvs));
                    }
                }
                return;
            }
            else
            {
                // Leaders always use damage 0. Others use 1 below half life, 2 below 95%, and 0 at
                // or above 95%. A life ratio of 0.4 gives 1 and 0.9 gives 2.
                if (!this.IsLeader && lifePercent < 0.5f)
                {
                    textureInfos.Damage = 1;
                }
                else if (!this.IsLeader && lifePercent < 0.95f)
                {
                    textureInfos.Damage = 2;
                }
                if (this.m_selected)
                {
                    textureInfos.Selected = 1;
                }
                if (this.Team != 0)
                {
                    textureInfos.Team = 1;
                }
                // Checked after the non-zero-team rule, so BlackSquad soldiers end up with team
                // index 2.
                if (this.Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad"))
                {
                    textureInfos.Team = 2;
                }
                if (this.Sprite != null)
                {
                    // The same folding as IsMirror, applied inline.
                    bool flipped = false;
                    if (textureInfos.Direction == 1)
                    {
                        textureInfos.Direction = 7;
                        flipped = true;
                    }
                    else if (textureInfos.Direction == 6)
                    {
                        textureInfos.Direction = 2;
                        flipped = true;
                    }
                    if (textureInfos.Direction == 5)
                    {
                        textureInfos.Direction = 3;
                        flipped = true;
                    }
                    // Throws when this combination was not registered by InitializeTextures.
                    int textureIndex = Soldier.s_textureIndexes[textureInfos.GetValue()];
                    SpriteElement spriteElement = SoldiersManager.Instance.SpriteBatchInfos.Elements[textureIndex];
                    Rect uvs2 = spriteElement.UVs;
                    if (flipped)
                    {
                        float xMin2 = uvs2.xMin;
                        uvs2.xMin = uvs2.xMax;
                        uvs2.xMax = xMin2;
                    }
                    this.Sprite.SetUV(spriteElement, new Rect?(uvs2));
                }
            }
        }
        // Reached on the normal path, and also when the sprite is null.
        this.m_updateTexture = false;
    }

    public override void ForceTextureUpdate()
    {
        this.UpdateTexture();
    }

    /// <summary>
    /// A hit only marks the texture dirty. The damage look is chosen on the next update.
    /// </summary>
    protected override void InternalHit()
    {
        this.m_updateTexture = true;
    }

    /// <summary>
    /// Runs once; a second call while dying returns early. It hides the flag, replaces all current
    /// animations with death wave and fade animations that wait KillTimer, and starts the timer at
    /// −KillTimer. The player-team and BlackSquad bookkeeping follows.
    /// </summary>
    protected override void InternalKill()
    {
        if (this.m_animationState == Soldier.AnimationState.Death)
        {
            return;
        }
        if (this.Flag != null)
        {
            this.Flag.renderer.enabled = false;
        }
        this.m_animationState = Soldier.AnimationState.Death;
        // With KillTimer 0.5, the timer starts at −0.5 and UpdateInternal removes the soldier
        // about 0.8 s after the kill.
        this.m_animationTimer = -this.KillTimer;
        // Existing animations are disposed before Clear drops them from the list.
        foreach (UnitAnimation unitAnimation in this.Animations)
        {
            unitAnimation.Dispose();
        }
        this.Animations.Clear();
        UnitAnimationWave unitAnimationWave = new UnitAnimationWave("death", 0.3f, 0.8f, 10f, 0f, 1f);
        unitAnimationWave.WaitOffset = this.KillTimer;
        UnitAnimationFade unitAnimationFade = new UnitAnimationFade("death", 0.3f, 3f, this.Team != 0);
        unitAnimationFade.WaitOffset = this.KillTimer;
        this.Animations.Add(unitAnimationWave);
        this.Animations.Add(unitAnimationFade);
        // Player losses record history, leave a splash or dead marks in the player color,
        // decrement the score counter, play sounds and count the loss.
        if (this.Team == 0)
        {
            GameHistoriesManager.Instance.AddLoseSoldierAction(1);
            if (this.ExplodeOnKill)
            {
                GameObject gameObject = PoolManager.Spawn("Dead", this.Position + new Vector3(0f, 3.6f, 0f) + this.DrawingOffset, Quaternion.Euler(30f, 45f, 0f));
                gameObject.GetComponent<DeadSplash>().Initialize(GameTools.PlayerColor, 1f);
            }
            else
            {
                SoldiersManager.Instance.AddDeadMark(this.Position, UnityEngine.Random.Range(3, 5), false, GameTools.PlayerColor, 11f);
            }
            ScoringLevel.LocalCurrentSolidier--;
            AudioController.Play("Bark_Ply_Death_Small_Rnd");
            AudioController.Play("Gui_Npc_Death_Rnd");
            ClassicGameplay.Instance.SoldiersLost++;
            return;
        }
        if (this.IsBlackSquad())
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M2010", 1);
        }
    }

    /// <summary>
    /// Throttled to one check every 0.1–0.2 s. A live in-range target is kept, or retargeted to its
    /// squad leader when the leader is closer and in line of sight. Enemy soldiers and mercenaries
    /// rescan for a new target. Other player soldiers only drop targets that are out of range or
    /// dead.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (this.TimeNextTargetCheck > Time.time)
        {
            return;
        }
        this.TimeNextTargetCheck = Time.time + UnityEngine.Random.Range(0.1f, 0.2f);
        // Leaders remain valid targets while IsDead is true, as long as Life is above zero.
        if (this.Target != null && this.Target.Life > 0 && (this.Target.IsLeader || !this.Target.IsDead) && !this.Target.Squad.KillSquad)
        {
            Vector3 toTarget = this.Target.Position - this.Position;
            toTarget.y = 0f;
            bool switchedToLeader = false;
            if (toTarget.sqrMagnitude < this.TeamInformation.ShootRange * this.TeamInformation.ShootRange)
            {
                if (this.Target != null && this.Target.Squad.Leader != null && this.Target != this.Target.Squad.Leader)
                {
                    Vector3 toLeader = this.Target.Squad.Leader.Position - this.Position;
                    toLeader.y = 0f;
                    if (toLeader.sqrMagnitude < toTarget.sqrMagnitude)
                    {
                        Ray ray = new Ray(this.Position, toLeader);
                        if (!Physics.Raycast(ray, Mathf.Sqrt(toLeader.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
                        {
                            this.Target = this.Target.Squad.Leader;
                            switchedToLeader = true;
                        }
                    }
                }
                // Returns only when no leader switch happened. After a switch, control falls
                // through, and for enemies and mercenaries the rescan below resets Target.
                if (!switchedToLeader)
                {
                    return;
                }
            }
        }
        if (this.Team != 0 || this is Mercenary)
        {
            Soldier.s_unitsToShoot.Clear();
            for (int i = 0; i < squadsInRange.Count; i++)
            {
                Soldier.s_unitsToShoot.AddRange(squadsInRange[i].Units);
            }
            this.Target = null;
            Vector3 toUnit;
            Vector3 toBest = Vector3.zero;
            float bestSqrDistance = float.MaxValue;
            int j = Soldier.s_unitsToShoot.Count;
            for (int k = 0; k < j; k++)
            {
                Unit unit = Soldier.s_unitsToShoot[k];
                // Skips null and untargetable units, and non-leaders with no life left.
                if (unit == null || (!unit.IsLeader && unit.Life <= 0) || !unit.Targetable)
                {
                    continue;
                }
                toUnit = unit.Position - this.Position;
                toUnit.y = 0f;
                float sqrMagnitude = toUnit.sqrMagnitude;
                // A unit's CylinderSize widens the reach. With range 20 and size 2, units are
                // accepted within 22 units.
                float range = this.TeamInformation.ShootRange + unit.CylinderSize;
                if (sqrMagnitude < range * range && sqrMagnitude < bestSqrDistance)
                {
                    bestSqrDistance = sqrMagnitude;
                    toBest = toUnit;
                    this.Target = unit;
                    // The scan stops at the first acceptable unit that is not a Mercenary, so the
                    // result follows list order, not global nearness. After a Mercenary candidate
                    // it keeps looking for a closer unit.
                    if (!(this.Target is Mercenary))
                    {
                        break;
                    }
                }
            }
            if (this.Target != null)
            {
                Ray ray2 = new Ray(this.Position, toBest);
                // A blocked line clears the choice and delays the next check by 0.3 s.
                if (Physics.Raycast(ray2, Mathf.Sqrt(bestSqrDistance), 1 << LayerMask.NameToLayer("Not Walkable")))
                {
                    this.Target = null;
                    this.TimeNextTargetCheck = Time.time + 0.3f;
                }
            }
            return;
        }
        if (this.Target == null)
        {
            return;
        }
        Vector3 toCurrentTarget = this.Target.Position - this.Position;
        toCurrentTarget.y = 0f;
        // Targets at or beyond ShootRange are dropped, as are dead ones.
        if (toCurrentTarget.sqrMagnitude >= this.TeamInformation.ShootRange * this.TeamInformation.ShootRange)
        {
            this.Target = null;
        }
        if (this.Target != null && this.Target.IsDead)
        {
            this.Target = null;
        }
    }

    /// <summary>
    /// Returns the unit nearest on the XZ plane. Nulls are skipped, ties keep the earlier unit, and
    /// an empty list gives null.
    /// </summary>
    private Unit GetBestLeader(List<Unit> Leader)
    {
        float bestSqrDistance = float.MaxValue;
        Vector3 toLeader;
        Unit result = null;
        for (int i = 0; i < Leader.Count; i++)
        {
            Unit unit = Leader[i];
            if (unit != null)
            {
                toLeader = unit.Position - this.Position;
                toLeader.y = 0f;
                float sqrMagnitude = toLeader.sqrMagnitude;
                if (sqrMagnitude < bestSqrDistance)
                {
                    bestSqrDistance = sqrMagnitude;
                    result = unit;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Fires only at a focusable target while not paralyzed. A target that is out of range or
    /// behind "Not Walkable" geometry is cleared instead. The shoot timer is rerolled on every
    /// call, with or without a shot.
    /// </summary>
    public override void Shoot()
    {
        if (this.Target != null)
        {
            if (!this.IsParalyzed && this.Target.Focusable)
            {
                Vector3 toTarget = this.Target.GetHitPosition() - this.Position;
                toTarget.y = 0f;
                // Range is measured to the target's hit position, flattened on Y.
                if (toTarget.sqrMagnitude > this.TeamInformation.ShootRange * this.TeamInformation.ShootRange)
                {
                    this.Target = null;
                    return;
                }
                if (Physics.Raycast(new Ray(this.Position, toTarget), Mathf.Sqrt(toTarget.sqrMagnitude), 1 << LayerMask.NameToLayer("Not Walkable")))
                {
                    this.Target = null;
                    return;
                }
                if (GlobalsVariables.PowerUpsLevel[1] >= 1 && PowerUpsManager.Instance.PowerUpActual != PowerUpsManager.PowerUpsType.None && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.ShootFrequency && !(this is Mercenary) && this.Squad == SoldiersManager.Instance.GetSquads(0)[0])
                {
                    this.Animations.Add(new unitAddMuzzleAnimation("Muzzle", 0f, 0.04f, 0f, Color.white));
                    UnityEngine.Random.Range(0, 4);
                }
                float magnitude = toTarget.magnitude;
                toTarget.Normalize();
                // The soldier turns toward the target's Position, while the shot aims at its hit
                // position.
                Vector3 direction = this.Target.Position - this.Position;
                direction.y = 0f;
                this.LookAt(direction, false);
                Vector3 position = this.Position;
                // Shots start 1.5 units above the ground at the soldier's XZ position.
                position.y = 1.5f;
                float inaccuracy = UnityEngine.Random.Range(400000f, 800000f);
                int tileIndex = -1;
                if (this.Squad.MacroItemInformations != null)
                {
                    tileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
                }
                if (this.IsBlackSquad())
                {
                    ShootManager.Instance.AddShoot(position, this.Team, this.Target, this.TeamInformation.ShootDamage, this.TeamInformation.ShootAreaDamage, magnitude, toTarget, inaccuracy, tileIndex, 1f, "shootBlack");
                }
                else
                {
                    ShootManager.Instance.AddShoot(position, this.Team, this.Target, this.TeamInformation.ShootDamage, this.TeamInformation.ShootAreaDamage, magnitude, toTarget, inaccuracy, tileIndex, 1f, string.Empty);
                }
                if (this.Team == 0)
                {
                    ClassicGameplay.Instance.FireShot++;
                }
                // Resetting this lets the next FindTarget run right away instead of waiting out
                // its throttle.
                this.TimeNextTargetCheck = 0f;
            }
        }
        // Random in [0, 2·ShootRate), which averages ShootRate.
        this.ShootTimer = UnityEngine.Random.Range(0f, this.TeamInformation.ShootRate * 2f);
    }

    private bool IsBlackSquad()
    {
        // BlackSquad membership counts either by team information name or by the team index
        // registered for that name.
        return this.TeamInformation.Name == "BlackSquad" || this.Team == TeamInformations.Instance.GetEnemyIndex("BlackSquad");
    }

    /// <summary>
    /// Hide and Show touch only the sprite. UpdateInternal copies the hidden state to the flag's
    /// renderer.
    /// </summary>
    internal override void Hide()
    {
        this.Sprite.hidden = true;
    }

    internal override void Show()
    {
        this.Sprite.hidden = false;
    }

    public void ResetSpriteSize()
    {
        this.m_sprite.SetSizeXY(this.m_xDefaultSpriteSize, this.m_yDefaultSpriteSize);
    }

    /// <summary>
    /// After this, SetDestination returns true without moving until a later Initialize creates a
    /// new shared path.
    /// </summary>
    public static void ResetNavMesh()
    {
        Soldier.s_path = null;
    }

    /// <summary>
    /// Key parts for s_textureIndexes. Direction is 0–7, Damage 0–2, Selected 0–1 and Team 0–2.
    /// </summary>
    public struct TextureInfos
    {
        public int Direction;

        public int Damage;

        public int Selected;

        public int Team;

        /// <summary>
        /// Each field gets its own decimal digit, so keys don't collide within those ranges.
        /// Direction 3, damage 2, selected 1, team 1 gives 3 + 20 + 100 + 1000 = 1123.
        /// </summary>
        public int GetValue()
        {
            return this.Direction + this.Damage * 10 + this.Selected * 100 + this.Team * 1000;
        }
    }
}
