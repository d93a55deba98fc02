using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script representing a Sprite that can be clicked on as the game meet the appropriate condition. This sprite cycles
/// through the available power ups.
/// </summary>
public class PowerUp : MonoBehaviour
{
    /// <summary>
    /// Parent to which the power ups container is attached.
    /// </summary>
    public GameObject Container;

    /// <summary>
    /// Shadow sprite.
    /// </summary>
    public UISprite Shadow;

    /// <summary>
    /// Fading effect of the sprite over time.
    /// </summary>
    public AnimationCurve BlinkCurve;

    /// <summary>
    /// The sprites layers. Index 0 is the background sprite, index 1 the icon sprite, index 2 the circular animation on the left when the power up is clicked
    /// and index 3 a circular animation when the power up is destroyed. 
    /// </summary>
    public UISprite[] m_sprites;

    /// <summary>
    /// When true, the current power up is kept instead of advancing randomly through the tree.
    /// </summary>
    public bool NoRandom;

    /// <summary>
    /// Time computed in order to do a linear interpolation to make the sprite going from the top left corner of the screen to the power up panel in the
    /// top left corner of the screen as well.
    /// </summary>
    private float m_powerUpStorageTimer = 0;

    /// <summary>
    /// Amount of alpha removed per second from the sprites while they are disappearing.
    /// </summary>
    private float m_despawnFadeSpawn;

    /// <summary>
    /// Boolean to check if the sprite is disappearing (to check if it's disappearing when clicked or when the relevant time limit is reached). 
    /// </summary>
    private bool m_despawning;

    /// <summary>
    /// Since when the sprite is on the screen.
    /// </summary>
    private float m_timeCreation;

    /// <summary>
    /// The position of the sprite in world space when it is clicked.
    /// </summary>
    private Vector3? m_worldPosition;

    /// <summary>
    /// Current speed of the sprite.
    /// </summary>
    public Vector3 Speed { get; set; }

    /// <summary>
    /// Offset of the sprite from the left top corner of the screen when the power up is stored in the panel and not moving anymore.
    /// </summary>
    private Vector3 m_offset = new Vector3(0, -49.6f, 0);

    /// <summary>
    /// Offset accumulated by the movement of the sprite on screen.
    /// </summary>
    private Vector3 m_speedOffset;

    /// <summary>
    /// Time elapsed since the sprite last switched to another power up.
    /// </summary>
    private float m_timeToChange = 0;

    private int m_currentPowerup;
    private int m_currentPowerUpLevel = 1;
    private PowerUpsManager.PowerUpsInfos m_powerUpInfos;

    private string[] m_spritesName;
    private int m_spritesIndex;

    private bool m_clicked = false;
    private bool m_firstClicked = false;

    /// <summary>
    /// Only the last sprite's alpha counts, so the fade rate is twice that sprite's current alpha:
    /// an alpha of 1 empties in half a second. The shared container is then handed back to the icon
    /// container before this object is destroyed.
    /// </summary>
    private void ResetIcons()
    {
        foreach (UISprite sprite in m_sprites)
            m_despawnFadeSpawn = sprite.color.a * 2f;
        PowerUpsManager.Instance.Container.transform.parent = PowerUpsManager.Instance.IconContainer.transform;
        PowerUpsManager.Instance.Container.transform.localPosition = PowerUpsManager.Instance.IconContainer.transform.localPosition;
    }

    public void Start()
    {
        // The angle is a full turn in radians. Random.Range on ints excludes 50, so the initial
        // speed is 20..49 times 0.025, i.e. 0.5 to 1.225.
        float angle = UnityEngine.Random.Range(0.0f, 6.2831855f);
        float i = (float)UnityEngine.Random.Range(20, 50) * 0.025f;
        this.Speed = new Vector3(Mathf.Cos(angle) * i, Mathf.Sin(angle) * i, 0f);

        m_timeCreation = 0;
        m_despawning = false;

        if (NoRandom)
            m_powerUpInfos = GetPowerUpInfo();
        else
        {
            // The bound is re-rolled on every test, so the number of switches is not a plain
            // uniform 1 to 3, and the loop may stop after the first switch.
            for (int i1 = 0; i1 < Random.Range(1, 4); i1++)
                GetNextPowerUp();
        }

        // The container must be moved under this medal before any sprite shows, since ResetIcons
        // later moves it back.
        UpdateContainers();

        // With a single node in the tree there is nothing to cycle through, so the alpha blink is
        // turned off.
        if (PowerUpsManager.Instance.PowerUpsTreeRef.Nodes.Count == 1)
            GetComponent<TweenAlpha>().enabled = false;

        // The index is advanced here and nowhere else in the code shown.
        this.m_spritesIndex++;
        this.m_sprites[0].spriteName = GetPowerUpInfo().SpriteName;
        UpdateMedalSprite();
        Analytics.Instance.PowerUpLoot(this.m_currentPowerup, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, (int)GameHistoriesManager.Instance.GetCurentHistory().GetProgression());
        m_timeToChange = 0;

    }

    private PowerUpsManager.PowerUpsInfos GetPowerUpInfo()
    {
        return PowerUpsManager.Instance.GetPowerUpInfos(PowerUpsManager.Instance.PowerUpsTreeRef.GetCurrentPowerUpType());
    }

    /// <summary>
    /// The tree must switch first; the index and the infos are then read from its new state.
    /// </summary>
    private void GetNextPowerUp()
    {
        PowerUpsManager.Instance.PowerUpsTreeRef.SwitchToNextPowerUp();
        m_currentPowerup = PowerUpsManager.Instance.PowerUpsTreeRef.GetCurrentPowerUp();
        m_powerUpInfos = GetPowerUpInfo();
    }

    private void UsePowerUp()
    {
        PowerUpsManager.Instance.CurrentPowerInfo = m_powerUpInfos;
        // Durability gets a percentage bonus: with a durability of 10 and a bonus of 20, the power
        // up lasts 10 * 1.2 = 12.
        PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.Instance.PowerUpsTreeRef.GetCurrentPowerUpType(), m_powerUpInfos.Durability * (1f + GlobalsVariables.PowerUpDurability / 100f), true);
        Analytics.Instance.PowerUpUsage(this.m_currentPowerup, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, (int)GameHistoriesManager.Instance.GetCurentHistory().GetProgression());
    }

    private void UpdateContainers()
    {
        PowerUpsManager.Instance.Container.transform.parent = Container.transform;
        PowerUpsManager.Instance.Container.transform.localPosition = Container.transform.localPosition;
        PowerUpsManager.Instance.Container.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        // Subtracting a zero vector leaves the position as it is.
        PowerUpsManager.Instance.Container.transform.localPosition -= new Vector3(0, 0, 00);

    }

    private void LateUpdate()
    {
        if (m_firstClicked)
        {
            // The curve value is used as the lerp factor toward the panel origin. Its output
            // should stay in 0..1.
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, PowerUpsManager.Instance.PowerUpSpeedCurve.Curve.Evaluate(m_powerUpStorageTimer));
            
            // The click ring only appears once the curve passes 0.3, so it shows late in the trip
            // rather than at the start.
            if (PowerUpsManager.Instance.PowerUpSpeedCurve.Curve.Evaluate(m_powerUpStorageTimer) >= 0.3f)
            {
                m_sprites[2].enabled = true;
                m_sprites[2].GetComponent<TweenAlpha>().gameObject.SetActive(true);
            }
        }
        else if (m_worldPosition != null && !m_clicked)
        {
            // Until it is clicked, the medal stays pinned to its world spot as the game camera
            // moves. The drift offset is added after projecting back into UI space.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(m_worldPosition.Value);
            screenPos.z = 0;
            this.transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(screenPos) + m_speedOffset;
        }
    }    

    private void UpdateMedalSprite()
    {
        switch (m_sprites[0].spriteName)
        {
            case "PowerUp_Attack":
                m_sprites[0].width = 100;
                m_sprites[0].height = 85;
                m_sprites[0].transform.localPosition = new Vector3(0, 8, 0);
                m_sprites[0].transform.localScale = new Vector3(1, 1, 1);
                break;
            case "PowerUp_Defense":
                m_sprites[0].width = 100;
                m_sprites[0].height = 90;
                m_sprites[0].transform.localPosition = new Vector3(0, 3, 0);
                m_sprites[0].transform.localScale = new Vector3(1, 1, 1);
                break;
            case "PowerUp_Support":
                m_sprites[0].width = 95;
                m_sprites[0].height = 95;
                m_sprites[0].transform.localPosition = new Vector3(0, 17, 0);
                m_sprites[0].transform.localScale = new Vector3(1, 1, 1);
                break;
        }
    }

    /// <summary>
    /// Test if the sprite hasn't been clicked, destructed and manage the current position and speed of the sprite while it is moving and when it turns
    /// in a new power up sprite.
    /// </summary>
    private void Update()
    {
        // Once it is stored, only the travel timer advances; the drift, cycling and fading below
        // no longer run.
        if (m_firstClicked)
        {
            m_powerUpStorageTimer += Time.deltaTime;
            return;
        }

        if (ClassicGameplay.Instance.GameplayPaused || m_clicked)
            return;

        // The world anchor is taken once, from where the UI camera shows the medal, so LateUpdate
        // can follow the game camera from then on.
        if (m_worldPosition == null)
        {
            Vector3 screenPos = UI.Instance.CameraUI.WorldToScreenPoint(this.transform.position);
            screenPos.z = 0;
            this.m_worldPosition = Camera.main.ScreenToWorldPoint(screenPos);
        }

        if (this.m_despawning)
        {
            // The icon is faded here and faded again by the loop below, so it loses alpha at twice
            // the rate of the other sprites.
            m_sprites[1].color = new Color(m_sprites[1].color.r, m_sprites[1].color.g, m_sprites[1].color.b, m_sprites[1].color.a - m_despawnFadeSpawn * Time.deltaTime);
            foreach (UISprite sprite in m_sprites) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - m_despawnFadeSpawn * Time.deltaTime);
            return;
        }

        if (!this.enabled)
            return;

        this.m_timeCreation += Time.deltaTime;
        m_timeToChange += Time.deltaTime;


        // The medal switches power up each time a full blink cycle of the TweenAlpha has passed.
        if (m_timeToChange > GetComponent<TweenAlpha>().duration)
        {
            m_timeToChange = 0;
            GetNextPowerUp();
            int num = PowerUpsManager.Instance.PowerUpsTreeRef.CurrentIndex;
            // currentIndex is only set when the tree index is within range, and it is not used
            // afterwards.
            int currentIndex = 0;
            if (PowerUpsManager.Instance.PowerUpsTreeRef.Nodes.Count > num) 
                currentIndex = PowerUpsManager.Instance.PowerUpsTreeRef.Nodes[num].CurrentIndex;

            this.m_sprites[0].spriteName = GetPowerUpInfo().SpriteName;
            UpdateMedalSprite();
        }
        // With a single node the blink is off, so the background is forced fully opaque.
        if (PowerUpsManager.Instance.PowerUpsTreeRef.Nodes.Count == 1)
            m_sprites[0].color = new Color(m_sprites[0].color.r, m_sprites[0].color.g, m_sprites[0].color.b, 1);

        if (this.m_timeCreation > 9f)
        {
            // From 9 s on, the alpha oscillates at 5 Hz, twice the 2.5 Hz rate used from 7 s.
            // Negative cosine values make the sprites invisible for part of each cycle.
            float value = Mathf.Cos((this.m_timeCreation - 7f) * Mathf.PI * 10f);
            foreach (UISprite sprite in m_sprites) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
        }
        else if (this.m_timeCreation > 7f)
        {
            float value2 = Mathf.Cos((this.m_timeCreation - 7f) * Mathf.PI * 5f);
            foreach (UISprite sprite in m_sprites) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value2);
        }
        // After 10 s the medal despawns. The flag set here sends every later frame into the fade
        // branch above, so the coroutine only starts once.
        if (this.m_timeCreation > 10f)
        {
            base.GetComponent<SpriteAnimable>().PlayAnimation("Destroy");
            this.m_sprites[1].enabled = false;
            PowerUpsManager.Instance.DroppedPowerUp = false;
            this.m_despawning = true;
            base.StartCoroutine(this.ClickCoRoutine(0.23f, true));
        }

        // Drift and edge bounce only run for the first 0.6 s; after that the medal stays still.
        if (this.m_timeCreation > 0.6f)
        {
            if (m_worldPosition == null)
            {
                Vector3 screenPos = UI.Instance.CameraUI.WorldToScreenPoint(this.transform.position);
                screenPos.z = 0;
                this.m_worldPosition = Camera.main.ScreenToWorldPoint(screenPos);
            }
            return;
        }

        // localPosition is compared with Screen size, assuming UI units match pixels. A 50 unit
        // margin keeps the medal's edge on screen, and a bounce forces speed 1.25 toward the
        // centre.
        if (this.transform.localPosition.x - 50f < (float)(-(float)Screen.width))
        {
            this.Speed = new Vector3(1.25f, this.Speed.y, 0f);
        }
        else if (this.transform.localPosition.x + 50f > (float)Screen.width)
        {
            this.Speed = new Vector3(-1.25f, this.Speed.y, 0f);
        }
        if (this.transform.localPosition.y - 50f < (float)(-(float)Screen.height))
        {
            this.Speed = new Vector3(this.Speed.x, 1.25f, 0f);
        }
        else if (this.transform.localPosition.y + 50f > (float)Screen.height)
        {
            this.Speed = new Vector3(this.Speed.x, -1.25f, 0f);
        }

        // The drift is accumulated separately so LateUpdate can keep it when it reprojects the
        // world anchor.
        m_speedOffset += Speed * Time.deltaTime;

        this.transform.position += Speed * Time.deltaTime;
        
        // Exponential damping of about 5 per second; with a time step of 0.2 s or more the speed
        // reverses or stops.
        Speed -= Speed * Time.deltaTime * 5.0f;
    }

    private IEnumerator ClickCoRoutine(float time, bool destroyObject)
    {
        // The wait lets the Click or Destroy animation play before the object goes away.
        yield return new WaitForSeconds(time);
        ResetIcons();
        // The power up is only applied when the medal was clicked, never on a timeout despawn.
        if (!destroyObject)
            UsePowerUp();
        Destroy(gameObject);
    }

    /// <summary>
    /// It's one of the action to do if the player click on the power up sprite.
    /// 
    /// Called by Unity when a left click on the sprite is done. Check SpriteGUI component.
    /// </summary>
    public void ClickMedal()
    {
        // The first click stores the medal in the panel; only a second click while stored consumes
        // it.
        if (!m_firstClicked)
        {
            GameObject parent = GameObject.Find("PowerUpParent");
            // Without the panel there is nowhere to store the medal, so it is removed without
            // being used.
            if (parent == null)
            {
                ResetIcons();
                Destroy(gameObject);
                return;
            }

            AudioController.Play("Gui_Pickup_Special_Veh");

            m_firstClicked = true;
            gameObject.transform.parent = parent.transform;
            GetComponent<UIPanel>().alpha = 1;
            // The tween is destroyed, not disabled, so that later GetComponent<TweenAlpha>() calls
            // in Update cannot restart the blink.
            Destroy(GetComponent<TweenAlpha>());
            GetComponentInChildren<TweenScale>().enabled = true;
            Color color = m_sprites[0].color;
            color.a = 1;
            m_sprites[0].color = color;
            m_sprites[1].enabled = false;
            m_sprites[2].alpha = 0.5f;

            transform.localScale = Vector3.one;

            return;
        }
        // The second click is ignored while paused, outside Playing state, or when already
        // consumed.
        if (!this.enabled || ClassicGameplay.Instance.GameplayPaused || ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing || m_clicked)
            return;

        m_clicked = true;

        // Every sprite goes invisible at once; the Click animation stands in for it during the 0.3
        // s before it is consumed.
        foreach (UISprite sprite in m_sprites) sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        m_sprites[1].enabled = false;
        base.GetComponent<SpriteAnimable>().PlayAnimation("Click");

        base.StartCoroutine(this.ClickCoRoutine(0.3f, false));
        AudioController.Play("Gui_Special_Pickup");
    }

    public static int MedalCount;
}
