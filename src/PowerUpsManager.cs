/*
 * A singleton that sets up the power-ups at Awake. It drops entries marked Deactivate and lists
 * every type whose level is above zero as available. It then builds a tree with one node per
 * matching entry, used to cycle through the types. A power-up is activated through
 * PowerUpConsumption, which replaces any running non-Logistic consumption object after 0.1 s. It
 * then calls StartNewPowerUp, which records the type and durability, spawns a consumption object
 * and manages the power-up music with a shared static counter. The effect functions change a
 * squad's TeamInformation. Only ShootFrequency and Logistic are registered in PowerUpsDico.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpsManager : MonoBehaviour
{
    public static PowerUpsManager Instance;

    [HideInInspector]
    public bool DroppedPowerUp;

    public List<PowerUpsInfos> PowerUps;
    public PowerUpsInfos CurrentPowerInfo;
    public GameObject ConsumptionReference;

    [HideInInspector]
    public PowerUpsType PowerUpActual;
    public GameObject Container;
    public GameObject IconContainer;
    public UILabel Label;

    [HideInInspector]
    public float FlashValue;

    public float PowerUpsAddDuration;

    public SpritePartCurve BumpCurve;
    public SpritePartCurve BumpCurveDesc;
    public SpritePartCurve BumpSameSize;
    public SpritePartCurve FallingCartridgeCurve;
    public SpritePartCurve FallingCartridgeRotationCurve;
    public SpritePartCurve PowerUpSpeedCurve;

    public GameObject TankInvokationReference;
    public TankInvokationInformations TankInvokationInformationsRef;

    public AnimationCurve SkyFallingCurve;
    public AnimationCurve WarningDisplayCurve;
    public Material Laser;

    [HideInInspector]
    public List<PowerUpsType> AvailablePowerUps = new List<PowerUpsType>();

    public List<PowerUpsType> PowerUpsInfosList = new List<PowerUpsType>();

    [Range(0, 100)]
    public int DropChance = 20;

    [HideInInspector]
    public PowerUpsTree PowerUpsTreeRef = new PowerUpsTree();

    /// <summary>
    /// Counts power-ups whose music phase overlaps, so only the first pauses the level music and
    /// only the last plays the end cue.
    /// </summary>
    public static int PlayingPowerUpMusic;
    public static bool LockLogistic;

    [HideInInspector]
    public List<UnitAnimation> IndependantAnimations;

    private float m_actualPowerUpTime;
    private GameObject m_couroutine;
    private PowerUpsType m_powerUp;
    private float m_durability;
    /// <summary>
    /// Maps a type to a Func taking Squad and PowerUpsType and returning float. Callers must cast
    /// or dynamically invoke it.
    /// </summary>
    private Dictionary<PowerUpsType, System.Delegate> m_powerUpsDictionary = new Dictionary<PowerUpsType, Delegate>();

    public Dictionary<PowerUpsType, System.Delegate> PowerUpsDico
    {
        get
        {
            return m_powerUpsDictionary;
        }
    }

    public float ActualPowerUpTime
    {
        get
        {
            return m_actualPowerUpTime;
        }
        set
        {
            m_actualPowerUpTime = value;
        }
    }

    public PowerUpsType PowerUp
    {
        get
        {
            return m_powerUp;
        }
    }

    public float Durability
    {
        get
        {
            return m_durability;
        }
    }

    /// <summary>
    /// Resets the static state so the next instance starts with no music count.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        PlayingPowerUpMusic = 0;
    }

    void Awake()
    {
        Instance = this;

        // These two entries exist only after Awake has run. Other types have no delegate here.
        m_powerUpsDictionary[PowerUpsType.ShootFrequency] = new Func<Squad, PowerUpsType, float>(ShootFrequencyFunction);
        m_powerUpsDictionary[PowerUpsType.Logistic] = new Func<Squad, PowerUpsType, float>(InvokeTank);

        LockLogistic = false;

        GlobalsVariables.PowerUpsLevel[(int)PowerUpsType.Invincibility] = GlobalsVariables.Invincibility;
        IndependantAnimations = new List<UnitAnimation>();

        // Removing an entry shifts the later ones down, so --i re-checks the same index. With
        // entries A, B(deactivated), C, the loop removes B and then checks C at index 1.
        for (int i = 0; i < PowerUps.Count; ++i)
        {
            if (PowerUps[i].Deactivate)
            {
                GlobalsVariables.PowerUpsLevel[(int)PowerUps[i].PowerUpType] = 0;
                PowerUps.Remove(PowerUps[i]);
                --i;
            }
        }

        // Starts at 1 to skip None and stops before Count. With the current enum, that covers
        // ShootFrequency, Invincibility and Logistic.
        for (int i = 1; i < (int)PowerUpsType.Count; ++i)
        {
            PowerUpsInfosList.Add((PowerUpsType)i);
            if (GlobalsVariables.PowerUpsLevel[i] > 0)
                AvailablePowerUps.Add((PowerUpsType)i);
        }

        int index = 0;
        int powerUpIndex = 0;
        // Each PowerUps entry matching an available type gets its own tree node, numbered in order
        // by index. Both branches store the configured level minus one.
        foreach (var item in AvailablePowerUps)
        {
            foreach (var info in Instance.PowerUps)
            {
                if (info.PowerUpType == item)
                {
                    if (info.CumulativeEffects)
                    {
                        info.CurrentPowerUpLevel = GlobalsVariables.PowerUpsLevel[(int)info.PowerUpType] - 1;
                        PowerUpsTreeRef.AddPowerUp(info.PowerUpType, index, powerUpIndex);
                        index += 1;
                    }
                    else
                    {
                        PowerUpsTreeRef.AddPowerUp(info.PowerUpType, index, powerUpIndex);
                        index += 1;
                        info.CurrentPowerUpLevel = GlobalsVariables.PowerUpsLevel[(int)info.PowerUpType] - 1;
                    }
                }
            }
            powerUpIndex++;
        }

        PowerUpsTreeRef.RandomizeOrder();
    }

    /// <summary>
    /// Clears the consumed flag on team 0 squads and destroys the tracked consumption object.
    /// </summary>
    public void Init()
    {
        foreach (var item in SoldiersManager.Instance.GetSquads(0))
        {
            item.PowerUpConsumed = false;
        }
        UnityEngine.Object.Destroy(m_couroutine);
    }

    /// <summary>
    /// Falls back to CurrentPowerInfo when no entry matches, so the caller always gets an object.
    /// </summary>
    public PowerUpsInfos GetPowerUpInfos(PowerUpsType powerType)
    {
        foreach (var item in Instance.PowerUps)
        {
            if (item.PowerUpType == powerType)
            {
                return item;
            }
        }
        return CurrentPowerInfo;
    }

    public static PowerUpsInfos GetStaticPowerUpInfos(int index)
    {
        return Instance.PowerUps[index];
    }

    public void PowerUpConsumption(PowerUpsType powerupType, float durability, PowerUpsType type, bool IsRealPowerUp)
    {
        if(ClassicGameplay.Instance.GameEnded)
        {
            return;
        }
        // Only non-Logistic consumptions are replaced. The 0.1 s delay lets the old one be killed
        // before the new one is created. The type check uses the separate type argument, not
        // powerupType.
        if (m_couroutine != null && type != PowerUpsType.Logistic)
        {
            m_couroutine.GetComponent<PowerUpConsumption>().KillConsumption();
            StartCoroutine(StartNewPowerUp(powerupType, durability, .1f, IsRealPowerUp));
        }
        else
        {
            StartCoroutine(StartNewPowerUp(powerupType, durability, 0f, IsRealPowerUp));
        }

    }

    /// <summary>
    /// Uses the current power-up's type as the replacement check.
    /// </summary>
    public void PowerUpConsumption(PowerUpsType powerupType, float durability, bool IsRealPowerUp)
    {
        PowerUpConsumption(powerupType, durability, CurrentPowerInfo.PowerUpType, IsRealPowerUp);
    }

    IEnumerator StartNewPowerUp(PowerUpsType powerupType, float durability, float waitTime, bool IsRealPowerUp)
    {
        if (waitTime > 0)
            yield return new WaitForSeconds(waitTime);

        m_powerUp = powerupType;
        m_durability = durability;
        float actualTime = Time.time;

        GameObject newConsumption = Instantiate(ConsumptionReference, Vector3.zero, Quaternion.identity)as GameObject;

        newConsumption.name = "PowerUpConsumption";

        // Logistic consumptions are not tracked, so later calls and Init leave them alone.
        if (powerupType != PowerUpsType.Logistic)
            m_couroutine = newConsumption;

        newConsumption.GetComponent<PowerUpConsumption>().IsRealPowerUp = IsRealPowerUp;

        // Music handling applies only to ShootFrequency or Invincibility with a durability above 3
        // s.
        if (durability > 3)
        {
            if (powerupType == PowerUpsType.ShootFrequency || powerupType == PowerUpsType.Invincibility)
            {
                ++PlayingPowerUpMusic;

                if (PlayingPowerUpMusic < 2)
                {
                    MusicsManager.Instance.PauseCurrentMusic();
                    AudioController.PlayMusic("Mus_PowerUp");
                }

                if (Time.time - actualTime > durability - 2)
                {
                    --PlayingPowerUpMusic;
                    yield break;
                }

                // Polls every 0.1 s until 2 s before the end. For a durability of 10, the end cue
                // plays about 8 s in, and only if no other power-up still holds the counter.
                while (Time.time - actualTime < durability - 2)
                    yield return new WaitForSeconds(0.1f);
                --PlayingPowerUpMusic;
                if (PlayingPowerUpMusic < 1 && !ClassicGameplay.Instance.GameEnded)
                {
                    AudioController.Play("Misc_Special_PowerUp_End");
                }
            }
        }
    }

    public void AddAnimations(Squad squad)
    {
        if (m_couroutine)
        {
            m_couroutine.GetComponent<PowerUpConsumption>().AddAnimations(squad);
        }
    }

    public float ResistanceFunction(Squad squad, PowerUpsType powerUpType)
    {
        // The base value comes from the first team 0 squad, not from the given squad. Integer math
        // truncates: a base of 10 with Value 33 gives 10 + 330/100 = 13.
        int normalProtection = SoldiersManager.Instance.GetSquads(0)[0].TeamInformation.ShootProtection;
        squad.TeamInformation.ShootProtection = normalProtection + (normalProtection * (int)Instance.GetPowerUpInfos(powerUpType).Value / 100);
        return squad.TeamInformation.ShootProtection;
    }

    public float ShootFrequencyFunction(Squad squad, PowerUpsType powerUpType)
    {
        
        float shootRate = squad.TeamInformation.ShootRate;
        // Value is a divisor: a Value of 2 halves the shoot rate. The 0 return value only
        // satisfies the delegate signature.
        squad.TeamInformation.ShootRate = shootRate / Instance.GetPowerUpInfos(powerUpType).Value;

        return 0f;
    }

    public float InvokeTank(Squad squad, PowerUpsType powerUpType)
    {

        GameObject newTankInvokationRef = Instance.TankInvokationReference;

        GameObject newTankInvokation = Instantiate(newTankInvokationRef, Vector3.zero, Quaternion.identity) as GameObject;
        // Parenting to AnchorCenter keeps the world transform. So the local position and the
        // prefab's scale are set again afterwards to place it at the anchor's origin.
        newTankInvokation.transform.parent = GameObject.Find("AnchorCenter").transform;
        newTankInvokation.transform.position = Vector3.zero;
        newTankInvokation.transform.localPosition = Vector3.zero;
        newTankInvokation.transform.localScale = newTankInvokationRef.transform.localScale;

        newTankInvokation.SetActive(true);

        newTankInvokation.GetComponent<LaunchTankInvocationAnimation>().LaunchAnimation();

        AudioController.PlayFutur("Misc_Special_Anim_Tanks");

        return 0f;
    }
    public void InvokeColorWarEnemyTank()
    {

        GameObject newTankInvokationRef = Instance.TankInvokationReference;

        GameObject newTankInvokation = Instantiate(newTankInvokationRef, Vector3.zero, Quaternion.identity) as GameObject;
        // Turns off the standard launch script, and an added EnemyTankInvocation drives the
        // animation instead.
        newTankInvokation.GetComponent<LaunchTankInvocationAnimation>().enabled = false;
        newTankInvokation.transform.parent = GameObject.Find("AnchorCenter").transform;
        newTankInvokation.transform.position = Vector3.zero;
        newTankInvokation.transform.localPosition = Vector3.zero;
        newTankInvokation.transform.localScale = newTankInvokationRef.transform.localScale;

        newTankInvokation.SetActive(true);

        newTankInvokation.AddComponent<EnemyTankInvocation>().LaunchAnimation();

        AudioController.PlayFutur("Misc_Special_Anim_Tanks");
    }

    public float SpeedFunction(Squad squad, PowerUpsType powerUp)
    {
        float normalSpeed = squad.TeamInformation.SoldierSpeed;
        // Value is a percentage: a speed of 4 with Value 25 becomes 5.
        squad.TeamInformation.SoldierSpeed = normalSpeed + (normalSpeed * Instance.GetPowerUpInfos(powerUp).Value / 100.0f) ;
        return 0f;
    }

    [Serializable]
    public class PowerUpsAnimationsInfos
    {
        public AnimationTypes Name;
        public UnitAnimation Class;
        public Color Color;
        public float Durability;
        public float TimeToWait;
        public float Value;
    }

    [Serializable]
    public class AnimationsInfos
    {
        public string Name;
        public List<PowerUpsAnimationsInfos> Infos;
    }

    [Serializable]
    public class PowerUpsInfos
    {
        public string Name;

        public bool Deactivate;
        public PowerUpsType PowerUpType;
        public bool CumulativeEffects;
        public float Value;
        public float Durability;

        public TechTreeNode Node;
        public int NodeNumberWithEffects;

        public int CurrentPowerUpLevel;

        public AnimationsInfos[] AnimationsInfos;
        public string SpriteName;
    }

    [Serializable]
    public class TankInvokationInformations
    {
        public float Delay = 0.05f;
        public float Radius = 10.0f;
        public int Damages = 2000;
    }

    [HideInInspector]
    public class PowerUpsTree
    {
        public List<PowerUpsNode> Nodes;

        public int CurrentIndex;

        public PowerUpsTree()
        {
            CurrentIndex = 0;
            Nodes = new List<PowerUpsNode>();
        }

        /// <summary>
        /// Counts entries across all nodes. Nodes built by AddPowerUp hold one entry each.
        /// </summary>
        public int GetNbNodes()
        {
            int nb = 0;
            foreach (var item in Nodes)
            {
                nb += item.PowerUps.Count;
            }
            return nb;
        }

        public void RandomizeOrder()
        {
            foreach (var item in Nodes)
            {
                // Random.Range with ints excludes the upper bound. For a single-entry node this is
                // Range(0, 0), which gives 0.
                item.CurrentIndex = UnityEngine.Random.Range(0, item.PowerUps.Count - 1);
            }
        }

        public void AddPowerUp(PowerUpsType type, int index, int powerUpIndex)
        {
            PowerUpsNode node = new PowerUpsNode();
            node.Type = type;
            node.PowerUps.Add(index);

            Nodes.Add(node);
        }

        /// <summary>
        /// Advances the current node's inner index, then moves to the next node and wraps. With 3
        /// nodes, the index goes 0, 1, 2, 0.
        /// </summary>
        public void SwitchToNextPowerUp()
        {
            if (Nodes.Count <= CurrentIndex)
            {
                return;
            }

            Nodes[CurrentIndex].SwitchToNextPowerUp();

            CurrentIndex++;
            if (CurrentIndex >= Nodes.Count)
            {
                CurrentIndex = 0;
            }
        }

        /// <summary>
        /// There is no bounds check, so CurrentIndex must be inside Nodes.
        /// </summary>
        public int GetCurrentPowerUpPosition()
        {
            return Nodes[CurrentIndex].CurrentIndex;
        }

        /// <summary>
        /// Uses the tree index on AvailablePowerUps. This matches Nodes only when each available
        /// type has exactly one matching PowerUps entry. Out of range, it returns 0, which is None.
        /// </summary>
        public int GetCurrentPowerUp()
        {
            if (PowerUpsManager.Instance.AvailablePowerUps.Count <= CurrentIndex)
            {
                return 0;
            }

            return (int)PowerUpsManager.Instance.AvailablePowerUps[CurrentIndex];
        }

        public PowerUpsType GetCurrentPowerUpType()
        {
            if (Nodes.Count <= CurrentIndex)
            {
                // Falls back to ShootFrequency when the tree is empty or the index is past its
                // end.
                return PowerUpsType.ShootFrequency;
            }

            return Nodes[CurrentIndex].Type;
        }
    }

    [HideInInspector]
    public class PowerUpsNode
    {
        public int CurrentIndex;
        public PowerUpsType Type;
        public List<int> PowerUps;
        public PowerUpsNode()
        {
            CurrentIndex = 0;
            PowerUps = new List<int>();
            Type = PowerUpsType.None;
        }

        public void SwitchToNextPowerUp()
        {
            CurrentIndex++;
            if (CurrentIndex >= PowerUps.Count)
            {
                CurrentIndex = 0;
            }
        }
    }

    public enum PowerUpsType
    {
        None,
        ShootFrequency,
        Invincibility,
		Logistic,
        /// <summary>
        /// Used as a loop bound and is never a real power-up.
        /// </summary>
        Count,
    }

    public enum AnimationTypes
    {
        Bump,
        Flash,
        Halo,
        Resize,
        BumpXY,
        MuzzleFlash
    }
}
