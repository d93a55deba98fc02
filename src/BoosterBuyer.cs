/*
 * Enables a booster's buy button only while the player's money covers its weak cost, and forwards
 * buy clicks to the parent grid manager's price check.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterBuyer : MonoBehaviour
{
    public Booster MyBooster;

    public GameObject BuyButton;

    public void CheckMoneySold()
    {
        if (GameTools.Player.Money >= this.MyBooster.CostWeak)
        {
            this.BuyButton.GetComponentInChildren<UIButton>().isEnabled = true;
            this.BuyButton.transform.Find("MediumPrice"); 
        }
        else
        {
            this.BuyButton.GetComponentInChildren<UIButton>().isEnabled = false;
        }

    }

    public void OnBuyBooster()
    {
        NGUITools.FindInParents<ShopGridManager>(gameObject).CheckBoosterPrices();
    }

    public static int GetBoosterUpgrade(List<int> probaList)
    {
        int Res = 0;

        int Seed = (int)((Random.value)*(100));


        int Proba = 0;
        // Seed is 0 to 100 and Res counts cumulative weights not above it, so the result is 1 to
        // 3; probaList {50,30,20} with Seed 60 gives 2.
        for (int i = 0; i < 3; i++)
        {
            if (Seed >= Proba)
                Res++;
            Proba += probaList[i];
        }


        return Res;
    }
}
