/*
 * Previews grading. Each frame it reads letter grades from the combo, medal, time and soldier
 * labels and turns each into points by its weight. It then writes the summed total and the grade
 * for that total to the total label.
 */
using UnityEngine;

public class ScoringSimulator : MonoBehaviour
{
    public GameObject Combo_Note;
    public GameObject Soldier_Note;
    public GameObject Time_Note;
    public GameObject Medal_Note;
    public GameObject Total_Note;
    public int S = 12;
    public int A = 8;
    public int B = 4;
    public int C = 2;
    public int D = 1;
    public int S_Threshold = 48;
    public int A_Threshold = 32;
    public int B_Threshold = 16;
    public int C_Threshold = 8;

    public void Awake()
    {
        GetComponent<UIPlayTween>().Play(true);
    }

    public void Update()
    {
        int TotalPoints = 0;

        string ComboNote = Combo_Note.GetComponent<UILabel>().text;
        string MedalNote = Medal_Note.GetComponent<UILabel>().text;
        string TimeNote = Time_Note.GetComponent<UILabel>().text;
        string SoldierNote = Soldier_Note.GetComponent<UILabel>().text;

        TotalPoints += GetPointFromText(ComboNote);
        TotalPoints += GetPointFromText(MedalNote);
        TotalPoints += GetPointFromText(TimeNote);
        TotalPoints += GetPointFromText(SoldierNote);

        Total_Note.GetComponent<UILabel>().text = GetNoteFromPoint(TotalPoints) + " : " + TotalPoints;
    }

    /// <summary>
    /// Checks thresholds from highest to lowest; A, A, B, B gives 8+8+4+4 = 24, below 32 but at
    /// least 16, so the label reads "B : 24". A negative total returns the fallback text.
    /// </summary>
    private string GetNoteFromPoint(int Points)
    {
        if(Points >= S_Threshold)
        {
            return "S";
        }
        else if(Points >= A_Threshold)
        {
            return "A";
        }
        else if (Points >= B_Threshold)
        {
            return "B";
        }
        else if (Points >= C_Threshold)
        {
            return "C";
        }
        else if (Points >= 0)
        {
            return "D";
        }

        return "Note A Valide Entry";
    }

    private int GetPointFromText(string txt)
    {
        // Unmatched text keeps -1000, which pulls the total negative with the default weights (at
        // most 36 from the other three), so the total label shows the fallback text; matching
        // ignores case, so "s" counts as S.
        int i = -1000;
        if (string.Compare(txt, "S", true) == 0)
        {
            i = S;
        }
        else if (string.Compare(txt, "A", true) == 0)
        {
            i = A;
        }
        else if (string.Compare(txt, "B", true) == 0)
        {
            i = B;
        }
        else if (string.Compare(txt, "C", true) == 0)
        {
            i = C;
        }
        else if (string.Compare(txt, "D", true) == 0)
        {
            i = D;
        }

        return i;
    }
}
