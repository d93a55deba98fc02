/*
 * Tints the attached UISprite in Start with the colour saved under the enemy or player key, or
 * later with any colour given to SetColor or OnColorChange.
 */
using UnityEngine;

public class ExampleColorReceiver : MonoBehaviour
{
	#region Public
	public bool enemy = false;
	public Color m_color;
	#endregion
	private void OnColorChange (HSBColor color)
	{
		GetComponent<UISprite>().color = color.ToColor();
	}
	private void Start ()
	{
		SetCurrentColor();
	}
	public void SetCurrentColor()
	{
		if(enemy)
		{
			m_color = PlayerPrefsX.GetColor("EnemyColor");
		}
		else
		{
			m_color = PlayerPrefsX.GetColor("PlayerColor");
		}
		GetComponent<UISprite>().color = m_color;
	}
	public void SetColor(Color color)
	{
		m_color = color;
		GetComponent<UISprite>().color = m_color;
	}
}
