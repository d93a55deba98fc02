/*
 * Animates a collectible card that pops up during gameplay. It drifts in a random direction, slows
 * down, blinks and then disappears unless the player picks it up. Start chooses the direction, the
 * speed and a sprite based on the rarity. Update moves and fades the card and stops while gameplay
 * is paused. LateUpdate keeps the card pinned to the world point captured on its first update plus
 * the drift built up since, so it follows the scene as the main camera moves. Picking the card up
 * through ClickMedal reports its rarity to the daily quests and to the collection manager, and
 * requests the card from the server when TileIndex is set.
 */
using System;
using UnityEngine;

public class InGameCollectionCard : MonoBehaviour
{
	public static int MedalCount;

	public float TimeAlive = 1.75f;

	public float Delay = 0.5f;

	public CollectionRarity Rarity;

	public int TileIndex;

	public UISprite CardSprite;

	public UISprite Shadow;

	public GameObject SparkleRoot;

	public GameObject Sparkle;

	public int SparkleCount;

	public Vector2 SparkleMoveRange;

	public bool ScoreCard;

	private bool Clicked;

	private float m_timeCreation;

	private UISprite[] m_sprites;

	private Nullable<Vector3> m_worldPosition;

	private Vector3 m_speedOffset;

	private Vector3 m_speed;

	private CollectionRarity m_rarity;

	public void Start()
	{
		// The angle runs from 0 to 2π radians. Integer Random.Range excludes 50, so the speed is
		// 20 to 49 times 0.025, which is 0.5 to 1.225. Score cards instead move along negative y
		// at 0.5.
		float d = UnityEngine.Random.Range(0f, 6.28318548f);
		float num = (float)UnityEngine.Random.Range(20, 50) * 0.025f;
		if (this.ScoreCard)
		{
			d = -1.57079637f;
			num = 0.5f;
		}
		// The clock starts at minus Delay. With the defaults, the card starts blinking 0.5 + 1.75
		// = 2.25 seconds after it spawns.
		this.m_timeCreation = -this.Delay;
		this.m_sprites = base.GetComponentsInChildren<UISprite>();
		this.m_rarity = this.Rarity;
		this.m_speed = new Vector3(Mathf.Cos(d) * num, Mathf.Sin(d) * num, 0f);
		if (this.m_rarity == CollectionRarity.Silver)
		{
			this.CardSprite.spriteName = "Card_silver";
		}
		if (this.m_rarity == CollectionRarity.Gold)
		{
			this.CardSprite.spriteName = "Card_gold";
		}
		if (this.m_rarity == CollectionRarity.Platinium)
		{
			this.CardSprite.spriteName = "Card_platinium";
		}
	}

	private void LateUpdate()
	{
		Nullable<Vector3> worldPosition = this.m_worldPosition;
		if (worldPosition != null)
		{
			// Converts the stored world point to screen space and back into the UI camera's world
			// with z set to 0, then adds the drift.
			Vector3 position = Camera.main.WorldToScreenPoint(this.m_worldPosition.Value);
			position.z = 0f;
			base.transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(position) + this.m_speedOffset;
		}
	}

	private void Update()
	{
		if (ClassicGameplay.Instance.GameplayPaused)
		{
			return;
		}
		if (this.Clicked)
		{
			return;
		}
		Nullable<Vector3> worldPosition = this.m_worldPosition;
		// The world anchor is captured once, from the card's position on its first update that is
		// not paused and not clicked.
		if (worldPosition == null)
		{
			Vector3 position = UI.Instance.CameraUI.WorldToScreenPoint(base.transform.position);
			position.z = 0f;
			this.m_worldPosition = new Nullable<Vector3>(Camera.main.ScreenToWorldPoint(position));
		}
		if (!base.enabled)
		{
			return;
		}
		this.m_timeCreation += Time.deltaTime;
		// Score cards disappear as soon as TimeAlive is reached, without blinking.
		if (this.m_timeCreation > this.TimeAlive && this.ScoreCard)
		{
			this.DestroyMedal(true);
			return;
		}
		Color color = this.CardSprite.color;
		// Alpha follows a cosine. From TimeAlive the blink period is 0.4 seconds (5π per second),
		// and two seconds later it speeds up to 0.2 seconds (10π).
		if (this.m_timeCreation > this.TimeAlive + 2f)
		{
			float time = Mathf.Cos((this.m_timeCreation - this.TimeAlive) * Mathf.PI * 10f);
			UISprite[] sprites = this.m_sprites;
			for (int i = 0; i < sprites.Length; i++)
			{
				UISprite uisprite = sprites[i];
				uisprite.color = new Color(uisprite.color.r, uisprite.color.g, uisprite.color.b, time);
			}
			this.CardSprite.color = new Color(color.r, color.g, color.b, time);
		}
		else if (this.m_timeCreation > this.TimeAlive)
		{
			float time2 = Mathf.Cos((this.m_timeCreation - this.TimeAlive) * Mathf.PI * 5f);
			UISprite[] sprites2 = this.m_sprites;
			for (int j = 0; j < sprites2.Length; j++)
			{
				UISprite uisprite2 = sprites2[j];
				uisprite2.color = new Color(uisprite2.color.r, uisprite2.color.g, uisprite2.color.b, time2);
			}
			this.CardSprite.color = new Color(color.r, color.g, color.b, time2);
		}
		// With the default TimeAlive of 1.75, the card is removed once its clock passes 4.75.
		if (this.m_timeCreation > this.TimeAlive + 3f)
		{
			this.DestroyMedal(true);
			return;
		}
		// The card drifts only while its clock is at most 0.6. After that it stays at its anchor
		// plus the offset it has built up.
		if (this.m_timeCreation > 0.6f)
		{
			Nullable<Vector3> worldPosition2 = this.m_worldPosition;
			if (worldPosition2 == null)
			{
				Vector3 position2 = UI.Instance.CameraUI.WorldToScreenPoint(base.transform.position);
				position2.z = 0f;
				this.m_worldPosition = new Nullable<Vector3>(Camera.main.ScreenToWorldPoint(position2));
			}
			return;
		}
		// Within 50 units of ±Screen.width or ±Screen.height in local coordinates, the matching
		// speed component is replaced by 1.25 pointing back inward.
		if (base.transform.localPosition.x - 50f < (float)(-(float)Screen.width))
		{
			this.m_speed = new Vector3(1.25f, this.m_speed.y, 0f);
		}
		else if (base.transform.localPosition.x + 50f > (float)Screen.width)
		{
			this.m_speed = new Vector3(-1.25f, this.m_speed.y, 0f);
		}
		if (base.transform.localPosition.y - 50f < (float)(-(float)Screen.height))
		{
			this.m_speed = new Vector3(this.m_speed.x, 1.25f, 0f);
		}
		else if (base.transform.localPosition.y + 50f > (float)Screen.height)
		{
			this.m_speed = new Vector3(this.m_speed.x, -1.25f, 0f);
		}
		// Each step is added both to the offset used by LateUpdate and to the position. The speed
		// then loses 5·deltaTime of itself, keeping for example 0.917 of its value per frame at 60
		// frames per second.
		this.m_speedOffset += this.m_speed * Time.deltaTime;
		base.transform.position += this.m_speed * Time.deltaTime;
		this.m_speed -= this.m_speed * Time.deltaTime * 5f;
	}

	private void ClickMedal()
	{
		if (!base.enabled)
		{
			return;
		}
		if (ClassicGameplay.Instance.GameplayPaused)
		{
			return;
		}
		// Clicks during the initial Delay, while the clock is still negative, are ignored.
		if (this.m_timeCreation < 0f)
		{
			return;
		}
		UISprite[] sprites = this.m_sprites;
		for (int i = 0; i < sprites.Length; i++)
		{
			UISprite uisprite = sprites[i];
			uisprite.color = new Color(uisprite.color.r, uisprite.color.g, uisprite.color.b, 1f);
		}
		TweenAlpha.Begin(this.Shadow.gameObject, 0.1f, 0f);
		// Disabling the component stops Update, so the fade and the drift freeze while the click
		// animation plays until the object is destroyed 1.23 seconds later.
		base.enabled = false;
		AudioController.Play("Gui_Pickup_Card");
		this.UnlockNewCollectionPart(this.m_rarity);
		base.GetComponent<SpriteAnimable>().PlayAnimation("Click");
		UnityEngine.Object.Destroy(base.gameObject, 1.23f);
	}

	public void UnlockNewCollectionPart(CollectionRarity rarityPart)
	{
		// Nothing is unlocked when there is no player.
		if (GameTools.Player == null)
		{
			return;
		}
		this.UnlockPart();
	}

	public void UnlockPart()
	{
		// Silver, Platinium and Gold each push progress of one to their own daily quest; any other
		// rarity pushes none.
		if (this.Rarity == CollectionRarity.Silver)
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M1048", 1);
		}
		else if (this.Rarity == CollectionRarity.Platinium)
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M3022", 1);
		}
		else if (this.Rarity == CollectionRarity.Gold)
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M3026", 1);
		}
		CollectionManager.JustUnlockedPart(this.Rarity);
		// A TileIndex of -1 skips the server card request.
		if (this.TileIndex != -1)
		{
			NetworkWrapper.Instance.GetCard(this.TileIndex);
		}
	}

	private void DestroyMedal(bool removeFromList = true)
	{
		// Stops updates, plays the destroy animation and fades every sprite out over the same 0.3
		// seconds after which the object is destroyed.
		base.enabled = false;
		base.GetComponent<SpriteAnimable>().PlayAnimation("Destroy");
		UnityEngine.Object.Destroy(base.gameObject, 0.3f);
		UISprite[] sprites = this.m_sprites;
		for (int i = 0; i < sprites.Length; i++)
		{
			UISprite uisprite = sprites[i];
			TweenAlpha.Begin(uisprite.gameObject, 0.3f, 0f);
		}
	}

	public void SpawnSparkle()
	{
		// Creates SparkleCount copies under SparkleRoot, each with a random rotation and a tween
		// target at a random x between SparkleMoveRange.x and y. For a range of (20, 60) and a
		// random value of 0.5, the target is 40.
		for (int i = this.SparkleCount; i > 0; i--)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.Sparkle) as GameObject;
			gameObject.SetActive(true);
			gameObject.transform.parent = this.SparkleRoot.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.value * 360f));
			gameObject.GetComponentInChildren<TweenPosition>().to = new Vector3(this.SparkleMoveRange.x + UnityEngine.Random.value * (this.SparkleMoveRange.y - this.SparkleMoveRange.x), 0f, 0f);
		}
		AudioController.Play("Gui_Pickup_Card_Apparition");
	}

	public void EndOfIdleLoop()
	{
		// Replays the click animation once when Clicked is set, then clears the flag.
		if (this.Clicked)
		{
			base.GetComponent<SpriteAnimable>().PlayAnimation("Click");
			this.Clicked = false;
		}
	}
}
