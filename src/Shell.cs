/*
 * Moves a shell projectile along a cubic Bezier and makes it burst after LifeTime seconds.
 * Initialize must run first: it records the start, resets scale and starts the Explode coroutine.
 * FixedUpdate advances the curve parameter so it reaches 1 as that delay ends, and LateUpdate
 * keeps the shadow under the shell. Explode flattens the object to y = 0, calls DoDamage, fires
 * OnExplode, spawns the explosion prefab and can destroy the object. ShellExplosion lets any
 * MonoBehaviour run the same burst sequence on its own coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Vectrosity;

public class Shell : Projectile
{
    public struct ShellPathInfos
    {
        public Vector3 PositionStart;
        public Vector3 PositionEnd;
        public Vector3 AnchorStart;
        public Vector3 AnchorEnd;
    }


    public float DamagingAreaRadius = 7f;
    public int Damage = 1;
    public float LifeTime = 1f;

    public Action<Vector3> OnExplode;
    public int AreaDamage;
    public Vector3 Target;

    public ShellPathInfos PathInfos;

    private Vector3 m_startPosition;
    private float m_timer = 0f;

    public bool NoExplosion;

    private GameObject m_shadow;
    private GameObject m_visual;
    /// <summary>
    /// The coroutine runs on the caller, so it stops if that behaviour's object is destroyed or
    /// deactivated before burstDelay passes.
    /// </summary>
    public static void ShellExplosion(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, string explosionType = "TankExplosion", bool ground = true, bool enemy = false, int macroInfoIndex = -1, bool noExplosion = false)
    {
        behavior.StartCoroutine(Explode(behavior, damage, area, burstDelay, destroyAfterBurst, noExplosion, explosionType, ground, enemy, macroInfoIndex));
    }

    void Awake()
    {
        m_shadow = transform.FindChild("Shadow").gameObject;
        m_visual = transform.FindChild("Visual").gameObject;
    }

    public void Initialize()
    {
        m_startPosition = this.transform.position;
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        // LifeTime is used as the burst delay so the explosion lines up with the Bezier parameter
        // reaching 1 in FixedUpdate.
        StartCoroutine(Explode(this, this.Damage, this.DamagingAreaRadius, this.LifeTime, true, NoExplosion, "TankExplosion"));
    }

    static IEnumerator Explode(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, bool noExplosion = false, string explosionType = "TankExplosion", bool ground = true, bool enemy = false, int macroInfoIndex = -1)
    {
        yield return new WaitForSeconds(burstDelay);

        if (BossGeneric.IsBossFighting)
        {
            AudioController.Play("Fight_Boss_Gen_Target_Rnd");
        }
        else
        {
            AudioController.Play("Fight_Veh_Gen_Target_Rnd");
        }

        // Drops the object to ground height before DoDamage, so the radius check is measured from
        // the impact point on the ground.
        behavior.transform.position -= new Vector3(0f, behavior.transform.position.y, 0f);

        DoDamage(behavior, damage, area, burstDelay, destroyAfterBurst, macroInfoIndex);

        // Offset from the impact point to where the explosion prefab is placed; the "Explosion"
        // type replaces it below with its own offset, a tilted rotation and quarter scale.
        Vector3 deltaExplosion = new Vector3(-0.34f, -0.21f, -0.9f);
        Vector3 position = behavior.transform.position;

        if (ground)
        {
            position.y = 0f;
        }

        Shell shell = behavior as Shell;
        if (shell != null && shell.OnExplode != null)
        {
            // Listeners receive the ground impact point before the visual offset is added.
            shell.OnExplode(position);
        }

        if (!noExplosion)
        {
            Quaternion exploRota = Quaternion.identity;

            if (explosionType == "Explosion")
            {
                deltaExplosion = new Vector3(1.3f, .8f, 1.45f);
                exploRota = Quaternion.Euler(30f, 45f, 0f);
            }

            position += deltaExplosion;

            GameObject go = GameObjectExtension.Instantiate("Feedbacks/" + explosionType, position, exploRota);
            if (enemy)
            {
                go.GetComponent<SpriteColorSwitcher>().enabled = true;
            }

            if (explosionType == "Explosion")
            {
                go.transform.localScale = Vector3.one * 0.25f;
            }
        }

        if (destroyAfterBurst)
        {
            Destroy(behavior.gameObject);
        }

        yield break;
    }

    private static void DoDamage(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, int emitterIndex)
    {
        int macroItemIndex = -1;

        // While Invincibility is active, no unit is hit. Returning here, before the flag below is
        // raised, means DisableLoseSoldier is never left set to true.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

        MacroItemInformation macroInfo = behavior.GetComponent<MacroItemInformation>();

        if (macroInfo != null)
        {
            macroItemIndex = macroInfo.MacroTileIndex;
        }

        // When an emitter index or macro tile index is known, the generic loss counting is turned
        // off. Losses are then credited to that item below, after which the flag is cleared.
        if (macroItemIndex != -1 || emitterIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }

        int loseActualSoldier = 0;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                // Compares squared distances to avoid a square root; a unit exactly at the radius
                // is not hit.
                if ((unit.Position - behavior.transform.position).sqrMagnitude < area * area)
                {
                    unit.Hit(damage);

                    if ((unit.Team == 0) && (unit.Life <= 0))
                    {
                        loseActualSoldier++;
                    }
                }
            }
        }

        // The emitter index takes priority over the MacroItemInformation component when both are
        // set.
        if (emitterIndex != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(loseActualSoldier, emitterIndex);
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
        else if (macroItemIndex != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(loseActualSoldier, macroInfo);
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
    }

    private void LateUpdate()
    {
        // Pins the shadow at height 0.1 directly under the shell's current x/z, after the movement
        // for this frame.
        m_shadow.transform.position = new Vector3(this.transform.position.x, 0.1f, this.transform.position.z);
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 s step and LifeTime 1,
        // t reaches 1 after 50 steps.
        m_timer += Time.deltaTime / LifeTime;

        transform.position = VectorLine.GetBezierPoint3D(ref PathInfos.PositionStart, ref PathInfos.AnchorStart, ref PathInfos.PositionEnd, ref PathInfos.AnchorEnd, m_timer);
        // The visual keeps its 30°/45° view tilt and spins around Z by t × 1000 degrees, about 2.8
        // turns over the full flight.
        m_visual.transform.rotation = Quaternion.Euler(30f, 45f, m_timer * 1000f);
    }
}
