/*
 * Animated equip switch for a collection board item. A click is passed to ItemParent, and the on
 * or off sound is chosen from the equip state read afterwards. SetEquipState slides EquipThumb and
 * grows or shrinks the player-coloured sprite to match that state. ForceOff shows the off look at
 * once, with no tween.
 */
using UnityEngine;

public class CollectionFamePin : MonoBehaviour
{
	public GameObject	EquipThumb;
	public GameObject	EquipBG;

	public Vector3		OffPosition;
	public Vector3		OnPosition;

	public CollectionBoard ItemParent;
	public UISprite ColoredSprite;

	private float m_duration = 0.125f;
	private int m_initWidth = 272;

	void Awake() {
		ColoredSprite.color = GameTools.PlayerColor;

		ForceOff();
	}

	public void OnClick()
	{
		ItemParent.ClicEquipButton();
		if (ItemParent.GetEquipState())
		{
			AudioController.Play("Gui_Collection_Switch_On");
		}
		else
		{
			AudioController.Play("Gui_Collection_Switch_Off");
		}
	}
	public bool SetEquipState() {
		bool state = ItemParent.GetEquipState();

		if (state)
		{
			SetOn();
			return true;
			
		}
		else
		{
			SetOff();
			return false;
		}
	}

	public void SetOn() {
		TweenPosition.Begin(EquipThumb, m_duration, OnPosition);
		// The width tweens between 0 and m_initWidth (272) over m_duration (0.125 s).
		TweenWidth.Begin(ColoredSprite.GetComponent<UIWidget>(), m_duration, m_initWidth);
	}

	public void SetOff() {
		TweenPosition.Begin(EquipThumb, m_duration, OffPosition);
		TweenWidth.Begin(ColoredSprite.GetComponent<UIWidget>(), m_duration, 0);
	}

	public void ForceOff() {
		EquipThumb.transform.localPosition = OffPosition;
		ColoredSprite.GetComponent<UIWidget>().width = 0;
	}
}
