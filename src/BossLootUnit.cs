/*
 * A destructible loot crate. It becomes focusable 1.2 s into its lifetime, counted only after the
 * first move. When killed, it runs a coroutine that adds gauge, plays the explosion and spawns
 * either a power-up or a random item squad. The item squad stays disabled until the crate is
 * destroyed and three more seconds pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossLootUnit : Unit
{
    public System.Action<BossLootUnit, Squad> OnUnitSpawned;

    public bool IsPowerUp;
    private float m_lifeTime = 0;
    private int m_initialLife = 100;

    public static Squad Create(GameObject prefab, Vector3 spawnPoint)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(prefab, 100, spawnPoint, null, 0, false, string.Empty, false, true, false, true);
        squad.DisableShoot = true;
        // Starts unfocusable; UpdateInternal turns focus on after 1.2 s.
        squad.FirstUnit.Focusable = false;

        return squad;
    }

    public override void Stop()
    { }

    public override float Spacing
    {
        get { return 1.0f; }
    }

    public override float Radius
    {
        get { return 1.0f; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;

        Position = position;
        Destination = position;

        CylinderSize = 3.0f;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);

        m_teamInformation.Life = m_initialLife;
        m_teamInformation.StopToFire = true;

        Life = m_initialLife;
    }

    protected override void InternalHit()
    {
        if (GetAnimation<UnitAnimationHit>() == null)
            Animations.Add(new UnitAnimationHit("Hit"));
    }

    protected override void InternalKill()
    {
        Squad.ShowWarningUI = false;
        Squad.PersistantWarningUI = false;

        // The spawn sequence runs as a coroutine on NetworkWrapper's instance.
        NetworkWrapper.Instance.StartCoroutine(SpawnUnit());

        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
            SuccesManager.Instance.AddVarData("AA029", 1);
    }

    /// <summary>
    /// Timeline after death: the first child is removed and the explosion plays; 0.4 s later the
    /// reward spawns; 0.65 s after that the crate is destroyed. Three seconds later the item squad
    /// is enabled, paused if movement input is off, and this unit leaves its squad.
    /// </summary>
    IEnumerator SpawnUnit()
    {
        if (GameObject != null)
        {
            UI.Instance.FeedbackKillManager.AddFeedbackScreenPosition(GameObject.transform.position);

            ClassicGameplay.Instance.AddGauge(GameObject.GetComponent<BossLootMonobehavior>().GaugeToAdd, false);

            GameObject.GetComponent<BossLootMonobehavior>().PrefabExplosion.GetComponent<ParticleSystem>().Play();
            Object.Destroy(GameObject.transform.GetChild(0).gameObject);

            yield return new WaitForSeconds(0.4f);

            Squad squad = null;
            // A power-up is used only when IsPowerUp is set and the gameplay allows one; otherwise
            // a weighted random item is spawned as a squad.
            if (IsPowerUp && GameObject.GetComponent<BossLootMonobehavior>().TryGetPowerUp())
            {
                ClassicGameplay.Instance.SpawnPowerUp(GameObject.transform.position, false);
            }
            else
            {
                var itemInfo = GameObject.GetComponent<BossLootMonobehavior>().GetRandomItem();

                squad = CommonLoader.Instance.CreateSquadFromSpecialItem(itemInfo.Item, itemInfo.Upgrade, 0, 0, GameObject.GetComponent<BossLootMonobehavior>().WorldTagName, GameObject);

                if (OnUnitSpawned != null)
                    OnUnitSpawned(this, squad);

                squad.FirstUnit.AreaToDefend = GameObject.GetComponent<BossLootMonobehavior>().WorldTagName;
                squad.Enabled = false;
            }

            yield return new WaitForSeconds(0.65f);

            Object.Destroy(GameObject);

            yield return new WaitForSeconds(3.0f);

            if (squad != null)
            {
                squad.Enabled = true;
                if (!UI.Instance.InputsGameplay.CanMove)
                    squad.Paused = true;
            }

            Squad.Remove(this);
        }
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!ClassicGameplay.Instance.FirstMoveDone)
            return false;

        // Lifetime counts only once the first move is done, because of the early return above.
        m_lifeTime += Time.deltaTime;

        if (m_lifeTime > 1.2f && !Focusable)
        {
            Focusable = true;
        }

        UpdateAnimations();

        return false;
    }
}
