/*
 * Spawns a UI medal that drifts off in a random direction, blinks and self-destructs unless it is
 * collected first. Its screen position is anchored to a point in the main camera's world, which is
 * captured on the first unpaused Update, and is then re-projected into the UI camera every
 * LateUpdate. Outside callers can pull it toward an aim point with Aspiration, test arrival with
 * IsNearTo, and collect it with SimulateClic or the Click path. A static list tracks living medals
 * so that DestroyMedals can age them all at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Medal : MonoBehaviour
{
    /// <summary>
    /// Shared by every medal. After the first collection in the tutorial scene it becomes false, so
    /// only that first pickup reports PicksUpMedals and later ones report PicksUpMedals1.
    /// </summary>
    static private bool s_firstMedalPickedMicro = true;

    /// <summary>
    /// Incremented once per successful CollectMedal. Nothing in this class resets it.
    /// </summary>
    static public int MedalCount = 0;
    /// <summary>
    /// Registry of live medals, filled in Start and emptied by CollectMedal, DestroyMedal and
    /// DestroyMedals.
    /// </summary>
    static private List<Medal> s_medals = new List<Medal>();

    public UISprite Shadow;
    public MedalFakeArea FakeCollision;
    public float TimeAlive = 1.75f;

    /// <summary>
    /// Distance moved per Aspiration call, not per second. It grows by 12 per second of calls and
    /// is capped at 15.
    /// </summary>
    float m_aspirationSpeed = 0.0f;
    /// <summary>
    /// Before this age in seconds, Aspiration, IsNearTo and WontDie leave the medal alone.
    /// </summary>
    float m_freeTimeForMerc = 0.8f;

    /// <summary>
    /// Added to every aim point, so medals converge on a spot shifted by (4, 0, 4) from the target.
    /// </summary>
    Vector3 m_mercOffset = new Vector3(4.0f, 0.0f, 4.0f);

    bool m_collected = false;
    bool m_waitForKill = false;

    Unit m_followingUnit = null;

    float m_timeCreation = 0.0f;

    UISprite[] m_sprites;

    /// <summary>
    /// Null until the first unpaused Update. Once set, LateUpdate places the medal from this world
    /// point, so it stays over the same spot when the main camera moves.
    /// </summary>
    Vector3? m_worldPosition = null;
    /// <summary>
    /// Drift accumulated in UI space, added on top of the projected world point.
    /// </summary>
    Vector3 m_speedOffset;

    Vector3 m_speed = Vector3.zero;

    public void Start()
    {
        // Power is an integer from 20 to 49 times 0.025, which gives a start speed from 0.5 to
        // 1.225 units per second.
        float randAngle = Random.Range(0.0f, 2.0f * Mathf.PI);
        float power = Random.Range(20, 50) * 0.025f;

        // Vitesse initiale aléatoire
        m_speed = new Vector3(Mathf.Cos(randAngle) * power, Mathf.Sin(randAngle) * power, 0.0f);

        m_timeCreation = 0.0f;

        // Composants
        m_sprites = base.GetComponentsInChildren<UISprite>();


        s_medals.Add(this);
    }

    // On la met & jour à a fin pour pas avoir le stttering de la caméra isométrique.

    void LateUpdate()
    {
        // Déplacement dans monde 2D
        if (m_worldPosition != null)
        {
            // World point goes to screen coordinates through the main camera and then back into
            // the UI camera's space. Z is zeroed so the medal lies on the UI plane.
            Vector3 targetPos = Camera.main.WorldToScreenPoint(m_worldPosition.Value);
            targetPos.z = 0.0f;
            base.transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(targetPos) + m_speedOffset;
        }

        if (m_followingUnit != null)
        {
            // Only x tracks the followed unit. Y and z keep their current values.
            Vector3 targetPos = m_followingUnit.GameObject.transform.position;
            Vector3 unitPos = Camera.main.WorldToScreenPoint(targetPos);
            base.transform.position = new Vector3(UI.Instance.CameraUI.ScreenToWorldPoint(unitPos).x, base.transform.position.y, base.transform.position.z);
        }
    }

    void Update()
    {
        if (ClassicGameplay.Instance.GameplayPaused == true)
            return;

        if (m_worldPosition == null)
        {
            // The reverse chain of LateUpdate: the UI position goes to the screen and then to a
            // main-camera world point.
            Vector3 pos = UI.Instance.CameraUI.WorldToScreenPoint(base.transform.position);
            pos.z = 0.0f;
            m_worldPosition = Camera.main.ScreenToWorldPoint(pos);
        }
        if (! enabled)
            return;

        m_timeCreation += Time.deltaTime;

        // Alpha
        if(m_timeCreation > TimeAlive + 2.0f)
        {
            // From TimeAlive + 2 on, alpha oscillates twice as fast, with a period of 0.2 s.
            float curAlpha = Mathf.Cos((m_timeCreation - TimeAlive) * Mathf.PI * 10.0f);

            foreach(UISprite sprite in m_sprites)
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, curAlpha);
        }
        else if(m_timeCreation > TimeAlive)
        {
            // Past TimeAlive, alpha follows a cosine with a period of 0.4 s, so the medal blinks.
            // With TimeAlive 1.75, alpha is 1 at 1.75 s and 0 at 1.85 s.
            float curAlpha = Mathf.Cos((m_timeCreation - TimeAlive) * Mathf.PI * 5.0f);

            foreach(UISprite sprite in m_sprites)
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, curAlpha);
        }

        // With the default TimeAlive of 1.75, the medal is destroyed once its age passes 4.75 s.
        if (m_timeCreation > TimeAlive + 3.0f)
        {
            DestroyMedal();
            return;
        }

        // Free movement ends at 0.6 s, and by then the speed has mostly decayed.
        if(m_timeCreation > 0.6f)
        {
            if (m_worldPosition == null)
            {
                Vector3 pos = UI.Instance.CameraUI.WorldToScreenPoint(base.transform.position);
                pos.z = 0.0f;
                m_worldPosition = Camera.main.ScreenToWorldPoint(pos);
            }
            return;
        }

        // Gestion des limites de l'écran
        if (base.transform.localPosition.x - 50.0f < -Screen.width)
        {
            // A 50-unit margin on local x against plus or minus Screen.width. The medal is pushed
            // back inward at a fixed 1.25.
            m_speed = new Vector3(1.25f, m_speed.y, 0.0f);
        }
        else if (base.transform.localPosition.x + 50.0f > Screen.width)
        {
            m_speed = new Vector3(-1.25f, m_speed.y, 0.0f);
        }

        if (base.transform.localPosition.y - 50.0f < -Screen.height)
        {
            m_speed = new Vector3(m_speed.x, 1.25f, 0.0f);
        }
        else if (base.transform.localPosition.y + 50.0f > Screen.height)
        {
            m_speed = new Vector3(m_speed.x, -1.25f, 0.0f);
        }

        // On avance vers la destination
            m_speedOffset += m_speed * Time.deltaTime;
            // Both values move, but LateUpdate then overwrites the transform position with the
            // projection plus m_speedOffset, so the visible drift is carried by m_speedOffset.
            base.transform.position += m_speed * Time.deltaTime;

        // Exponential damping. At 60 fps each frame removes 5/60, about 8%, of the speed.
        m_speed -= m_speed * Time.deltaTime * 5.0f;

        foreach(UISprite sprite in m_sprites)
            sprite.depth = -(int)base.transform.localPosition.y;
    }

    /// <summary>
    /// Restarts the lifetime at 0.9 s and stops the drift. This postpones the blinking and the
    /// destruction, and because 0.9 is past 0.6 the medal does not start moving again.
    /// </summary>
    public void WontDie()
    {
        if (m_timeCreation < m_freeTimeForMerc)
            return;

        m_timeCreation = m_freeTimeForMerc + 0.1f;
        m_speed = Vector3.zero;
    }

    
    /// <summary>
    /// Called repeatedly, since each call advances one step. While the medal is younger than
    /// m_freeTimeForMerc it only primes the step length at 5.
    /// </summary>
    public void Aspiration(Vector3 aimPosition)
    {
        if(m_timeCreation < m_freeTimeForMerc)
        {
            m_aspirationSpeed = 5.0f;
            return;
        }

        // Shrinks the UI-space drift by 10% per call, so the medal settles onto its projected
        // world point.
        m_speedOffset = Vector3.Lerp(m_speedOffset, Vector3.zero, 0.1f);

        // Scale shrinks by deltaTime per call, but never below 0.8.
        base.transform.localScale = Vector3.one * Mathf.Max(0.8f, base.transform.localScale.x - Time.deltaTime);

        if (m_worldPosition != null)
        {
            m_aspirationSpeed = Mathf.Clamp(m_aspirationSpeed + Time.deltaTime * 12.0f, 0.0f, 15.0f);
            // On avance vers la destination
            Vector3 path = aimPosition + m_mercOffset - m_worldPosition.Value;
            
            foreach(UISprite sprite in m_sprites)
            {
                // Lerp clamps t to the 0 to 1 range. Alpha is 0.75 at zero distance and reaches 1
                // at a distance of 50 or more.
                float alpha = Mathf.Lerp(0.5f, 1.0f, path.magnitude / 100.0f + 0.5f);
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
            }


            // Caps the step at the remaining distance so the medal cannot overshoot. With distance
            // 3 and step 5, it lands exactly on the target.
            if (m_aspirationSpeed > path.magnitude)
            {
                m_aspirationSpeed = path.magnitude;
            }
        
            m_worldPosition = m_aspirationSpeed * path.normalized + m_worldPosition.Value;
        }
               
    }

    /// <summary>
    /// True only once the medal is old enough, not yet collected, and within 0.2 of the shifted aim
    /// point. On success, LateUpdate starts following the given unit's x.
    /// </summary>
    public bool IsNearTo(Vector3 aimPosition, Unit unitToFollow)
    {
        if (m_timeCreation < m_freeTimeForMerc || m_collected == true)
            return false;

        if(m_worldPosition != null)
        {

            Vector3 path = aimPosition + m_mercOffset- m_worldPosition.Value;

            if(path.magnitude < 0.2f)
            {
                m_followingUnit = unitToFollow;
                return true;
            }
        }

        return false;
    }

    public void SimulateClic()
    {
        // Collects with the Aspire animation and no sound. The object is not destroyed here, so it
        // lingers until TryToKill or its own lifetime ends.
        CollectMedal("Aspire", false, false);
    }

    /// <summary>
    /// Destroys the object immediately, but only after SetNeedToKill has been called.
    /// </summary>
    public bool TryToKill()
    {
        if (m_waitForKill == false)
            return false;

        Destroy(base.gameObject);
        return true;
    }

    public void SetNeedToKill()
    {
        m_waitForKill = true;
    }
    
    void ClickMedal()
    {
        CollectMedal("Click");
    }

    void CollectMedal(string animationName, bool autoDestroy = true, bool playSound = true)
    {
        // The m_collected check makes collection happen only once, so counters and rewards cannot
        // be doubled.
        if (enabled == false || ClassicGameplay.Instance.GameplayPaused == true || m_collected == true)
            return;

        m_collected = true;
        
        foreach (UISprite sprite in m_sprites)
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);

        TweenAlpha.Begin(Shadow.gameObject, 0.1f, 0.0f);

        base.GetComponent<SpriteAnimable>().PlayAnimation(animationName);

        Shadow.enabled = false;

        if (FakeCollision != null)
        {
            // The fake collision area is reparented to the medal's parent and enabled for 0.2 s,
            // so it outlives the medal, which is destroyed 0.23 s later.
            FakeCollision.transform.parent = base.transform.parent;
            FakeCollision.collider.enabled = true;
            FakeCollision.AllowDisable = false;
            Destroy(FakeCollision.gameObject, 0.2f);
        }

        if (autoDestroy == true)
            Destroy(base.gameObject, 0.23f);

        MedalCount++;
        ScoringLevel.LocalMedalCount++;
        SuccesManager.Instance.AddVarData("AA010", 1, false, true);

        if (GlobalsVariables.MedalGaugeBonus > 0)
        {
            UI.Instance.FeedbackKillManager.AddFeedbackScreenPosition(base.transform.position);
            ClassicGameplay.Instance.AddGauge(GlobalsVariables.MedalGaugeBonus, false);
        }
        
        if (playSound == true)
            AudioController.Play("Gui_Pickup_Medal_Rnd");

        // Only the tutorial scene sends analytics.
        if (Application.loadedLevelName == "scene_tuto_micro")
        {
            if (s_firstMedalPickedMicro == true)
            {
                Analytics.Instance.PicksUpMedals();
                s_firstMedalPickedMicro = false;
            }
            else
            {
                Analytics.Instance.PicksUpMedals1(1);
            }
        }

        // After this removal, DestroyMedals no longer reaches the collected medal.
        s_medals.Remove(this);
    }

    void DestroyMedal(bool removeFromList = true)
    {
        // Plays the Destroy animation and fades every sprite over the same 0.3 s before the object
        // is removed.
        base.GetComponent<SpriteAnimable>().PlayAnimation("Destroy");
        Destroy(base.gameObject, 0.3f);

        foreach (UISprite sprite in m_sprites)
            TweenAlpha.Begin(sprite.gameObject, 0.3f, 0.0f);

        if(removeFromList == true)
            s_medals.Remove(this);
    }

    static public void DestroyMedals()
    {
        foreach (Medal medal in s_medals)
        {
            // Ages each listed medal to at least 7 s. With the default TimeAlive of 1.75, the next
            // Update passes the 4.75 s cutoff and calls DestroyMedal.
            if (medal.m_timeCreation < 7.0f)
                medal.m_timeCreation = 7.0f;   // ça les fera mourir
        }

        // The list is cleared right away, so later Remove calls from these medals find nothing.
        s_medals.Clear();
    }
}
