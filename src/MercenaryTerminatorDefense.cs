/*
 * Builds and runs a defending mercenary that deals damage through two scripted bursts instead of
 * regular shots. The MonoBehaviour creates the unit when the current mercenary's type is
 * CircleDefense and hands it the inspector-set MercenaryTerminatorDefenseInfos. Create places a
 * squad at a named scene object and attaches an AI. SpecialShootCircle and SpecialShootClassic
 * start coroutines on that MonoBehaviour that fire a series of ShootAt blasts and swap the looping
 * sounds. Each coroutine then holds m_action at Waiting for SleepAfterShoot seconds before
 * returning it to None.
 */
using UnityEngine;
using System.Collections;
using System;

internal class MercenaryDefenseMonoBehavior : UnitMonoBehaviour
{
    public MercenaryTerminatorDefenseInfos TerminatorInfos;


    protected override Unit CreateUnit()
    {
        var mercInfos = MercenariesManager.GetCurrentMercenary();
        // Also sets DropBoostOnTank to zero on the scene object named DropConfig.
        GameObject.Find("DropConfig").GetComponent<DropConfig>().DropBoostOnTank = 0;

        // Throws when no mercenary is current or its type has no script here, so only
        // CircleDefense produces a unit.
        if (mercInfos.ScriptType == MercenaryType.None)
        {
            throw new Exception("no mercenary");
        }

        if (mercInfos.ScriptType == MercenaryType.CircleDefense)
        {
            var mercenaryDef = new MercenaryTerminatorDefense();
            mercenaryDef.Infos = TerminatorInfos;
            return mercenaryDef;
        }
        
        throw new Exception("no mercenary script defined");
    }
}

/// <summary>
/// Serializable so the TerminatorInfos field can be edited in the Unity inspector. The defaults are
/// 200 life, a 2 s rest after a burst, a 3-unit blast radius and 200 damage per blast.
/// </summary>
[Serializable]
public class MercenaryTerminatorDefenseInfos
{
    public int Life = 200;
    public float SleepAfterShoot = 2f;
    public float RangePerShot = 3f;
    public int DamagePerShot = 200;
}


public class MercenaryTerminatorDefense : MercenaryDefense
{
    public MercenaryTerminatorDefenseInfos Infos;
    
    int m_initialLife = 0;
    MercenaryDefenseMonoBehavior m_mercenaryDefMonoBehavior = null;

    DefendingAction m_action = DefendingAction.None;
    enum DefendingAction
    {
        None,
        PrepareShooting,
        Shooting,
        Waiting
    }

    bool m_isDefending = false;

    float m_timerChangeDirection = 0;

    CapturePoint m_currentCapturePoint = null;

    Sprite m_spriteMuzzle = null;
    Vector3 m_muzzleDirection;
    Vector3 m_lastDestination;

    /// <summary>
    /// Finds the scene object by name, creates the squad at its position and places the first unit
    /// exactly there. It records the name as the area to defend and attaches MercenaryTerminatorAI
    /// with 0.2.
    /// </summary>
    public static Squad Create(string worldTagName)
    {
        Vector3 pos = GameObject.Find(worldTagName).transform.position;

        var squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Mercenaries/MercenaryDefense"), 101, pos, null, Squad.Player, true, string.Empty, false, false, true, true);
        squad.FirstUnit.InitializePosition(pos);
        squad.FirstUnit.AreaToDefend = worldTagName;
        squad.AddAI("MercenaryTerminatorAI", 0.2f);

        return squad;
    }

    /// <summary>
    /// Life and m_initialLife come from Infos before base.Initialize runs, so Infos must be
    /// assigned first, as CreateUnit does.
    /// </summary>
    public override void Initialize()
    {
        TextureOverride = MercenariesManager.GetCurrentMercenary().TextureName;
        m_sortingOffset = MercenariesManager.GetCurrentMercenary().SortingOffset;
        m_mercenaryDefMonoBehavior = GameObject.GetComponent<MercenaryDefenseMonoBehavior>();

        Life = Infos.Life;
        m_initialLife = Life;

        base.Initialize();
    }

    /// <summary>
    /// Left empty, so regular shooting fires nothing, and damage comes through ShootAt in the burst
    /// coroutines.
    /// </summary>
    public override void Shoot()
    {
    }

    public void SpecialShootCircle()
    {
        GameObject.GetComponent<MercenaryDefenseMonoBehavior>().StartCoroutine(ShootCircle());
    }

    IEnumerator ShootCircle()
    {
        int bulletCount = 16;

        float sleepTimePerRound = 0.05f;

        float angle = m_lastAngle;
        float radius = 12.5f;

        System.Collections.Generic.List<float> offsetPerBullet = new System.Collections.Generic.List<float>();
        for (int i = 0; i < bulletCount; i++)
        {
            offsetPerBullet.Add(UnityEngine.Random.Range(-4, 4));
        }

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");

        for (int i = 0; i < bulletCount; i++)
        {
            // Each step is 2π / (16 * 0.8) = 2π / 12.8, about 28 degrees, so the 16 shots sweep
            // 1.25 turns from m_lastAngle. Integer offsets from -4 to 3 put each blast between 8.5
            // and 15.5 from the unit.
            float currentAngle = angle + (Mathf.PI * 2) / ((float)bulletCount * 0.8f) * i;
            Vector3 destination = Position + new Vector3(Mathf.Cos(currentAngle), 0, Mathf.Sin(currentAngle)) * (radius + offsetPerBullet[i]);
            Vector3 direction = (destination - Position).normalized;

            LookAt(direction, true);

            ShootAt(destination);


            // With 0.05 s between shots, a burst lasts about 0.8 s.
            yield return new WaitForSeconds(sleepTimePerRound);
        }

        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");

        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        // After the rest, m_timerChangeDirection is reset before m_action returns to None.
        m_action = DefendingAction.Waiting;
        yield return new WaitForSeconds(Infos.SleepAfterShoot);

        m_timerChangeDirection = 0;
        m_action = DefendingAction.None;
    }

    public void SpecialShootClassic()
    {
        // Aims at the first unit of the squad SoldiersManager returns for this unit's player.
        Vector3 direction = SoldiersManager.Instance.GetSquad(Squad.Player).Units[0].Position - Position;
        LookAt(direction, true);

        GameObject.GetComponent<MercenaryDefenseMonoBehavior>().StartCoroutine(ShootClassic(direction));
    }

    IEnumerator ShootClassic(Vector3 direction)
    {
        int bulletCount = 12;

        float sleepTimePerRound = 0.05f;

        float angle = Mathf.Atan2(direction.z, direction.x);
        float radius = direction.magnitude;

        System.Collections.Generic.List<float> offsetPerBullet = new System.Collections.Generic.List<float>();
        for (int i = 0; i < bulletCount; i++)
        {
            // Integer offsets from -6 to 9 are sorted ascending, so the blasts walk outward along
            // the aim line, from 6 short of the target to 9 beyond it.
            offsetPerBullet.Add(UnityEngine.Random.Range(-6, 10));
        }

        offsetPerBullet.Sort();

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");

        for (int i = 0; i < bulletCount; i++)
        {
            // The jitter is an integer from -3 to 2 times π/60 (3 degrees), giving -9 to +6
            // degrees.
            float currentAngle = angle + UnityEngine.Random.Range(-3, 3) * Mathf.PI / 60;
            Vector3 destination = Position + new Vector3(Mathf.Cos(currentAngle), 0, Mathf.Sin(currentAngle)) * (radius + offsetPerBullet[i]);

            ShootAt(destination);

            yield return new WaitForSeconds(sleepTimePerRound);
        }

        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");

        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        m_action = DefendingAction.Waiting;
        yield return new WaitForSeconds(Infos.SleepAfterShoot);

        m_timerChangeDirection = 0;
        m_action = DefendingAction.None;
    }

    void ShootAt(Vector3 position)
    {
        // Blasts still pending in a coroutine do nothing once the unit is dead.
        if (IsDead)
            return;

        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        GameObject fx = GameObjectExtension.Instantiate("Feedbacks/LittleExplosion", position, Quaternion.identity);
        fx.GetComponent<SpriteColorSwitcher>().enabled = true;

            // dégats collatéraux
        foreach (var squad in SoldiersManager.Instance.GetSquads(Squad.Player))
        {
            // Iterating from the end keeps the loop valid if Hit removes the unit from
            // squad.Units. HeliPigment units are skipped. Others within RangePerShot on the XZ
            // plane take DamagePerShot; the distance is compared squared, against 9 by default.
            for (int i = squad.Units.Count - 1; i >= 0; i--)
            {
                Unit unit = squad.Units[i];

                if (unit is HeliPigment)
                    continue;

                if (GenericTool.GetDistanceWithoutYSq(unit.Position, position) < Infos.RangePerShot * Infos.RangePerShot)
                {
                    unit.Hit(Infos.DamagePerShot);
                }
            }
        }
    }

    public override bool UpdateInternal(bool stopMove)
    {
       

        return base.UpdateInternal(stopMove);
    }
}
