/*
 * Places an opponent marker on one of the hexagon spots activated so far and stretches a link
 * sprite toward it. A spot is picked by summing SubHexaActivated over HexaProgression and drawing
 * a random index below that total, capped at 11. The index then maps to a progression entry and
 * spot, three spots per entry. m_forbiddenIndex keeps the opponent's spot, for which the
 * simulation step gets no parent, and m_nextSimulationTimer counts down to the next animated hexa.
 */
using UnityEngine;
using System.Collections.Generic;


public class ColorWarPathRoot : MonoBehaviour
{
    public int ColorIndex;
    public GameObject OpponnentPastille;
    public UISprite OpponentLink;

    public GameObject AnimatedHexa;

    public List<ColorWarHexaProgression> HexaProgression;

    public GameObject SpriteOutline;

    private int m_forbiddenIndex;

    private float m_nextSimulationTimer;

    private void Awake()
    {
        SpriteOutline.SetActive(false);
    }

    public void FindOpponent()
    {
        // select a random fight
        m_forbiddenIndex = -1;
        // The forbidden index was cleared just above, so this pick cannot be rejected, since drawn
        // indices are never negative.
        int hexaIndex = FindHexaParentIndex();
        Transform hexaParent = FindHexaParent(hexaIndex);
        m_forbiddenIndex = hexaIndex;


        OpponnentPastille.transform.position = hexaParent.position;

        // Vector from the link to 12 units below the marker; the link is rotated by pi minus its
        // angle and its width set to its length. For diff (10, 0) the rotation is 180 degrees and
        // the width 10.
        Vector3 diff = OpponnentPastille.transform.localPosition + new Vector3(0, -12, 0) - OpponentLink.transform.localPosition;
        OpponentLink.transform.rotation = Quaternion.Euler(new Vector3(0, 0, (Mathf.PI - Mathf.Atan2(-diff.y, diff.x)) * Mathf.Rad2Deg));
        OpponentLink.width = (int)diff.magnitude;

        // First simulated spawn comes 1 to 6 seconds later; later ones are 2 to 7 seconds apart.
        m_nextSimulationTimer = 1 + Random.value * 5;
    }

    public void Update()
    {
       
    }

    private void UpdateSimulateWar()
    {

        m_nextSimulationTimer -= Time.deltaTime;

        if (m_nextSimulationTimer < 0)
        {
            m_nextSimulationTimer = 2 + Random.value * 5;

            Transform hexaParent = FindHexaParent();
            GameObject hexa = Instantiate(AnimatedHexa) as GameObject;
            hexa.transform.parent = hexaParent;
            hexa.transform.localScale = Vector3.one;
            hexa.transform.localPosition = new Vector3(0, -12, 0);
        }
    }

    private int FindHexaParentIndex()
    {
        int totalProgression = 0;
        int i;
        for (i = 0; i < HexaProgression.Count; i++)
        {
            totalProgression += HexaProgression[i].SubHexaActivated;
        }

        // Totals of 3, 2 and 0 give a draw from 0 to 4; a zero total always gives 0. A draw equal
        // to the forbidden index returns -1.
        int index = Mathf.Min((int)(Random.value * totalProgression), 11);
        if (index == m_forbiddenIndex)
        {
            return -1;
        }

        return index;
    }

    private Transform FindHexaParent()
    {
        int hexaIndex = FindHexaParentIndex();
        if (hexaIndex >= 0)
        {
            return FindHexaParent(hexaIndex);
        }
        return null;
    }

    private Transform FindHexaParent(int hexaIndex)
    {
        // Three spots per progression entry: index 7 maps to entry 2, spot 1.
        int dIndex = hexaIndex / 3;
        return HexaProgression[dIndex].GetHexaRoot(hexaIndex - (dIndex * 3));
    }
}
