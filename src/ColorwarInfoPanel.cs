/*
 * Fetches war statistics from the network into the shared static Infos, then, when the panel
 * starts, paints duel colors, rankings, unit sprites and mercenary textures from it. ReadStats
 * must have filled Infos before Start runs, since Start passes it straight to InitializeFromInfos.
 * Awake hides the panel and Start shows it again after the coroutine's first synchronous step has
 * applied the data. After setup, one coroutine makes the battle counter drift randomly around its
 * real value and another slides the top three soldier groups into fixed x slots.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

using Random = UnityEngine.Random;

public class ColorwarInfoPanel : MonoBehaviour
{
	const float SoldierMoveDuration = 1f;
	/// <summary>
	/// Local x targets for the three soldier slots, used by MoveSoldiers.
	/// </summary>
	static readonly float[] SoldierPositions = { 898, 1085, 1276 };

	public UISprite[] SpritesColorDuel0;
	public UISprite[] SpritesColorDuel1;
	
	public UILabel LabelCurrentBattlesCount;

	public UISprite[] SpritesMostAttackedColors;
	public UISprite[] SpritesMostAggressiveColors;

	public UISprite[] SpritesMostDeadlyUnits;
	public UITexture[] TexturesMostUsedMercenaries;

	public UISprite SpriteBG;

	/// <summary>
	/// Shared with ColorwarStatsPanel, which polls until this becomes non-null.
	/// </summary>
	public static ColorWarInfos Infos;

	int m_currentBattlesCount;

	// soldier move animation
	private bool m_soldierMoveFinished;
	
	void Awake()
	{
		// Keeps the panel hidden until Start has applied the stats.
		gameObject.GetComponent<UIPanel>().enabled = false;
	}

	public static void ReadStats()
	{
		NetworkWrapper.Instance.GetStats(GetStatsHandler);
	}

	public void Start ()
	{
		// StartCoroutine runs the coroutine up to its first yield at once, so colors, labels and
		// sprites are set before the panel is re-enabled below.
		StartCoroutine(InitializeFromInfos(Infos));

		gameObject.GetComponent<UIPanel>().enabled = true;
	}

	static void GetStatsHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			// On error Infos keeps whatever an earlier call stored, or stays null.
			return;
		}
		JSONNode stats = node ["stats"];

		// Created once and reused, so later calls overwrite fields in place.
		if (Infos == null)
		{
			Infos = new ColorWarInfos ();
		}

		Infos.CurrentBattlesCount = stats ["fights"].AsInt;
		// The duel value holds two color indices joined by '_'; the second arguments 52 and 48 are
		// constants, not read from the response.
		if (!string.IsNullOrEmpty (stats ["duels"].Value)) {
			Infos.CurrentDuelColor0 = new ColorWarInfos.IndexStats (
				int.Parse (stats ["duels"].Value.Split ('_')[0]), 52);
			Infos.CurrentDuelColor1 = new ColorWarInfos.IndexStats (
				int.Parse (stats ["duels"].Value.Split ('_')[1]), 48);
		}

		// A fresh array is allocated on every call; if "fights_att" is missing or not an object,
		// all six entries keep their default value.
		Infos.MostAggressiveColors = new ColorWarInfos.IndexStats[6];
		var mostAggressiveColorsNode = stats["fights_att"] as JSONClass;
		if (mostAggressiveColorsNode != null) {
			Infos.MostAggressiveColors [0] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(0), 30);
			Infos.MostAggressiveColors [1] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(1), 23);
			Infos.MostAggressiveColors [2] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(2), 12);
			Infos.MostAggressiveColors [3] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(3), 0);
			Infos.MostAggressiveColors [4] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(4), 0);
			Infos.MostAggressiveColors [5] = new ColorWarInfos.IndexStats (
				mostAggressiveColorsNode.ChildKeyAsInt(5), 0);
		}

		Infos.MostAttackedColors = new ColorWarInfos.IndexStats[6];
		var mostAttackedColorsNode = stats["fights_def"] as JSONClass;
		if (mostAttackedColorsNode != null) {
			Infos.MostAttackedColors [0] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(0), 30);
			Infos.MostAttackedColors [1] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(1), 23);
			Infos.MostAttackedColors [2] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(2), 12);
			Infos.MostAttackedColors [3] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(3), 0);
			Infos.MostAttackedColors [4] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(4), 0);
			Infos.MostAttackedColors [5] = new ColorWarInfos.IndexStats (
				mostAttackedColorsNode.ChildKeyAsInt(5), 0);
		}

		// Unit and mercenary rankings hold four entries each, matching the four sprites and
		// textures they fill.
		Infos.MostDeadlyUnits = new ColorWarInfos.IndexStats[4];
		var mostDeadlyUnitsNode = stats["dangerous_units"] as JSONClass;
		if (mostDeadlyUnitsNode != null) {
			Infos.MostDeadlyUnits [0] = new ColorWarInfos.IndexStats (
				mostDeadlyUnitsNode.ChildKeyAsInt(0), 30);
			Infos.MostDeadlyUnits [1] = new ColorWarInfos.IndexStats (
				mostDeadlyUnitsNode.ChildKeyAsInt(1), 10);
			Infos.MostDeadlyUnits[2] = new ColorWarInfos.IndexStats (
				mostDeadlyUnitsNode.ChildKeyAsInt(2), 8);
			Infos.MostDeadlyUnits [3] = new ColorWarInfos.IndexStats (
				mostDeadlyUnitsNode.ChildKeyAsInt(3), 5);
		}

		var mostUsedMercenariesNode = stats["mercenary"] as JSONClass;
		Infos.MostUsedMercenaries = new ColorWarInfos.IndexStats[4];
		if (mostUsedMercenariesNode != null) {
			Infos.MostUsedMercenaries [0] = new ColorWarInfos.IndexStats (
				mostUsedMercenariesNode.ChildKeyAsInt(0), 50);
			Infos.MostUsedMercenaries [1] = new ColorWarInfos.IndexStats (
				mostUsedMercenariesNode.ChildKeyAsInt(1), 10);
			Infos.MostUsedMercenaries [2] = new ColorWarInfos.IndexStats (
				mostUsedMercenariesNode.ChildKeyAsInt(2), 9);
			Infos.MostUsedMercenaries [3] = new ColorWarInfos.IndexStats (
				mostUsedMercenariesNode.ChildKeyAsInt(3), 9);
		}
	}
	
	IEnumerator UpdateGameCount()
	{
		// The drift bounds are fixed when the coroutine starts: for 1000 battles, min is 800, max
		// is 1200 and each step is at most ±25.
		float minCount = Mathf.Max (0, m_currentBattlesCount - m_currentBattlesCount * 0.2f);
		float maxCount = m_currentBattlesCount + m_currentBattlesCount * 0.2f;

		float rangeCount = m_currentBattlesCount / 40f;
		
		while (enabled)
		{
			yield return new WaitForSeconds(Random.Range(0.6f, 3f));

			var variationMin = -rangeCount;
			var variationMax = rangeCount;

			// A side whose step could cross its bound is zeroed, so the count can then only move
			// back toward the middle.
			if (m_currentBattlesCount + variationMin <= minCount)
				variationMin = 0;

			if (m_currentBattlesCount + variationMax >= maxCount)
				variationMax = 0;

			// The cast truncates toward zero, so with fewer than 40 battles the step range stays
			// below 1 and the count never changes.
			m_currentBattlesCount += (int)Random.Range(variationMin, variationMax);

			LabelCurrentBattlesCount.text = m_currentBattlesCount.ToString();
		}
	}

	IEnumerator MoveSoldiers()
	{
		yield return new WaitForSeconds(SoldierMoveDuration);

		// Only the first three entries of each ranking are moved.
		for(int i=0; i<3; i++)
		{
			Transform trans = SpritesMostAggressiveColors[i].transform.parent;
			Transform trans2 = SpritesMostAttackedColors[i].transform.parent;
			float x = SoldierPositions[i];
			// Subtracting (x.local - x, 0, 0) yields (x, y, z), so only the x coordinate changes.
			TweenPosition tween = TweenPosition.Begin(trans.gameObject, SoldierMoveDuration,(trans.localPosition - new Vector3(trans.localPosition.x - x, 0f, 0f)));
			AnimationCurve c1 = tween.animationCurve;
			// The added keys make the move reach 80% of its distance at half time and then ease
			// in.
			c1.AddKey(0.5f,0.8f);
			c1.AddKey(0.6f,0.95f);
			c1.AddKey(0.7f,0.98f);
			
			TweenPosition tween2 = TweenPosition.Begin(trans2.gameObject, SoldierMoveDuration,(trans2.localPosition - new Vector3(trans2.localPosition.x - x, 0f, 0f)));
			AnimationCurve c2 = tween2.animationCurve;
			c2.AddKey(0.5f,0.8f);
			c2.AddKey(0.6f,0.95f);
			c2.AddKey(0.7f,0.98f);
		}

		// Waits five more move durations after the tweens start; nothing runs after this wait.
		yield return new WaitForSeconds(SoldierMoveDuration * 5f);
	}
	
	public IEnumerator InitializeFromInfos(ColorWarInfos infos)
	{
		UISprite spr;
		Color value;

		Color c = ColorTool.GetColorFromIndex(infos.CurrentDuelColor0.Index);
		Color c2 = ColorTool.GetColorFromIndex(infos.CurrentDuelColor1.Index);
		
		foreach (var s in SpritesColorDuel0)
		{
			s.color = c;
		}
		
		foreach (var s in SpritesColorDuel1)
		{
			s.color = c2;
		}

		LabelCurrentBattlesCount.text = infos.CurrentBattlesCount.ToString();

		
		// Each sprite array must be at least as long as its ranking: 6, 6 and 4 entries as built
		// by GetStatsHandler.
		for (int i = 0; i < infos.MostAggressiveColors.Length; i++) {
			SpritesMostAggressiveColors [i].color = ColorTool.GetColorFromIndex(infos.MostAggressiveColors [i].Index);
		}
		
		for (int i = 0; i < infos.MostAttackedColors.Length; i++) {
			SpritesMostAttackedColors [i].color = ColorTool.GetColorFromIndex(infos.MostAttackedColors [i].Index);
		}
		
		for (int i = 0; i < infos.MostDeadlyUnits.Length; i++) {
			int itemIndex = infos.MostDeadlyUnits [i].Index;
			string itemName = MacroLevelCommon.GetItemTexture(itemIndex);
			ItemInfos itemInfos = MacroItemInfos.Instance.GetItemInfo(itemIndex);
			
			spr = SpritesMostDeadlyUnits [i];
			spr.spriteName = itemName;
			
			// keep ratio
			var ratio = spr.GetAtlasSprite().inner.height / spr.GetAtlasSprite().inner.width;
			// Scales the sprite's current height by the atlas aspect ratio, not a fixed base size.
			spr.height = (int)(spr.height * ratio);

			if (itemInfos != null)
			{
				// Applies only to items with known infos, multiplying the adjusted size by
				// StatisticsScale and lifting the sprite by the scaled selection offset plus 50.
				spr.width = (int)(spr.width * itemInfos.StatisticsScale);
				spr.height = (int)(spr.height * itemInfos.StatisticsScale);

				var trans = spr.gameObject.transform;
				trans.localPosition = new Vector3 (trans.localPosition.x, trans.localPosition.y + itemInfos.ItemSelectionOffset.y * itemInfos.StatisticsScale + 50f, trans.localPosition.z);
			}
		}

		for (int i = infos.MostUsedMercenaries.Length - 1; i >= 0; i--) {
			var mercenaryTextureName = MercenariesManager.GetMercenaryTexture(infos.MostUsedMercenaries [i].Index);
			
			value = GameTools.PlayerColor;
			
			var uiTexture = TexturesMostUsedMercenaries [i];
			var texture = Resources.Load<Texture2D>("Mask/" + mercenaryTextureName);

			// Both color slots get the player's color, so the mask tints the whole figure the same
			// way.
			uiTexture.material.SetColor("_MyColor", value);
			uiTexture.material.SetColor("_TheirColor", value);
			uiTexture.material.SetTexture ("_MaskTex", texture);
			uiTexture.mainTexture = Resources.Load<Texture2D> (mercenaryTextureName);

			// Kept hidden until the refresh after the end-of-frame waits.
			uiTexture.gameObject.SetActive(false);
		}

		
		// Two frames pass so the new sprite names and sizes settle before the widgets are rebuilt.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Activate/deactivate to re-compute textures
		for (int i = 0; i < infos.MostDeadlyUnits.Length; i++) {
			spr = SpritesMostDeadlyUnits [i];
			spr.enabled = false;
			spr.enabled = true;
		}
		
		for(int i = infos.MostUsedMercenaries.Length - 1; i >= 0; i--) {
			var uiTexture = TexturesMostUsedMercenaries [i];
			uiTexture.gameObject.SetActive(true);
		}
		
		// Seeds the drifting counter from the real value before the counter coroutine reads it.
		m_currentBattlesCount = infos.CurrentBattlesCount;
		
		StartCoroutine(UpdateGameCount());
		
		StartCoroutine(MoveSoldiers());
	}

	void OnEnable()
	{
		// Also starts a counter coroutine on each enable, which reads m_currentBattlesCount as it
		// is at that moment.
		StartCoroutine(UpdateGameCount());
	}
}
