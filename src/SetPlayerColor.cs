/*
 * Tints the attached UIWidget with the opponent's colour or the local player's colour, falling
 * back to the colour saved in PlayerPrefs under "PlayerColor" when no player exists. The colour is
 * applied at Start and, with CheckColorChange set, again whenever the source colour differs from
 * the last one applied.
 */
using SimpleJSON;
using UnityEngine;

public class SetPlayerColor : MonoBehaviour
{
    public bool OpponnentColor = false;
    public bool CheckColorChange = false;
    public float alpha = 1f;
    /// <summary>
    /// Last colour applied, compared each frame to spot changes; starts white.
    /// </summary>
    private Color m_lastColorSet = Color.white;

    private void Start()
    {
        ChangeColor();
    }

    private void ChangeColor()
    {
        if (OpponnentColor)
        {
            // With no opponent the widget keeps its current colour but still gets the alpha.
            if (LevelAttack.PlayerToAttack != null)
            {
                m_lastColorSet = LevelAttack.PlayerToAttack.Color;
                GetComponent<UIWidget>().color = m_lastColorSet;
            }
        }
        else
        {
            if (GameTools.Player != null)
            {
                m_lastColorSet = GameTools.Player.Color;
            }
            else
            {
                m_lastColorSet = PlayerPrefsX.GetColor("PlayerColor");
            }
            GetComponent<UIWidget>().color = m_lastColorSet;
        }
        // Alpha is set after the colour, so it replaces the colour's own alpha.
        GetComponent<UIWidget>().alpha = alpha;
    }


    public void Update()
    {
        if (!CheckColorChange)
            return;
        if (OpponnentColor)
        {
            if (LevelAttack.PlayerToAttack != null)
            {
                if (LevelAttack.PlayerToAttack.Color != m_lastColorSet)
                {
                    ChangeColor();
                }
            }
        }
        else
        {
            if (GameTools.Player != null)
            {

                if (GameTools.Player.Color != m_lastColorSet)
                {
                    ChangeColor();
                }
            }
            else
            {
                if (PlayerPrefsX.GetColor("PlayerColor") != m_lastColorSet)
                {
                    ChangeColor();
                }
            }
        }
    }
}
