/*
 * Enemy bomb that waits on the ground, then charges the target squad and blows up. UpdateInternal
 * keeps it in GROUND until its staggered spawn time; in RUNNING it moves straight at the target's
 * center of mass and flashes white ever faster. It explodes when its lifetime ends, when a player
 * unit comes near or when it is killed, and UpdateTexture turns the sprite toward Destination.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class WalkingBombUnit : Unit
{
    public const float CameraRotationOffset = -45 * Mathf.Deg2Rad;

    private enum RunningBombState
    {
        GROUND,
        RUNNING,
    }

    public int SpawnIndex;

    private TweenColor m_colorTweener;
    private int m_currentWaypoint;
    private float m_nextFlashTimer = 1f;
    private Assets.Code.Gameplay.AI.NavMeshPathWrapper m_path;
    private Vector3[] m_waypoints;
    private RunningBombState m_state;
    private float m_lifeTime;
    private WalkingBombMonobehavior m_monobehavior;
    private float m_lastAngle;
    private exSprite m_visualSprite;
    private bool m_firstTexture;

    public float AreaDamage = 7f;

    public WalkingBombUnit() { }

    public override void Initialize()
    {
        base.Initialize();
        m_monobehavior = GameObject.GetComponent<WalkingBombMonobehavior>();
        m_visualSprite = m_monobehavior.VisualSprite;

        // The direction table is static and is filled once, by the first bomb to initialize, from
        // that bomb's TextureName.
        if (s_textureIndexes == null)
        {
            TextureOverride = m_monobehavior.TextureName;

            s_textureIndexes = new Dictionary<int, int>();

            foreach (var direction in s_textureDirections)
                s_textureIndexes[direction] = m_visualSprite.atlas.GetIndexByName(TextureOverride + direction);
        }

        Animations.Add(new UnitAnimationWave("walk", float.MaxValue, 0.1f, 0.3f, 10f, 1f));
        
        if (m_path == null)
        {
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper();
        }
    }

    /// <summary>
    /// Sprite name suffixes; with horizontal flips, these five cover eight headings.
    /// </summary>
    private static int[] s_textureDirections = new[] { 1, 2, 5, 6, 8 };
    
    /// <summary>
    /// Spawns the bomb squad at position with shooting disabled, gives its first unit 500 life,
    /// makes it unfocusable and targets squad 0.
    /// </summary>
    public static Squad Create(Vector3 position)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("BossGeneric/LongCannon/Adds/WalkingBomb"), 100, position, null, 0, false, String.Empty, false, true, false,true);
        squad.DisableShoot = true;

        squad.FirstUnit.InitializePosition(position);
        squad.FirstUnit.Life = 500;
        squad.FirstUnit.Focusable = false;

        squad.ComputeCenterOfMass();

        squad.TargetSquad = SoldiersManager.Instance.GetSquad(0);

        return squad;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        m_lifeTime += Time.deltaTime;

        if (m_state == RunningBombState.GROUND)
        {
            // Spawn is staggered by SpawnIndex: with the defaults, bomb 3 starts running at 5 + 3
            // * 0.2 = 5.6 seconds.
            if (m_lifeTime > m_monobehavior.SpawnDelay + SpawnIndex * m_monobehavior.SpawnDelayPerBomb)
            {
                m_firstTexture = true;

                m_monobehavior.GetComponent<SpriteAnimable>().PlayAnimation("Spawn");
                m_state = RunningBombState.RUNNING;
            }
        }
        else
        {
            if (Squad.TargetSquad == null)
                return false;

            // Comes TotalLifeTime after the spawn moment; with the defaults and SpawnIndex 0 that
            // is 12 + 5 = 17 seconds.
            var explosionTime = m_monobehavior.TotalLifeTime + m_monobehavior.SpawnDelay + SpawnIndex * m_monobehavior.SpawnDelayPerBomb;
            // Explosion
            if (m_lifeTime > explosionTime)
            {
                Explode();
            }

            m_nextFlashTimer -= Time.deltaTime;

            if (m_nextFlashTimer < 0f)
            {
                // The flash interval shrinks from 3 s toward 0.2 s once lifetime passes a quarter
                // of explosionTime. With explosionTime 17: at 4.25 s the clamp gives 0 and the
                // interval is 3; at 8.5 s it gives 1.5; from about 12.2 s it stays at 2.8, so the
                // interval is 0.2.
                m_nextFlashTimer += 3f - Mathf.Clamp(6f * (m_lifeTime - (explosionTime / 4f)) / explosionTime, 0f, 2.8f);
                WhiteFlash();
            }

            // Destination follows the target each frame for UpdateTexture; the bomb moves straight
            // at the target, not along waypoints, at Speed units per second with y held at 0.
            Destination = Squad.TargetSquad.CenterOfMass;
            var delta = (Squad.TargetSquad.CenterOfMass - Position);
            delta.Normalize();


            var step = Time.deltaTime * m_monobehavior.Speed;
            Squad.ComputeCenterOfMass();
            Position = new Vector3(Position.x + step * delta.x, 0, Position.z + step * delta.z);
            UpdateTexture();
        }

        ExecuteTrigger();
        return true;
    }

    private void WhiteFlash()
    {
        // Tweens to white over 0.1 s; the second curve key is replaced by keys (0.5, 1) and (1,
        // 0), so the curve peaks at mid-time and ends at 0.
        var tween = TweenColor.Begin(m_visualSprite.gameObject, 0.1f, Color.white);
        tween.animationCurve.RemoveKey(1);
        tween.animationCurve.AddKey(0.5f, 1f);
        tween.animationCurve.AddKey(1f, 0f);
    }

    public override void Stop()
    { }

    public override float Spacing
    {
        get { return 1f; }
    }

    public override float Radius
    {
        get { return 1f; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }
    
    /// <summary>
    /// Normal mode asks the NavMesh for a path; any other mode uses a straight two-point path. The
    /// first corner is the start and is dropped: corners A, B, C give waypoints B, C and
    /// destination C. Fewer than two corners count as no path.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        m_currentWaypoint = 0;
        m_path.ClearCorners();

        bool hasFoundPath;

        if (ClassicGameplay.BossModeActive == LevelManager.BossMode.Normal)
        {
            hasFoundPath = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else // Boss mode  where there's no navmesh
        {
            hasFoundPath = true;
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper(new[] { Position, destination }, NavMeshPathStatus.PathComplete);
        }

        if (hasFoundPath)
        {
            if (m_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                hasFoundPath = false;
            }
        }
        else
        {
            m_waypoints = null;
        }

        Destination = destination;
        Squad.ComputeCenterOfMass();
        return hasFoundPath;
    }

    private static Dictionary<int, int> s_textureIndexes;

    private void UpdateTexture()
    {
        var destDirection = Destination - Position;
        // Atan2(x, z) measures the heading from +z toward +x. A heading along +z gives 0 - 45 =
        // -45 degrees, which is sprite 5 flipped; a heading along +x gives 45 degrees, sprite 5
        // unflipped.
        var angle = Mathf.Atan2(destDirection.x, destDirection.z) + CameraRotationOffset;

        // The sprite changes only when the heading moves 22.5 degrees or more from the last
        // choice, or right after spawning.
        if (!m_firstTexture && Mathf.Abs(m_lastAngle - angle) < 45 / 2.0f * Mathf.Deg2Rad)
            return;

        m_firstTexture = false;
        m_lastAngle = angle;

        int texture = 1;
        var hFlip = false;

        // The offset can push the angle below -180 degrees; adding a full turn brings it back.
        if (angle < -Mathf.PI)
            angle += 2 * Mathf.PI;

        // Sectors 45 degrees wide, centred on 0, ±45, ±90, ±135 and 180, map to sprites 6, 5, 8, 1
        // and 2; sprite 5 is flipped on the negative side, sprites 8 and 1 on the positive side.
        if (angle >= 0)
        {
            if (angle < 22.5f * Mathf.Deg2Rad)
                texture = 6;
            else if (angle < 67.5f * Mathf.Deg2Rad)
                texture = 5;
            else if (angle < 112.5f * Mathf.Deg2Rad)
            {
                texture = 8;
                hFlip = true;
            }
            else if (angle < 157.5f * Mathf.Deg2Rad)
            {
                texture = 1;
                hFlip = true;
            }
            else
                texture = 2;
        }
        else
        {
            if (angle > -22.5f * Mathf.Deg2Rad)
                texture = 6;
            else if (angle > -67.5f * Mathf.Deg2Rad)
            {
                texture = 5;
                hFlip = true;
            }
            else if (angle > -112.5f * Mathf.Deg2Rad)
                texture = 8;
            else if (angle > -157.5f * Mathf.Deg2Rad)
                texture = 1;
            else
                texture = 2;
        }

        if (m_visualSprite != null)
        {
            m_visualSprite.SetSprite(m_visualSprite.atlas, s_textureIndexes[texture]);

            // The sprite is flipped only when the wanted flip differs from its current one.
            if(hFlip != m_visualSprite.isHFlipped)
                m_visualSprite.HFlip();
        }
    }

    /// <summary>
    /// A killed bomb still explodes and deals area damage.
    /// </summary>
    protected override void InternalKill()
    {
        Explode();
    }

    /// <summary>
    /// Triggers on a squared distance under AreaDamage itself, so with 7 it fires within about 2.65
    /// units, while Explode damages out to 7 units.
    /// </summary>
    public void ExecuteTrigger()
    {
        var playerSquads = SoldiersManager.Instance.GetSquads((int)eSide.PLAYER);

        foreach (var squad in playerSquads)
        {
            foreach (var unit in squad.Units)
            {
                if ((unit.Position - this.Position).sqrMagnitude < AreaDamage)
                {
                    Explode();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Removes the unit and its object, shows the explosion and plays its sound, then hits for 1000
    /// each player unit whose squared distance is under AreaDamage squared.
    /// </summary>
    public void Explode(bool ground = true)
    {
        Squad.Remove(this);
        UnityEngine.Object.Destroy(GameObject);

        var explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", this.Position + new Vector3(0, 1f, 0), Quaternion.Euler(30f, 45f, 0f));
        explosion.GetComponent<SpriteColorSwitcher>().enabled = true;
        explosion.transform.localScale = 0.7f * Vector3.one;
        AudioController.Play("Fight_Veh_Hive_Bomb_Explosion_Rnd");

        var playerSquads = SoldiersManager.Instance.GetSquads((int)eSide.PLAYER);

        foreach (var squad in playerSquads)
        {
            foreach (var unit in squad.Units)
            {
                if ((unit.Position - this.Position).sqrMagnitude < AreaDamage * AreaDamage)
                    unit.Hit(1000);
            }
        }
    }
}
