/*
 * A dropped bomb that lands, blinks between two atlas sprites and then explodes through
 * Shell.ShellExplosion. OnEnable resolves the sprite indices and the blink period, and checks
 * whether a unit is already within DamagingArea, in which case it explodes at once. EnableFall
 * moves the bomb along the helicopter's trajectory curve and then starts the blink countdown with
 * EnableAnimation. Update shows the HitGround effect once as the bomb comes down near the ground.
 * A MaxiShellField bomb also throws out eight smaller bombs when it explodes, and each one checks
 * for units when it lands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShellFieldBehavior : MonoBehaviour
{
    public int Damage;
    public float DamagingArea;
    public exSprite Visual;
    public exAtlas GroundAtlas;
    public string TexturesOn;
    public string TexturesOff;
    public float Duration = 2;
    public float BlinkingFrequency = 10;
    public GameObject HitGround;
    public GameObject Shadow;
    public bool MaxiShellField = false;
    public int EmitterMacroIndex;

    private int m_onTextureIndex;
    private int m_offTextureIndex;

    private float m_period;
    /// <summary>
    /// Countdown in seconds for the blink loop, normally reset by EnableAnimation before the loop
    /// starts.
    /// </summary>
    private float m_timer = 0.9f;

    /// <summary>
    /// Height from the previous frame, used to tell whether the bomb is falling.
    /// </summary>
    private float _previousY;

    private bool m_exploded = false;

    void OnEnable()
    {
        m_onTextureIndex = GroundAtlas.GetIndexByName(TexturesOn);
        m_offTextureIndex = GroundAtlas.GetIndexByName(TexturesOff);

        SetTextureOn();

        m_period = 1f / BlinkingFrequency;

        // Lets a bomb enabled on top of units explode right away instead of waiting for the
        // countdown.
        ExecuteTrigger();
    }

    void Update()
    {
        if (HitGround != null)
        {
            Vector3 position = transform.position;

            // Only below height 2 and only while the height is dropping; the activeSelf check
            // stops the effect and sound from replaying.
            if (position.y < 2)
            {
                if (_previousY > transform.position.y)
                {
                    if (!HitGround.activeSelf)
                    {
                        HitGround.SetActive(true);
                        AudioController.Play("Fight_Veh_Hive_Bomb_Impact_Rnd");
                    }
                }
            }
        }

        _previousY = transform.position.y;
    }

    private IEnumerator Animation()
    {
        // Each pass shows off then on for one period each, so it takes 2 × period. For example,
        // Duration 2, a bonus of 1 and frequency 10 give a period of 0.1 s, 10 passes and an
        // explosion after about 2 s.
        while (m_timer > 0)
        {
            SetTextureOff();
            yield return new WaitForSeconds(m_period);

            SetTextureOn();
            yield return new WaitForSeconds(m_period);

            m_timer -= m_period * 2;
        }

        Explode();
    }

    void SetTextureOn()
    {
        Visual.SetSprite(GroundAtlas, m_onTextureIndex);
    }

    void SetTextureOff()
    {
        Visual.SetSprite(GroundAtlas, m_offTextureIndex);
    }

    public void ExecuteTrigger()
    {
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        if (squads.Count > 0)
        {
            foreach (Squad squad in squads)
            {
                foreach (Unit unit in squad.Units)
                {
                    if ((unit.Position - transform.position).sqrMagnitude < DamagingArea * DamagingArea)
                    {
                        Explode();
                        return;
                    }
                }
            }
        }
    }

    private IEnumerator Fall(Vector3 to, float totalTime, HeliPigmentMonoBehavior helico)
    {
        Vector3 from = transform.position;
        Vector3 deltaTo = to - from;

        // If the target is beyond the helicopter's reach on the ground plane, the offset is scaled
        // to ShootDistanceMax and the original vertical drop is kept.
        if (GenericTool.GetDistanceWithoutYSq(from, to) > helico.ShootDistanceMax * helico.ShootDistanceMax)
        {
            float t = deltaTo.y;
            deltaTo = deltaTo.normalized * helico.ShootDistanceMax;
            deltaTo.y = t;
        }

        deltaTo += new Vector3(0.3f, 0.55f, 0.3f);

        AnimationCurve path = helico.BombTrajectoryY;
        float areaMax = helico.DamagingAreaRadius;

        UnitEventsManager.Instance.CallEvent("CommonAmortisseur", gameObject, "Visual", null);

        float time = 0.01f;
        // Progress fTo rises by 0.01 / totalTime per step and reaches about 1 at landing. For
        // example, totalTime 0.5 takes 50 steps.
        float step = time / totalTime;
        float fTo = 0;

        exSprite shadow = Shadow.GetComponent<exSprite>();

        for (float f = 0; f < totalTime; f += time)
        {
            fTo += step;

            // x and z move linearly, while height follows the helicopter's BombTrajectoryY curve
            // scaled by the vertical drop.
            transform.position = from + new Vector3(deltaTo.x * fTo, path.Evaluate(fTo) * deltaTo.y, deltaTo.z * fTo);

            // The shadow fades in as the bomb nears the ground.
            shadow.color = new Color(1, 1, 1, fTo);

            yield return new WaitForSeconds(time);
        }

        enabled = true;
        // Takes the helicopter's damage radius only once the bomb has landed.
        DamagingArea = areaMax;

        EnableAnimation();

        yield return new WaitForSeconds(1.0f);
    }

    public void EnableFall(Vector3 to, float totalTime, HeliPigmentMonoBehavior helico)
    {
        StartCoroutine(Fall(to, totalTime, helico));
    }

    public void EnableAnimation(bool withTechTreeBonus = true)
    {
        // When the tech-tree bonus applies, Duration is scaled by
        // GlobalsVariables.HelicopterBombDuration.
        m_timer = Duration * (withTechTreeBonus == true ? GlobalsVariables.HelicopterBombDuration : 1f);

        StartCoroutine(Animation());
    }

    public bool Exploded()
    {
        return m_exploded;
    }

    public void Explode(bool ground = true)
    {
        AudioController.Play("Fight_Veh_Hive_Bomb_Explosion_Rnd");

        // Detaches the shadow so it outlives the bomb object; it fades and is removed after 0.25
        // s.
        Shadow.transform.parent = null;
        Shadow.AddComponent<RemoveTimer>().Timer = .25f;
        TweenAlpha.Begin(Shadow, .25f, .1f).animationCurve.AddKey(.65f, 0);

        // With destroyAfterBurst true, the explosion coroutine running on this object destroys it.
        Shell.ShellExplosion(this, Damage, DamagingArea, 0f, true, "Explosion", ground, true, EmitterMacroIndex);

        m_exploded = true;

        if (MaxiShellField)
        {
            SpawnFrag();
        }
    }

    private void SpawnFrag()
    {
        // Runs on NetworkWrapper's instance because this object is destroyed by the explosion,
        // which would stop any coroutine hosted on it.
        NetworkWrapper.Instance.StartCoroutine(SpawnFragCoroutine());
    }

    IEnumerator SpawnFragCoroutine()
    {
        float rotaMax = .5f;
        float rotaTimer = rotaMax;
        float minDist = 3f;

        Vector3 initialPos = this.transform.position;

        List<GameObject> _shattedShells = new List<GameObject>();

        //Shell Spawn
        for (int i = 0; i < 8; i++)
        {
            // Each fragment is enabled at once, so its OnEnable trigger check runs at the spawn
            // point; it then starts a 5 s countdown with damage 300 and radius 4.
            _shattedShells.Add(GameObjectExtension.Instantiate("Soldiers/HeliShell", this.transform.position, Quaternion.identity));
            ShellFieldBehavior shell = _shattedShells[i].GetComponent<ShellFieldBehavior>();
            shell.enabled = true;
            shell.Duration = 5;
            shell.EmitterMacroIndex = EmitterMacroIndex;
            shell.Damage = 300;
            shell.DamagingArea = 4;
            shell.EnableAnimation();
        }

        //Shell Rotate
        while (rotaTimer > 0)
        {
            // Progress p = (0.5 − rotaTimer) / 0.5 goes from 0 to 1. The horizontal offset
            // 3·sin(pπ/2) grows to 3, and the height 5·sin(pπ) rises to 5 at p = 0.5 and falls
            // back to 0.
            float sin = Mathf.Sin(((rotaMax - rotaTimer) / (rotaMax * 2)) * Mathf.PI) * minDist;
            float cos = 5 * Mathf.Sin(((rotaMax - rotaTimer) / (rotaMax)) * Mathf.PI);

            // i = 1 and 2 place two fragments on each of the four diagonal directions, at 1× and
            // 2× the offset, ending about 3 and 6 units out on each axis.
            for (int i = 1; i < 3; i++)
            {
                // A fragment may already have exploded and been destroyed, and Unity's null check
                // catches that.
                if (_shattedShells[i - 1] != null)
                {
                    _shattedShells[i - 1].transform.position = initialPos + new Vector3(i * sin, cos, i * sin);
                }
                if (_shattedShells[i + 1] != null)
                {
                    _shattedShells[i + 1].transform.position = initialPos + new Vector3(-i * sin, cos, i * sin);
                }
                if (_shattedShells[i + 3] != null)
                {
                    _shattedShells[i + 3].transform.position = initialPos + new Vector3(-i * sin, cos, -i * sin);
                }
                if (_shattedShells[i + 5] != null)
                {
                    _shattedShells[i + 5].transform.position = initialPos + new Vector3(i * sin, cos, -i * sin);
                }
            }

            rotaTimer -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < 8; i++)
        {
            if (_shattedShells[i] == null)
            { continue; }
            ShellFieldBehavior shell = _shattedShells[i].GetComponent<ShellFieldBehavior>();
            // Snaps each surviving fragment to the ground and checks for units under it, so
            // landing on a unit sets it off.
            Vector3 pos = _shattedShells[i].transform.position; pos.y = 0; _shattedShells[i].transform.position = pos;
            shell.ExecuteTrigger();
        }
    }
}
