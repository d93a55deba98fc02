using UnityEngine;

/// <summary>
/// Script representing the bubble with the captured soldier inside, at the end of a mission for instance.
/// </summary>
public class PrisonnerSoldier : MonoBehaviour
{
    /// <summary>
    /// This informs the game controller about a squad got liberated. Dev beware : The spawned instance is the dependency and This is the owner.
    /// </summary>
    public Squad Squad;

    /// <summary>
    /// Box collider triggering this#ClickPrisonner if the player double clicks on it.
    /// </summary>
    public MedalFakeArea FakeCollision;

    /// <summary>
    /// the UI element representing the remaining time. Decreases over time.
    /// </summary>
    public UISprite SpriteTimer;

    /// <summary>
    /// Seconds amount before the deactivation of the component. It lets time to the player to captured the soldier in the bubble.
    /// </summary>
    private float m_timer = 1f;

    /// <summary>
    /// All the sprites of this bubble (including the soldier sprite in the center).
    /// </summary>
    private UISprite[] m_sprites;

    /// <summary>
    /// World position of the bubble.
    /// </summary>
    private Vector3? m_worldPosition;

    /// <summary>
    /// Neither this field nor the static one below is read by the code shown.
    /// </summary>
    private int m_leaderDeathColorWarBonusBaseDuration = 60;

    private static float m_leaderDeathColorWarBonusStartTime;

    public void Start()
    {
        m_sprites = GetComponentsInChildren<UISprite>();
    }

    /// <summary>
    /// Once anchored, the bubble is reprojected from its world spot every frame so it stays over
    /// the battlefield as the camera moves.
    /// </summary>
    private void LateUpdate()
    {
        if (m_worldPosition != null)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(m_worldPosition.Value);
            screenPos.z = 0;
            this.transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(screenPos);
        }
    }

    /// <summary>
    /// Get the actual depth of this on the screen versus the others UI elements. Put itself in the first plan.
    /// 
    /// Called by Unity at each frame.
    /// </summary>
    private void Update()
    {
        if (ClassicGameplay.Instance.GameplayPaused)
            return;

        // fillAmount moves toward m_timer at one unit per second. m_timer keeps falling, so the
        // gauge drains unless ResetTimer brings it back to 1. When m_timer goes below zero,
        // timeLeft is still negative, so the gauge drains and is clamped at 0.
        float timeLeft = m_timer - SpriteTimer.fillAmount;
        float num = (float)Mathf.Sign(timeLeft) * Time.deltaTime;
        SpriteTimer.fillAmount = Mathf.Clamp(SpriteTimer.fillAmount + num, 0f, 1f);
        m_timer -= Time.deltaTime;

        // This runs even after the component is disabled, so the anchor is still taken.
        if(m_worldPosition == null)
        {
            Vector3 screenPos = UI.Instance.CameraUI.WorldToScreenPoint(this.transform.position);
            screenPos.z = 0;
            this.m_worldPosition = Camera.main.ScreenToWorldPoint(screenPos);
        }

        if (!this.enabled)
            return;

        // Sprites lower on screen get a higher depth and draw in front: a y of -100 gives depth
        // 3100.
        foreach (UISprite sprite in m_sprites) sprite.depth = 3000 - (int)transform.localPosition.y;
    }

    /// <summary>
    /// Called by Unity if FakeCollision is double clicked.
    /// 
    /// Release the captured soldier from his bubble, show a sfx and decrease the Squad counter.
    /// </summary>
    public void ClickPrisonner()
    {
        // The enabled flag doubles as a released marker, so a second click does nothing.
        if (!this.enabled || ClassicGameplay.Instance.GameplayPaused)
            return;

        // lastSquadCount is recorded but not used later.
        int lastSquadCount = Squad.Count;
        enabled = false;
        Squad.DisableShoot = true;
        Squad.KillSquad = true;
        AudioController.Play("Gui_BubbleCaptureLeader_Outro");
        if (FakeCollision != null)
        {
            // The collider is moved off this object so the Destroy below does not take it too. It
            // stays for 0.1 s before being destroyed.
            FakeCollision.transform.parent = transform.parent;
            FakeCollision.collider.enabled = true;
            FakeCollision.AllowDisable = false;
            Destroy(FakeCollision.gameObject, 0.1f);
        }
        gameObject.transform.localScale = Vector3.zero;
        Destroy(gameObject);
        SuccesManager.Instance.AddVarData("AA004", 1, false, true);
        DailyQuestSingleton.Instance.PushDailyQuest("M1002", 1);
        DailyQuestSingleton.Instance.PushDailyQuest("M1022", 1);
        // transform is still readable here because Destroy only takes effect at the end of the
        // frame.
        GameObject obj = GameObjectExtension.Instantiate("Feedbacks/Explot_Bubble", this.transform.position, Quaternion.identity);
        GenericTool.SetParentNGUI(obj, this.transform.parent.gameObject);
        Destroy(obj, 0.3f);
    }

    /// <summary>
    /// Remove both game objects releasing captured soldiers, despite they should have been already cleaned when released. 
    /// </summary>
    internal void Stop()
    {
        this.GetComponent<SpriteAnimable>().PlayAnimation("end");
        // FakeCollision is used without a null check, unlike in ClickPrisonner.
        Destroy(FakeCollision.gameObject);
        Destroy(gameObject, 0.2f);
    }

    /// <summary>
    /// Reset over time decreasing remaining time.
    /// </summary>
    public void ResetTimer()
    {
        m_timer = 1f;
    }
}
