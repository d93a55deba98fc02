/*
 * Plays a short squash-and-stretch on a soldier's height and shows a "POW_0001" sprite above it
 * until the timer reaches the end time or the unit dies. At the end it shows the unit again and
 * removes the extra sprite.
 */
using UnityEngine;

class UnitAnimationWink : UnitAnimation
{

	private static Vector3 m_spriteOffset = new Vector3(-0.5f, 0.8f, -0.5f);

	private bool init = false;
	private float value = 0;

	private float m_offset;
	private float m_range;
	private float m_speed;

	private float m_timeEnd;
	private float m_timer;
	private float m_winkTimer;
	private bool m_shown;

	private Sprite m_sprite;

	public UnitAnimationWink(string name, float timeEnd, float range, float speed, float offset = 0) : base(name, 0)
	{
		m_timeEnd = timeEnd;
		m_range = range;
		m_speed = 15f;
		m_offset = offset;
		m_timer = 0;
		m_winkTimer = 0;
		m_shown = true;
	}

	public float Timer
	{
		get{ return m_timer;}
		set{ m_timer = value;}
	}

	public float TimeEnd
	{
		get {return m_timeEnd;}
		set {m_timeEnd = value;}
	}

	protected override bool UpdateInternal(Unit unit, float deltaTime)
	{
		// update the time
		m_timer += deltaTime;

		m_winkTimer += Time.deltaTime;

		if(!init)
		{
			init = true;
			// The pow sprite is created lazily on the first update, so it needs the unit's size
			// and position at that moment.
			m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(unit.UnitSizeX, unit.UnitSizeY, "POW_0001", unit.Position);
			m_sprite.Anchor = Sprite.EnumAnchor.Bottom;
			// The draw layer is -(2x + 9999z); for example, x = 1 and z = 2 gives -20000, so units
			// further along z are drawn on lower layers.
			m_sprite.SetDrawLayer(-(int)(unit.Position.x + unit.Position.z * 10000 + unit.Position.x - unit.Position.z));

			int index = SoldiersManager.Instance.SpriteBatchInfos.Atlas.GetIndexByName("POW_0001");
			m_sprite.SetUV(SoldiersManager.Instance.SpriteBatchInfos.Elements[index], null);
			m_sprite.hidden = false;
			
			SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
		}

		// The unit is expected to be a Soldier, because it is that soldier's sprite which gets
		// stretched.
		Soldier soldier = (unit as Soldier);
		// For the first 0.075 s, height grows by value, which rises 10 per second; for the next
		// 0.075 s it shrinks back.
		if (m_timer < 0.075f)
		{

			UpdateSprite (soldier.Sprite, soldier.UnitSizeX, soldier.UnitSizeY, value);
			value += 10f * Time.deltaTime;
		}
		else if (m_timer < 0.15f)
		{
			UpdateSprite (soldier.Sprite, soldier.UnitSizeX, soldier.UnitSizeY, value);
			value -= 10f * Time.deltaTime;
		}
		else if ((m_timeEnd - m_timer)<0.15f)
		{
			// In the last 0.15 s, the extra height falls linearly to zero; with timeEnd 1 and
			// timer 0.925, value is 0.5.
			value = (m_timeEnd - m_timer)/0.15f * 1;
			UpdateSprite (soldier.Sprite, soldier.UnitSizeX, soldier.UnitSizeY, value);
		}

		// Recenter pow sprite
		m_sprite.SetPosition(unit.Position + m_spriteOffset, false);

		if(m_winkTimer > 0.1f)
		{
			m_winkTimer = 0f;
		}

		// when the animation ends
		if(m_timer >= m_timeEnd || unit.IsDead)
		{

			// Manager visibility
			unit.Show();

			// Remove pow from batch
			SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_sprite);

			// Stop animation.
			return false;
		}

		return true;

	}

	private void UpdateSpriteAlpha(Sprite sprite, float time)
	{

		// Alpha follows sin(πt): it is 0 at t = 0 and t = 1, and 1 at t = 0.5.
		sprite.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Sin(time * Mathf.PI)));
	}

	private void UpdateSprite(Sprite sprite, float scaleX, float scaleY, float value)
	{
		sprite.SetSizeXY (scaleX, scaleY+value);
	}
}
