/*
 * A single booster pack that collects reward objects and plays its opening sequence when clicked.
 * SetArea must come before the Add methods, because each reward copies the anchor and collection
 * button at creation. Awake leaves the pack unclickable until BoosterArea calls SetOpenable(true).
 * A click runs OpenAnimation: the pack drops, spits rewards into a grid one by one, and clears
 * non-double rewards before double ones. It then fades out, grants the gold and prisms that
 * AddCard totalled, and notifies the area before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MacroBooster : MonoBehaviour {
	/// <summary>
	/// Article IDs that loadTexture matches to pack textures; any unmatched ID keeps the silver
	/// texture.
	/// </summary>
	public const int SilverArticle = 7901;
	public const int GoldArticle = 7902;
	public const int PlatiniumArticle = 7903;
	
	public const int CarrerArticle = 7916;
	public const int ApparenceArticle = 7914;
	public const int AttackArticle = 7915;
	public const int BossArticle = 8006;
	public MapCreationBoosterReward MacroBoosterRewardPrefab;
	public UITexture Visual;
	/// <summary>
	/// Rewards in creation order, which is also the order they leave the pack.
	/// </summary>
	List<MapCreationBoosterReward> m_rewards;
	BoosterArea m_area;

	GameObject m_bottomLeftAnchor;
	GameObject m_collectionButton;
	GameObject m_doublePanel;

	/// <summary>
	/// Prism and gold totals summed by AddCard, granted only at the end of OpenAnimation.
	/// </summary>
	int m_prismToGive = 0;
	int m_goldToGive = 0;

	void Awake()
	{
		SetOpenable(false);
		m_rewards = new List<MapCreationBoosterReward>();
	}

	public void OnClic()
	{
		AudioController.Play("Gui_Click_Gen");
		// Turning the collider off stops a second click from starting a second OpenAnimation.
		collider.enabled = false;
		StartCoroutine(OpenAnimation());
	}

	public void loadTexture(int articleID)
	{
		// The IDs checked below are distinct, so at most one branch replaces this default.
		string articleTexture = "Booster_Random_Silver";
		if (articleID == GoldArticle)
		{
			articleTexture = "Booster_Random_Gold";
		}
		if (articleID == PlatiniumArticle)
		{
			articleTexture = "Booster_Random_Platinium";
		}
		if (articleID == CarrerArticle)
		{
			articleTexture = "Booster_Cat_Prog";
		}
		if (articleID == AttackArticle)
		{
			articleTexture = "Booster_Cat_Mercs";
		}
		if (articleID == ApparenceArticle)
		{
			articleTexture = "Booster_Cat_Custom";
		}
		if (articleID == BossArticle)
		{
			articleTexture = "Booster_Cat_Boss";
		}
		Texture texture = Resources.Load("Boosters/" + articleTexture) as Texture;
		Visual.mainTexture = texture;
	}
	
	IEnumerator OpenAnimation()
	{
		// Drops the pack to y -330 over 0.3 s. The extra curve keys make it move slightly the
		// wrong way (-0.2 at t 0.2) before easing in.
		TweenPosition pos = TweenPosition.Begin(gameObject, 0.3f, new Vector3(0, -330, 0));
		pos.animationCurve.AddKey(0.2f, -0.2f); 
		pos.animationCurve.AddKey(0.7f, 0.9f);
		
		AudioController.Play("Gui_Booster_GetDown");
		yield return new WaitForSeconds(0.5f);
		GetComponent<SpriteAnimable>().PlayAnimation("Open");
		AudioController.Play("Gui_Booster_TopCutting");
		yield return new WaitForSeconds(1);
		// Rewards fill a grid of rows i (0 or 1) and columns rewardline (0 to 3), with odd rows
		// shifted 75 right. Every eight rewards, curve grows by 5: reward 0 lands at (-265, 150),
		// reward 4 at (-190, -25), and reward 8 at (-260, 145).
		int i = 0;
		int rewardline = 0;
		float curve = 0;
		for (int j = 0; j < m_rewards.Count; j++)
		{
			AudioController.Play("Gui_Booster_DistributionShot");
			MapCreationBoosterReward reward = m_rewards[j];
			// Moving rewards to the pack's parent keeps them alive when the pack is destroyed.
			reward.transform.parent = transform.parent;
			reward.transform.localScale = Vector3.one;
			TweenPosition.Begin(reward.gameObject, 0.3f, new Vector3(150 * rewardline - 265 + (i % 2) * 75 + curve, -i * 175 + 150 - curve));
			rewardline++;
			if (rewardline == 4)
			{
				rewardline = 0;
				i++;
			}
			if (i == 2)
			{
				curve += 5;
			}
			i %= 2;
			GetComponent<SpriteAnimable>().PlayAnimation("Spit");
			// Waits for each reward's exit coroutine, so rewards leave strictly one after another.
			yield return StartCoroutine(reward.OutOfBooster());
		}
		yield return new WaitForSeconds(0.5f);
		
		// Non-double rewards vanish 0.1 s apart while doubles stay to be counted.
		int doubleCount = 0;
		for (int j = 0; j < m_rewards.Count; j++)
		{
			MapCreationBoosterReward reward = m_rewards[j];
			if (reward.IsDouble())
			{
				doubleCount++;
			}
			else
			{
				reward.Disapear();
			}
			yield return new WaitForSeconds(0.1f);
		}
		if (doubleCount > 0)
		{
			yield return new WaitForSeconds(1);
			// The label gets the key Card_Double for a single duplicate and Card_Double_2 for
			// several.
			m_doublePanel.GetComponent<UILabel>().text = doubleCount <=1 ? "Card_Double" : "Card_Double_2";
			
			m_doublePanel.GetComponent<SpriteAnimable>().PlayAnimation("Show");
			yield return new WaitForSeconds(2);
			
			for (int j = 0; j < m_rewards.Count; j++)
			{
				MapCreationBoosterReward reward = m_rewards[j];
				if (reward.IsDouble())
				{
					reward.Disapear();
				}
			}
		}
		yield return new WaitForSeconds(0.25f);
		TweenAlpha.Begin(gameObject, 0.3f, 0);
		yield return new WaitForSeconds(1.5f);
		// The payouts run as coroutines on LevelCreation.Instance, so they keep running after this
		// object is destroyed. That instance must exist whenever an amount is positive.
		if (m_prismToGive > 0)
		{
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerPrism(m_prismToGive, 0, 0));
		}
		if (m_goldToGive > 0)
		{
			LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(m_goldToGive, 0, 0,true));
		}
		
		// The area must be notified before Destroy, since it removes this pack from the head of
		// its queue.
		m_area.OnOpenningFinished();
		Destroy(gameObject);
	}

	public void SetArea(BoosterArea area, GameObject collectionButton, GameObject anchor,GameObject DoublePanel)
	{
		m_area = area;
		m_collectionButton = collectionButton;
		m_bottomLeftAnchor = anchor;
		m_doublePanel = DoublePanel;
	}

	/// <summary>
	/// Generic reward of any type and count. Anchor and button are copied from SetArea, so call
	/// that first.
	/// </summary>
	public void AddReward(MacroBoosterRewardType type, int quantity = 1)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = type;
		reward.RewardCount = quantity;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.Build();
		m_rewards.Add(reward);
	}

	/// <summary>
	/// Rarities 0, 1 and 2 each bump their own achievement counter. The rarity value is cast
	/// straight to MacroBoosterRewardType, so card rarities share those enum values. Any gold or
	/// prisms mark the card as a double.
	/// </summary>
	public void AddCard(int itemID, int card_ID, int rarity,int prismsGiven,int goldGiven)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		if (rarity == 0)
		{
			SuccesManager.Instance.AddVarData("AP018",1);
		}
		if (rarity == 1)
		{
			SuccesManager.Instance.AddVarData("AP019",1);
		}
		if (rarity == 2)
		{
			SuccesManager.Instance.AddVarData("AP020",1);
		}
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = (MacroBoosterRewardType)rarity;
		reward.SetCardParameter(itemID, card_ID,prismsGiven > 0 || goldGiven > 0);
		m_prismToGive += prismsGiven;
		m_goldToGive += goldGiven;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.Build();
		m_rewards.Add(reward);
	}

	/// <summary>
	/// This and the AddHC, AddKey, AddXP and AddSC methods below differ only in RewardType. Each
	/// places a reward at the pack's origin, sets its fields before Build, and appends it to
	/// m_rewards.
	/// </summary>
	public void AddMoney(int moneyCount)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = MacroBoosterRewardType.Gold;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.RewardCount = moneyCount;
		reward.Build();
		m_rewards.Add(reward);
	}

	public void AddHC(int count)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = MacroBoosterRewardType.HC;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.RewardCount = count;
		reward.Build();
		m_rewards.Add(reward);
	}

	public void AddKey(int count)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = MacroBoosterRewardType.Key;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.RewardCount = count;
		reward.Build();
		m_rewards.Add(reward);
	}

	public void AddXP(int count)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = MacroBoosterRewardType.XP;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.RewardCount = count;
		reward.Build();
		m_rewards.Add(reward);
	}

	public void AddSC(int count)
	{
		MapCreationBoosterReward reward = Instantiate(MacroBoosterRewardPrefab) as MapCreationBoosterReward;
		reward.transform.parent = transform;
		reward.transform.localPosition = Vector3.zero;
		reward.transform.localScale = Vector3.one;
		reward.RewardType = MacroBoosterRewardType.SC;
		reward.bottomLeftAnchor = m_bottomLeftAnchor;
		reward.CollectionButton = m_collectionButton;
		reward.RewardCount = count;
		reward.Build();
		m_rewards.Add(reward);
	}
	
	/// <summary>
	/// The button and box collider are switched together, so a disabled pack neither highlights nor
	/// receives clicks.
	/// </summary>
	public void SetOpenable(bool openable)
	{
		GetComponent<UIButton>().enabled = openable;
		GetComponent<BoxCollider>().enabled = openable;
	}
	
	
	public void Gui_Booster_Push_Rnd()
	{
		AudioController.Play("Gui_Booster_Push_Rnd");
	}
}
