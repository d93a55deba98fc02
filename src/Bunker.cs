/*
 * Implements a stationary unit that spawns squads. Create loads a prefab chosen by upgrade index,
 * builds a squad around it and places its first unit. Each update, once the player's first move is
 * done, it pulses a grey tint whose rhythm quickens as life falls. It then finds the horizontal
 * squared distance to the nearest player unit and, while that distance lies in a band widened by a
 * global percentage, counts down a timer and spawns a squad when it runs out. m_bunker is fetched
 * in InitializePosition and read by the update, spawn and kill paths, so placement must come
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

class Bunker : Unit
{
    #region Private & Protected Members

    /// <summary>
    /// Time accumulated since the last pulse ended; a new pulse starts only once it reaches the
    /// current blink delay.
    /// </summary>
    private float m_timeBetweenLifeColor = 0;
    /// <summary>
    /// Time into the current pulse; reset together with the delay timer once it passes the cycle
    /// length.
    /// </summary>
    private float m_lifeColorTimer = 0;
    private Color m_lifeColor;
    /// <summary>
    /// Countdown to the next spawn. It starts at zero, so the first update in range spawns at once.
    /// </summary>
    private float m_timerSpawn;
    /// <summary>
    /// Makes the history tagging run only once, on the first active update.
    /// </summary>
    private bool m_initialized;
    private BunkerMonoBehavior m_bunker;
    /// <summary>
    /// Captured in Initialize; the denominator of the life fraction used for the tint.
    /// </summary>
    private float m_initialLife;

    #endregion

    #region Public Methods

    /// <summary>
    /// The prefab name is "Bunker" followed by the upgrade index, e.g. 2 loads "Bunker2".
    /// </summary>
    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Bunker" + itemUpgrade), 100, Vector3.zero, null, 0, true, string.Empty, false, false, true, true);
        squad.DisableShoot = true;
        squad.FirstUnit.InitializePosition(position);
        return squad;
    }

    public override float Spacing { get { return 2.0f; } }

    public override float Radius { get { return 2.0f; } }

    public override bool HasDestination { get { return false; } }

    public override void Initialize()
    {
        m_initialLife = Life;
        CylinderSize = 5;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        // Nothing happens, spawning included, until the player's first move; every path returns
        // false.
        if (!ClassicGameplay.Instance.FirstMoveDone)
        {
            return false;
        }
        UpdateLifeColor();
        UpdateAnimations();
        if (!m_initialized)
        {
            m_initialized = true;
            // Tags whatever squad SpawnAction last created with this bunker's macro tile index.
            SpawnedSquadSetHistoryInfos();
        }
        //spawn managment

        float distanceSquaredMin = float.MaxValue;
        // With no player units the minimum stays at float.MaxValue and fails the range test below.
        List<Squad> squads = SoldiersManager.Instance.GetSquads(Squad.Player);
        foreach (Squad currentSquad in squads)
        {
            foreach (Unit currentUnit in currentSquad.Units)
            {
                float distanceSquared = GenericTool.GetDistanceWithoutYSq(currentUnit.Position, Position);
                if (distanceSquared < distanceSquaredMin)
                {
                    distanceSquaredMin = distanceSquared;
                }
            }
        }

        // Both bounds are squared to match the squared distance. The upper bound grows by
        // BunkerSpawnDistance percent: max 150 and a value of 20 give 180, compared as 32400.
        if (distanceSquaredMin >= m_bunker.SpawnDistanceMin * m_bunker.SpawnDistanceMin &&
            distanceSquaredMin <= (m_bunker.SpawnDistanceMax + (m_bunker.SpawnDistanceMax * GlobalsVariables.BunkerSpawnDistance / 100.0f)) * (m_bunker.SpawnDistanceMax + (m_bunker.SpawnDistanceMax * GlobalsVariables.BunkerSpawnDistance / 100.0f)))
        {
            m_timerSpawn -= Time.deltaTime;
            if (m_timerSpawn < 0)
            {
                // The interval shrinks by BunkerSpawnRate percent: frequency 10 and a rate of 30
                // give 7 seconds.
                m_timerSpawn = m_bunker.SpawnFrequency - (m_bunker.SpawnFrequency * GlobalsVariables.BunkerSpawnRate / 100.0f);
                SpawnUnits();
            }
        }
        return false;
    }

    /// <summary>
    /// Above 75% life nothing is tinted. Over 60% the pause is 1 s, over 40% 0.5 s and over 10%
    /// 0.25 s; at or below 10% there is no pause and the pulse lasts 0.15 s.
    /// </summary>
    private void UpdateLifeColor()
    {
        if (IsDead) return;
        float lifePercent = Life / (float)m_initialLife;
        float cycle = 0.15f;
        float blinkDelay = 0;
        if (lifePercent > 0.75f) return;
        if (lifePercent > 0.6f)
        {
            cycle = 0.25f;
            blinkDelay = 1;
        }
        else if (lifePercent > 0.4f)
        {
            cycle = 0.25f;
            blinkDelay = 0.5f;
        }
        else if (lifePercent > 0.1f)
        {
            cycle = 0.15f;
            blinkDelay = 0.25f;
        }

        m_timeBetweenLifeColor += Time.deltaTime;
        if (m_timeBetweenLifeColor < blinkDelay) return;

        m_lifeColorTimer += Time.deltaTime;
        // Scales the sine into the range -1.5 to 0.5.
        float value = (Mathf.Sin(m_lifeColorTimer * Mathf.PI / cycle) * 2 - 1) * 0.5f;

        // C# remainder keeps the sign of the input with magnitude below 0.25, so adding 0.2 gives
        // a shade between about -0.05 and 0.45.
        value = value % 0.25f + 0.2f;
        // Keeps the sprite's current alpha and writes the shade to the _AddColor property of every
        // child mesh material.
        m_lifeColor = new Color(value, value, value, this.m_bunker.Visual.color.a);
        MeshRenderer[] renderers = this.GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.material.SetColor("_AddColor", m_lifeColor);
        }

        // When a pulse runs past one cycle, both timers reset and the added colour goes back to
        // black until the next pause elapses.
        if (m_lifeColorTimer > cycle)
        {
            m_lifeColorTimer = 0;
            m_timeBetweenLifeColor = 0;
            renderers = this.GameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.material.SetColor("_AddColor", Color.black);
            }
        }
    }

    private void SpawnUnits()
    {
        // Spawns a player-team squad at the bunker in the configured formation, scripted with
        // SquadFollowPlayer.
        var spawnAction = new SpawnAction(Squad.Player, this.GameObject.transform.position, m_bunker.SpawnFormationName, -1, null);
        spawnAction.Script = "SquadFollowPlayer";

        spawnAction.Update();

        SpawnedSquadSetHistoryInfos();
    }

    public override void Stop()
    {

    }
    public override void InitializePosition(Vector3 position)
    {
        this.GameObject.transform.position = position;
        this.Position = position;
        m_bunker = this.GameObject.GetComponent<BunkerMonoBehavior>();
    }

    protected override void InternalKill()
    {
        m_bunker.UpdatePosition = false;
        OnKillArmoredUnit();
        ResetColorVehicle();
        // The death sequence runs as a coroutine hosted by m_bunker.
        m_bunker.StartCoroutine(DeadAnimation());
    }

    /// <summary>
    /// Recomputes the centre of mass before leaving the squad, starts the scale tween, then after
    /// 1.35 s adds smoke under Smoke2, Smoke1, and Smoke4 with Smoke3 together, 0.12 s apart.
    /// </summary>
    IEnumerator DeadAnimation()
    {
        AudioController.Play("Fol_Veh_Bunker_Death");
        Squad.ComputeCenterOfMass();
        Squad.Remove(this);
        var tween = GameObject.GetComponent<TweenScale>();
        tween.enabled = true;

        yield return new WaitForSeconds(1.35f);

        ShowSmoke(GameObject.transform.Find("Smoke2"));
        yield return new WaitForSeconds(0.12f);
        ShowSmoke(GameObject.transform.Find("Smoke1"));
        yield return new WaitForSeconds(0.12f);
        ShowSmoke(GameObject.transform.Find("Smoke4"));
        ShowSmoke(GameObject.transform.Find("Smoke3"));
    }

    void ShowSmoke(Transform parent)
    {
        GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", Vector3.zero, Quaternion.identity);
        smoke.transform.parent = parent;
        smoke.transform.localPosition = Vector3.zero;
        smoke.transform.localScale = Vector3.one;

        // Snaps the smoke to zero scale, then grows it to full size over 2 s on a curve rebuilt to
        // reach 0.3 at one tenth of the time.
        var anim = TweenScale.Begin(smoke, 0f, Vector3.zero);
        anim = TweenScale.Begin(smoke, 2.0f, Vector3.one);
        anim.animationCurve.RemoveKey(0);
        anim.animationCurve.RemoveKey(0);
        anim.animationCurve.AddKey(0, 0);
        anim.animationCurve.AddKey(0.1f, 0.3f);
        anim.animationCurve.AddKey(1, 1);
    }

    protected override void InternalHit()
    {
        // Adds a hit animation only if none is already in the list, so repeated hits do not stack.
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    public override void Shoot()
    {

    }

    private void SpawnedSquadSetHistoryInfos()
    {
        SpawnAction.LastCreatedSquad.MacroItemInformations = new MacroItemInformationUnit();
        SpawnAction.LastCreatedSquad.MacroItemInformations.MacroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
        SpawnAction.LastCreatedSquad.DontActiveDestroyHistory = true;
    }

    #endregion
}
