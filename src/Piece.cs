/*
 * Spawns a UI coin that is anchored to a main-camera world point like a medal and briefly drifts
 * with bounded, damped motion. Non-pillaging coins vanish once TimeAlive is reached. Pillaging
 * coins stay clickable, then blink and disappear 3 s later. ClickPiece awards a pillaging coin's
 * reward and removes it, while DestroyPiece handles expiry. Both paths disable the component, then
 * drop the coin from a static list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Piece : MonoBehaviour
{
	/// <summary>
	/// Bounds for the random vertical start speed, scaled by 0.025. The defaults give -1.5 to 1.5.
	/// </summary>
	public float	MaxPower	= 60.0f;
	public float	MinPower	= -60.0f;

	public UISprite Shadow;
    public MedalFakeArea FakeCollision;
    public float TimeAlive = 5.0f;
    /// <summary>
    /// When set, the coin gets no drift and no edge bounce, and stays on its projected world point.
    /// </summary>
    public bool StraightFall = false;
    /// <summary>
    /// Only pillaging coins respond to clicks, outlive TimeAlive, and get depth sorting.
    /// </summary>
    public bool IsPillagingPiece = false;

    /// <summary>
    /// Filled in Start and emptied on click or destruction.
    /// </summary>
    static private List<Piece> s_pieces = new List<Piece>();

    float m_timeCreation = 0.0f;

    UISprite[] m_sprites;

    Vector3? m_worldPosition = null;
    Vector3 m_speedOffset;

    Vector3 m_speed = Vector3.zero;

    float m_initialSpeedY = 0.0f;

    public void Start()
    {
        float randAngle = Random.Range(0.0f, 2.0f * Mathf.PI);
        // An integer from 40 to 59 times 0.025 gives horizontal power from 1.0 to 1.475.
        float power = Random.Range(40, 60) * 0.025f;

		// Vitesse initiale aléatoire
		m_speed = new Vector3(Mathf.Cos(randAngle) * power, Random.Range(MinPower, MaxPower) * 0.025f, 0.0f);
		m_initialSpeedY = m_speed.y;
        m_timeCreation = 0.0f;

        // Composants
        m_sprites = base.GetComponentsInChildren<UISprite>();

        
        s_pieces.Add(this);
    }

    // On la met & jour à a fin pour pas avoir le stttering de la caméra isométrique.

    void LateUpdate()
    {
        // Déplacement dans monde 2D
        if (m_worldPosition != null)
        {
            // World point goes through the main camera to the screen and then into UI space, plus
            // the drift offset.
            Vector3 targetPos = Camera.main.WorldToScreenPoint(m_worldPosition.Value);
            targetPos.z = 0.0f;
            base.transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(targetPos) + m_speedOffset;
        }
    }

    void Update() {
        if (ClassicGameplay.Instance.GameplayPaused == true)
            return;

        if (m_worldPosition == null)
        {
            Vector3 pos = UI.Instance.CameraUI.WorldToScreenPoint(base.transform.position);
            pos.z = 0.0f;
            m_worldPosition = Camera.main.ScreenToWorldPoint(pos);
        }
        if (!enabled) return;

        m_timeCreation += Time.deltaTime;

        // Non-pillaging coins end here, so the blinking below only happens for pillaging coins.
        if (!IsPillagingPiece && m_timeCreation > TimeAlive) {
            DestroyPiece();
            return;
        }

        // Alpha
        if(m_timeCreation > TimeAlive + 2.0f)
        {
            float curAlpha = Mathf.Cos((m_timeCreation - TimeAlive) * Mathf.PI * 10.0f);

            foreach(UISprite sprite in m_sprites)
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, curAlpha);
        }
        else if(m_timeCreation > TimeAlive)
        {
            float curAlpha = Mathf.Cos((m_timeCreation - TimeAlive) * Mathf.PI * 5.0f);

            foreach(UISprite sprite in m_sprites)
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, curAlpha);
        }

        // With the default TimeAlive of 5, a pillaging coin is removed after 8 s.
        if (m_timeCreation > TimeAlive + 3.0f)
        {
            DestroyPiece();
            return;
        }

        // After 0.6 s the coin stops moving and only ages.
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
        if (!StraightFall)
        {
            // Keeps local x within a 50-unit margin of plus or minus Screen.width by forcing an
            // inward speed of 1.25.
            if (base.transform.localPosition.x - 50.0f < -Screen.width)
            {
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
            base.transform.position += m_speed * Time.deltaTime;
        }
        else
        {
            // Zeroing the offset pins the coin to its projected world point.
            m_speed = Vector3.zero;
            m_speedOffset = Vector3.zero;
        }

            // Damps the speed by 5 times deltaTime per frame.
            m_speed -= m_speed * Time.deltaTime * 5.0f;

        if (IsPillagingPiece)
        {
            // The -5000 bias sorts pillaging coins behind depths derived from y near zero.
            foreach (UISprite sprite in m_sprites)
                sprite.depth = -5000 - (int)base.transform.localPosition.y;
        }
    }
    
    /// <summary>
    /// Ignored for non-pillaging coins, for a disabled component and while paused.
    /// </summary>
    public void ClickPiece()
    {
        if (!IsPillagingPiece)
            return;

        if (enabled == false || ClassicGameplay.Instance.GameplayPaused == true)
            return;

        // Counts toward the gameplay total and then pushes the quest, history and achievement
        // counters.
        ClassicGameplay.Instance.PiecesWon++;

        if (IsPillagingPiece)
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M1019", 1);
            GameHistoriesManager.Instance.AddPiecePillage(1);
            // Only SuccesManager is null-checked among these three singletons.
            if (SuccesManager.Instance != null)
                SuccesManager.Instance.AddVarData("AA023", 1, false);
        }

        foreach (UISprite sprite in m_sprites)
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);

        TweenAlpha.Begin(Shadow.gameObject, 0.1f, 0.0f);
        
        // Disabling the component stops Update and makes later clicks return at the enabled guard,
        // so the reward is granted once.
        enabled = false;
        base.GetComponent<SpriteAnimable>().PlayAnimation("Click");

        if (FakeCollision != null)
        {
            FakeCollision.transform.parent = base.transform.parent;
            FakeCollision.collider.enabled = true;
            FakeCollision.AllowDisable = false;
            Destroy(FakeCollision.gameObject, 0.2f);
        }
        
        Destroy(base.gameObject, 0.23f);

        AudioController.Play("Gui_Pickup_GoldCoins");

        s_pieces.Remove(this);
    }

    /// <summary>
    /// Disables the component before fading so Update does not call this again during the 0.3 s
    /// before removal.
    /// </summary>
    void DestroyPiece(bool removeFromList = true)
    {
        enabled = false;
        base.GetComponent<SpriteAnimable>().PlayAnimation("Destroy");
        Destroy(base.gameObject, 0.3f);

        foreach (UISprite sprite in m_sprites)
            TweenAlpha.Begin(sprite.gameObject, 0.3f, 0.0f);



        if (removeFromList == true)
            s_pieces.Remove(this);
    }
}
