/*
 * Decides whether the rate-the-game popup may show, using a player-prefs entry that holds a
 * minimum player level and optionally a day of the month, and rewrites that entry for each of the
 * popup's three outcomes.
 */
using System;
using UnityEngine;

public static class RateUtils
{

    public static bool AllowShowRatePopup()
    {
       if (GameTools.Player == null)
       {
            return false;
       }

       // The entry is stored as "level" or "level_day". A missing entry reads as empty, fails to
       // parse and blocks the popup. Example: "12_5" allows the popup from level 12 once the
       // server date's day of month is at least 5.
       string lPreviousLevel = PlayerPrefs.GetString("ratePopupLevel");
        string[] lLevels = lPreviousLevel.Split('_');
        int sLevel = 10000;
        int sDay = 0;

        if (Int32.TryParse(lLevels[0],out sLevel))
        {
            if (GameTools.Player.Level < sLevel)
            {
                return false;
            }
        }
        else
        {
            return false;
        }


        
        if (lLevels.Length > 1)
        {            
            if (Int32.TryParse(lLevels[1], out sDay))
            {
                if (GameTools.Player.ServerTime.Day < sDay)
                {
                    return false;
                }
            }
        }

        return true;
    }

    //on clique sur rate
    public static void OnRatedResult()
    {
        // Storing level 1000 with no day part keeps the popup away until the player reaches that
        // level.
        PlayerPrefs.SetString("ratePopupLevel", "1000");
    }

    //on clique sur remind me later plus tard
    public static void OnRemindResult()
    {
        if (GameTools.Player != null)
        {
            // Example: a level 7 player on the 30th of a 31-day month stores "8_1".
            PlayerPrefs.SetString("ratePopupLevel", (GameTools.Player.Level + 1).ToString() + "_" +  GameTools.Player.ServerTime.AddDays(2).Day);
        }

    }

    public static void OnDeclineResult()
    {
        PlayerPrefs.SetString("ratePopupLevel", "1000");
    }

}
