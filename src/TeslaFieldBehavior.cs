/*
 * Drives one tesla tower that fires lightning at the next tower of its chain. Towers register
 * through SetGroup under their parent transform. The first Start in a scene then builds every
 * group once. In that step each tower links to the tower at the next index and finds the
 * under-group it belongs to. ThunderInfos holds the beam geometry and timing toward the next
 * tower, plus a self-aimed copy used for idle sparks. Coroutines loop sparks or bolts until their
 * finished flags are set. Update polls visibility to keep a shared on-screen count that starts and
 * stops a looping sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TeslaFieldBehavior : MonoBehaviour , ITrapDestroyabe{
    [Header("Gameplay Design")]
    public float DamageRadius = 2.5f;
    public float DelayChangingPlot = 3f;
    public float ComingOffset = 0.67f;
    public int ThunderNumberOffset = 20;
    public int ThunderNumberFeedback = 5;
    public float DelayBetweenThunderFB = 0.1f;
    public float DelayBetweenThunderFBMax = 0.25f;

    public const float Speed = 40;
    public const float DelayBetweenFeedbacks = 0.2f;

    public float EndTripDelay = 0f;

    private const float UpdateDelay = 0.1f;
    [Header("Animation Design")]
    public float StartingOffset;
    public AnimationCurve ThunderPerMeter;

    [Header("Object References")]
    public Transform HighPoint;
    public Transform BurstRoot;

    private TeslaFieldBehavior m_nextPoint = null;

    [HideInInspector]
    public TeslaUnderGroup UnderGroup;

    [HideInInspector]
    public bool IsExtremity = false;

    bool m_disabled = false;

    [HideInInspector]
    public int Index;
    /// <summary>
    /// The setter builds the beam toward the new tower before storing it. IsLast reads
    /// value.Distance, so the next tower's own beam must already exist. An extremity whose beam is
    /// 9 long, before a tower whose beam is 5 long, gives 9 &gt; 7.5, so IsLast is true.
    /// </summary>
    public TeslaFieldBehavior NextPoint
    {
        get
        {
            return m_nextPoint;
        }
        set
        {
            m_thunder = new ThunderInfos(this, value);

            m_nextPoint = value;
            IsLast = this.IsExtremity && Distance > (value.Distance * 1.5f);
        }
    }
    [HideInInspector]
    public bool FeedbackFinished = true;
    [HideInInspector]
    public bool ThunderFinished = true;
    [HideInInspector]
    public bool IsLast = false;

    /// <summary>
    /// Must run before towers call SetGroup in a new scene, since SetGroup and the TeslaGroup
    /// constructor both need the dictionary it creates.
    /// </summary>
    public static void ResetPositions()
    {
        TeslaGroup.TeslaGroups = new Dictionary<Transform, TeslaGroup>();
        TeslaUnderGroup.UndergroupsCount = 0;
        s_launched = false;
    }

    [HideInInspector]
    public bool OnScreen = false;

    float m_updateTimer = 0;

    [HideInInspector]
    public bool IsFirst = false;

    public static int TeslaOnScreen = 0;
    private ThunderInfos m_thunder;

    private ThunderInfos m_staticThunder;
    void Start()
    {
        int level = 1;
        if (LevelAttack.PlayerToAttack != null)
        {
            level = LevelAttack.PlayerToAttack.TechTreeBranchLevel("Tesla");
        }
        // Only the first tower to start builds the under-groups of every registered group, so all
        // towers must have called SetGroup before any Start runs.
        if (!s_launched)
        {
            s_launched = true;
            TeslaGroup.Start();
            TeslaOnScreen = 0;
            
        }

        // The tower is used as both ends of this beam, so the beam serves only as a start point
        // and shadow point for the idle sparks.
        m_staticThunder = new ThunderInfos(this, this);
    }

    /// <summary>
    /// A second tower with the same index in the same group replaces the first one.
    /// </summary>
    public void SetGroup(Transform parent, int index)
    {
        Index = index;
        if (TeslaGroup.TeslaGroups.ContainsKey(parent))
        {
            TeslaGroup.TeslaGroups[parent].TeslasByIndex[index] = this;
        }
        else
        {

            new TeslaGroup(parent, this);

        }
    }

    /// <summary>
    /// Collects towers by walking up and then down from this index until an index is missing. With
    /// indices 1, 2, 3 and 5, tower 2 gathers 2, 3 and 1, but not 5.
    /// </summary>
    public void FindUnderGroup(TeslaGroup group)
    {
        List<TeslaFieldBehavior> trapList = new List<TeslaFieldBehavior>();
        trapList.Add(this);

        int stepper = Index;

        TeslaFieldBehavior trap;

        if (group.TeslasByIndex.TryGetValue(Index + 1, out trap))
        {
            NextPoint = trap;
        }

        while (group.TeslasByIndex.TryGetValue(++stepper, out trap))
        {
            trapList.Add(trap);
        }
        stepper = Index;

        while (group.TeslasByIndex.TryGetValue(--stepper, out trap))
        {
            trapList.Add(trap);
        }
        UnderGroup = TeslaUnderGroup.FindUnderGroup(group, trapList);

    }

    public float Distance
    {
        get
        {
            return m_thunder.Distance;
        }
    }

    public float ThunderLifeTime
    {
        get
        {
            return m_thunder.LifeTime;
        }
    }

    public void StartFeedBack(float delay = 0)
    {

        StartCoroutine(FeedBack(delay));
    }

    public void StopFeedBack(float delay = 0)
    {
        StartCoroutine(StopFeedBackSelf(delay));
    }

    IEnumerator StopFeedBackSelf(float delay)
    {
        yield return new WaitForSeconds(delay);
        FeedbackFinished = true;
    }

    /// <summary>
    /// Visibility is checked only once, when the delay ends. If the under-group is off screen, the
    /// coroutine ends while FeedbackFinished stays false until StopFeedBack or another call sets
    /// it.
    /// </summary>
    IEnumerator FeedBack(float delay = 0)
    {
        FeedbackFinished = false;
        yield return new WaitForSeconds(delay);

        if (UnderGroup.OnScreen)
        {
            while (!FeedbackFinished)
            {
                string animName = "Shoot_0006_0003";

                if (m_disabled)
                {
                    animName = "Shoot_0006_0002";
                }

                ShootSpecial specialShoot = ShootManager.Instance.AddSpecialShootStatic(m_staticThunder.StartPosition, animName, null, 0, 0, 
                    DelayBetweenThunderFB * 2f, 0f, UnityEngine.Random.Range(0, 1) != 0 ? 1f : -1f, 0, 2f, 0f, true, string.Empty);

                Vector3 shadowPosition = m_staticThunder.ShadowPosition;
                ShootManager.Instance.AddShadow(shadowPosition, 0f,Vector3.zero, Speed,100f, 0.5f,3f);
                // Sparks repeat every 0.1 to 0.25 seconds with the default settings, until
                // FeedbackFinished is set.
                yield return new WaitForSeconds(Random.Range(DelayBetweenThunderFB, DelayBetweenThunderFBMax) );
            }
        }
    }

    public void StopLightning(float delay = 0)
    {
        if (ThunderFinished)
        {
            return;
        }
        StartCoroutine(StopThunder(delay));
    }

    IEnumerator StopThunder(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!ThunderFinished)
            ThunderFinished = true;
    }

    public void LaunchLightning(float delay = 0)
    {
        StartCoroutine(LaunchSelfThunders(delay));
    }

    /// <summary>
    /// Setting FeedbackFinished ends any spark loop, so idle sparks and bolts never run together.
    /// Off screen, the coroutine only waits as long as a full volley would last.
    /// </summary>
    IEnumerator LaunchSelfThunders(float delay)
    {

        ThunderFinished = false;
        FeedbackFinished = true;
        yield return new WaitForSeconds(delay);

        if (UnderGroup.OnScreen)
        {
            AudioController.Play("Fight_Veh_Tesla_Shot_Rnd");

            while (!ThunderFinished)
            {
                // The wait comes before each bolt, so a StopLightning that lands during the wait
                // still lets one more bolt fire.
                yield return new WaitForSeconds(m_thunder.DelayBetweenThunder);

                string animName = "Shoot_0006_0003";

                if(m_disabled){
                    animName = "Shoot_0006_0002";
                }

                ShootSpecial specialShoot = ShootManager.Instance.AddSpecialShoot(m_thunder.StartPosition, animName, null, 3000, 50, m_thunder.Distance, m_thunder.Direction, Speed,
                    0, 3f, DamageRadius, true, string.Empty);

                Vector3 shadowPosition = m_thunder.ShadowPosition;
                ShootManager.Instance.AddShadow(shadowPosition, m_thunder.ShadowDistance, m_thunder.ShadowDirection, Speed, 20f, 0.4f, 3f);
            }
        }
        else
        {
            yield return new WaitForSeconds(m_thunder.ThundersCount * m_thunder.DelayBetweenThunder);
        }

    }


    void Update()
    {

        if (IsFirst)
        {
            UnderGroup.Update();
        }

        // Visibility is checked at intervals rather than every frame, and the accepted viewport
        // area extends well beyond the screen. The interval is 0.1 × (1 + x % 2): x = 0.5 waits
        // 0.15 seconds, and x = -0.5 waits 0.05 seconds because % keeps the sign.
        m_updateTimer -= Time.deltaTime;
        if (m_updateTimer < 0f)
        {
            Vector3 pointReferential = Camera.main.WorldToViewportPoint(this.transform.position);

            if (pointReferential.x > -0.7f && pointReferential.x < 1.7f && pointReferential.y < 1.5f && pointReferential.y > -0.85f)
            {
                if (!OnScreen)
                {
                    OnScreen = true;

                    // The loop starts only when the first tower enters the screen; later towers
                    // just raise the count.
                    if (TeslaOnScreen <= 0)
                    {
                        AudioController.Play("Fol_Veh_Tesla_Static_Lp");
                    }
                    TeslaOnScreen++;
                    UnderGroup.ComputeOnScreen();
                }
            }
            else
            {

                if (OnScreen)
                {
                    LeaveScreen();
                    UnderGroup.ComputeOnScreen();
                }
            }

            m_updateTimer = UpdateDelay * (1 + (pointReferential.x % 2));

        }
    }
    public bool IsActive()
    {
        return !m_disabled;
    }

    public void OnGroupDestroy()
    {
        ThunderFinished = true;
        FeedbackFinished = true;
    }

    /// <summary>
    /// Plays the hit animation, waits 1.5 seconds, spawns an explosion and the burst animation. It
    /// leaves the on-screen count before destroying the object, so the looping sound can stop.
    /// </summary>
    public IEnumerator DestroyPlot()
    {
        GetComponent<SpriteAnimable>().PlayAnimation("Hit");

        yield return new WaitForSeconds(1.5f);

        GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", BurstRoot.position, Quaternion.Euler(30f, 45f, 0f));

        GetComponent<SpriteAnimable>().PlayAnimation("Burst");
        yield return new WaitForSeconds(UpdateDelay);
        if (OnScreen)
        {
            LeaveScreen();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The tower is no longer counted on screen; the static loop stops with the last one.
    /// </summary>
    private void LeaveScreen()
    {
        OnScreen = false;
        TeslaOnScreen--;
        if (TeslaOnScreen <= 0)
        {
            AudioController.Stop("Fol_Veh_Tesla_Static_Lp");
            TeslaOnScreen = 0;
        }
    }

    /// <summary>
    /// The under-group is told first. Then both loops are stopped through their flags, and the
    /// tower switches to the disabled animation before being destroyed.
    /// </summary>
    public void DestroyTrap()
    {
        UnderGroup.OnDestroyChild(this);
        ThunderFinished = true;
        m_disabled = true;


        FeedbackFinished = true;
        StartCoroutine(DestroyPlot());
    }

    public Vector3 GetTargetPoint()
    {
        return BurstRoot.position;
    }

    public class ThunderInfos
    {
        public Vector3 StartPosition;
        public Vector3 Direction;
        public float Distance;

        public Vector3 ShadowPosition;
        public Vector3 ShadowDirection;
        public float ShadowDistance;

        public float LifeTime;
        public int ThundersCount;
        public float DelayBetweenThunder;

        public float TotalShootTime;

        /// <summary>
        /// Pulls the start back by StartingOffset, puts the shadow at ground level, shifts the
        /// start 0.65 right and 0.25 down in camera space, and stretches the beam by ComingOffset.
        /// A 9-unit beam gives LifeTime (9 - 1) / 40 = 0.2 seconds. A curve value of 0 with offset
        /// 20 gives (0 + 20) × 1.4 = 28 bolts spaced about 0.036 seconds apart, so a volley lasts
        /// about 1 second and TotalShootTime about 1.2.
        /// </summary>
        public ThunderInfos(TeslaFieldBehavior self, TeslaFieldBehavior next)
        {
            StartPosition = self.HighPoint.position;
            Direction = next.HighPoint.position - StartPosition;

            StartPosition -= Direction.normalized * self.StartingOffset;

            ShadowPosition = StartPosition - Vector3.up * (self.HighPoint.position.y + 0.5f);
            StartPosition += Camera.main.transform.right * 0.65f + Camera.main.transform.up * -0.25f;

            Direction += Direction.normalized * self.ComingOffset;
            Distance = Direction.magnitude;
            ShadowDirection = Direction;
            ShadowDirection.y = 0;
            ShadowDistance = ShadowDirection.magnitude;
            LifeTime = (Distance - 1f) / Speed;
            ThundersCount = (int)((self.ThunderPerMeter.Evaluate(Distance) + self.ThunderNumberOffset) * LaunchingDuration);
            float dot = Mathf.Abs(Vector3.Dot(Camera.main.transform.right.normalized, Direction.normalized));

            if (dot < 0.5f)
            {
                ThundersCount /= (int)(1 + (0.5f - dot) * 1.5f);
            }
            DelayBetweenThunder = 1f / ThundersCount;
            TotalShootTime = ThundersCount * DelayBetweenThunder + LifeTime;
        }
    }

    public const float LaunchingDuration = 1.4f;


    static bool s_launched = false;

}
