/*
 * Turns a battle note, an index from 0 to 5, into gold and experience rewards. Each reward starts
 * from a private per-note table and is then adjusted by the level gap between GameTools.Player and
 * LevelAttack.PlayerToAttack. If either player is null, the adjustment is skipped. BuildReference
 * fills the public tables separately, and they stay null until it is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoringDatas : MonoBehaviour 
{
    public ScoringSteps Steps = null;
    /// <summary>
    /// Six rows of nine values, filled by BuildReference.
    /// </summary>
    public List<List<int>> NoteArrayReference;
    /// <summary>
    /// Seven rows of three ascending values, each row starting at 0, filled by BuildReference.
    /// </summary>
    public List<List<int>> NoteArraySteps;
    /// <summary>
    /// Seven values, filled by BuildReference.
    /// </summary>
    public List<int> XpToGoldMultipier;


    /// <summary>
    /// Base experience per note: index 0 to 5. Any other note makes GetXp throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private List<int> NewXPReference = new List<int>()
        {50,
        80,
        85,
        90,
        100,
        125,
        };

    /// <summary>
    /// Base gold per note, with the same 0 to 5 indexing as NewXPReference.
    /// </summary>
    private List<int> NewMoneyReferences = new List<int>()
        {12,
        14,
        15,
        16,
        18,
        22,
        };

    public ScoringDatas()
    { }

    /// <summary>
    /// Each call builds new lists and replaces any earlier ones.
    /// </summary>
    public void BuildReference()
    {
        NoteArrayReference = new List<List<int>>();
        NoteArrayReference.Add(new List<int>() {  
                    10,
                    10,
                    15,
                    20,
                    25,
                    30,
                    35,
                    40,
                    45,
        });

        NoteArrayReference.Add(new List<int>() {  
                    18,
                    18,
                    28,
                    35,
                    48,
                    67,
                    98,
                    146,
                    200,
        });

        NoteArrayReference.Add(new List<int>() {  
                    23,
                    30,
                    60,
                    75,
                    118,
                    165,
                    241,
                    361,
                    520,
        });

        NoteArrayReference.Add(new List<int>() {  
                    30,
                    50,
                    89,
                    116,
                    160,
                    223,
                    325,
                    487,
                    690,
        });


        NoteArrayReference.Add(new List<int>() {  
                    50,
                    75,
                    115,
                    155,
                    221,
                    298,
                    433,
                    650,
                    900,
        });

        NoteArrayReference.Add(new List<int>() { 
                    100,
                    125,
                    175,
                    223,
                    319,
                    446,
                    576,
                    780,
                    1300,
        });



        NoteArraySteps = new List<List<int>>();

        NoteArraySteps.Add(new List<int>() {  
            0,
            75,
            100,
        });

        NoteArraySteps.Add(new List<int>() {  
            0,
            85,
            115,
        });

        NoteArraySteps.Add(new List<int>() {  
            0,
            100,
            130,
        });

        NoteArraySteps.Add(new List<int>() {  
            0,
            100,
            140,
        });

        NoteArraySteps.Add(new List<int>() { 
            0,
            100,
            150,
        });

        NoteArraySteps.Add(new List<int>() { 
            0,
            100,
            165,
        });

        NoteArraySteps.Add(new List<int>() { 
            0,
            100,
            175,
        });

        //Conversion XP / Gold

        XpToGoldMultipier = new List<int>();
        XpToGoldMultipier.Add(13);
        XpToGoldMultipier.Add(13);
        XpToGoldMultipier.Add(14);
        XpToGoldMultipier.Add(15);
        XpToGoldMultipier.Add(18);
        XpToGoldMultipier.Add(24);
        XpToGoldMultipier.Add(28);

    }

    public int GetMoney(int noteAsInt)
    {
        int moneyFromNote = NewMoneyReferences[noteAsInt];

        // For notes above 0, half the base amount is kept as a floor, so the level gap can at most
        // halve it. For example, note 3 gives 16 with a floor of 8.
        int moneyFromNoteBase = moneyFromNote / 2;


        if (GameTools.Player != null && LevelAttack.PlayerToAttack != null)
        {
            // Each level of difference moves the gold by one. On note 2, a player 3 levels above
            // the opponent gets 15 - 3 = 12, and a player 3 levels below gets 18.
            int levelDifference = GameTools.Player.Level - LevelAttack.PlayerToAttack.Level;

            if (levelDifference > 0) // Si le joueur a plus gros niveaux
                moneyFromNote -= (1 * Mathf.Abs(levelDifference));
            else if (levelDifference < 0)
                moneyFromNote += (1 * Mathf.Abs(levelDifference));

            // Note 0 skips this floor and is bounded only by the minimum of 2 below.
            if (noteAsInt > 0 && moneyFromNote < moneyFromNoteBase)
                moneyFromNote = moneyFromNoteBase;
        }

        // This minimum of 2 applies even when no level adjustment was made.
        if (moneyFromNote < 2)
            moneyFromNote = 2;

        return moneyFromNote;

    }
    /// <summary>
    /// The integer experience is returned as a float.
    /// </summary>
    public float GetXp(int noteAsInt, int terrainCount, int terrainWeight)
    {
        int xpFromNote = NewXPReference[noteAsInt];

        if (GameTools.Player != null && LevelAttack.PlayerToAttack != null)
        {
            int levelDifference = GameTools.Player.Level - LevelAttack.PlayerToAttack.Level;

            // Each level above the opponent costs 3 XP and each level below adds 5. On note 0, a
            // 2-level lead gives 50 - 6 = 44, and a 2-level deficit gives 50 + 10 = 60.
            if (levelDifference > 0)
                xpFromNote -= (int)(3f * Mathf.Abs(levelDifference)); // Si le joueur a plus gros niveaux
            else if (levelDifference < 0)
            {
                xpFromNote += (int)(5f * Mathf.Abs(levelDifference));
            }
            // Notes above 0 are raised to at least 60 when both players are known. Note 0 has no
            // floor here.
            if (noteAsInt > 0 && xpFromNote < 60)
                xpFromNote = 60;
        }
        return xpFromNote;

    }


}
