/*
 * Shows one booster reward on the level-creation screen and plays its payout. Build picks the card
 * sprite and hides the visuals. For card rewards, SetCardParameter must supply the card before
 * OutOfBooster runs. OutOfBooster then branches on RewardType. Currency rewards spawn a burst of
 * MedalMacro particles, and card rewards unlock the card and fade it in. Disapear ends the reward.
 * A duplicate card floats up and is destroyed, and any other reward flies to the collection
 * button. It can bump that button, but only if OutOfBooster set m_needCollectionBump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapCreationBoosterReward : MonoBehaviour
{
    public MacroBoosterRewardType RewardType;

    public GameObject CollectionButton;

    public GameObject bottomLeftAnchor;

    public UISprite Visual;
    public UILabel DoubleLabel;

    public int RewardCount = 1;

    private int m_cardItemId;
    private int m_card_id;
    private bool m_cardDouble = false;

    /// <summary>
    /// Set only for card rewards in OutOfBooster. DisapearCoroutine reads it to decide whether to
    /// bump the collection button.
    /// </summary>
    private bool m_needCollectionBump;

    public void Build()
    {
        if (RewardType == MacroBoosterRewardType.Card)
        {
            Visual.spriteName = "Card_silver";
        }
        else if (RewardType == MacroBoosterRewardType.Gold_Card)
        {
            Visual.spriteName = "Card_gold";
        }
        else if (RewardType == MacroBoosterRewardType.Platinium_Card)
        {
            Visual.spriteName = "Card_platinium";
        }
        else
        {
            // Non-card rewards get no sprite.
            Visual.spriteName = string.Empty;
        }

        DoubleLabel.alpha = 0f;
        Visual.alpha = 0f;
    }

    public IEnumerator OutOfBooster()
    {
        // Gold and SC both run MedalAnimation, so both add to Money.
        if (RewardType == MacroBoosterRewardType.Gold)
        {
            yield return NetworkWrapper.Instance.StartCoroutine(MedalAnimation(RewardCount));
        }
        else if (RewardType == MacroBoosterRewardType.HC)
        {
            yield return NetworkWrapper.Instance.StartCoroutine(PrismsAnimation(RewardCount));
        }
        else if (RewardType == MacroBoosterRewardType.SC)
        {
            yield return NetworkWrapper.Instance.StartCoroutine(MedalAnimation(RewardCount));
        }
        else if (RewardType == MacroBoosterRewardType.Key)
        {
            yield return NetworkWrapper.Instance.StartCoroutine(KeyAnimation(RewardCount));
        }
        else if (RewardType == MacroBoosterRewardType.XP)
        {
            yield return NetworkWrapper.Instance.StartCoroutine(XPAnimation(RewardCount));
        }
        else
        {
            // Duplicates are not unlocked again but still fade in and get the bump flag.
            if (!IsDouble())
                GameTools.Player.Collection.UnlockSpecificCard(m_cardItemId, m_card_id, true);

            m_needCollectionBump = true;

            TweenAlpha.Begin(Visual.gameObject, 0.3f, 1f);

            yield return new WaitForSeconds(0.2f);
        }
    }

    private IEnumerator MedalAnimation(int moneyWon)
    {
        GameObject currLevelCreation = transform.parent.gameObject;
        AudioController.Play("Gui_Macro_Scoring_Medal_Lp");
        Vector3 position = transform.position;
        int moneyStart = (int)GameTools.Player.Money;
        // Caps the effect at 100 medals, 0.08 s apart, so at most 8 s. With moneyWon 250, the
        // label counts up to start+99 during the loop, then jumps to start+250 at the end.
        int nbRandomMedal = Mathf.Clamp(moneyWon, 0, 100);
        for (int i = 0; i < nbRandomMedal; i++)
        {
            GameObject medal = GameObjectExtension.Instantiate("Macro3/Feedbacks/MedalMacro", position, Quaternion.identity);

            MedalMacro currMedal = medal.GetComponent<MedalMacro>();

            // An angle in [0, π] gives a horizontal push between -300 and 300, left or right.
            float deltaAngle = Random.Range(0f, Mathf.PI);

            currMedal.DirectionX = Mathf.Cos(deltaAngle) * 300f;

            // The int overload of Random.Range excludes the max, so this gives 1000 to 1999.
            currMedal.SlowSpeedY = Random.Range(1000, 2000);
            currMedal.Speed = 1000f;
            currMedal.Gravity = true;

            LevelCreation.Instance.MoneyLabel.text = (moneyStart + i).ToString();

            medal.SetParentNGUI(currLevelCreation);

            yield return new WaitForSeconds(0.08f);
        }

        // The balance is credited once, after all medals spawn, and the final label matches it.
        GameTools.Player.Money.AddValue(moneyWon);

        AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
        LevelCreation.Instance.MoneyLabel.text = (moneyStart + moneyWon).ToString();
    }

    private IEnumerator KeyAnimation(int keyWon)
    {
        GameObject currLevelCreation = transform.parent.gameObject;
        AudioController.Play("Gui_Macro_Scoring_Medal_Lp");
        Vector3 position = transform.position;
        // Spawns key effects only; no player value changes here.
        int nbRandomMedal = Mathf.Clamp(keyWon, 0, 100);
        for (int i = 0; i < nbRandomMedal; i++)
        {
            GameObject medal = GameObjectExtension.Instantiate("Macro3/Feedbacks/KeyMacro", position, Quaternion.identity);

            MedalMacro currMedal = medal.GetComponent<MedalMacro>();

            float deltaAngle = Random.Range(0f, Mathf.PI);

            currMedal.DirectionX = Mathf.Cos(deltaAngle) * 300f;

            currMedal.SlowSpeedY = Random.Range(1000, 2000);
            currMedal.Speed = 1000f;
            currMedal.Gravity = true;

            medal.SetParentNGUI(currLevelCreation);

            yield return new WaitForSeconds(0.08f);
        }
        AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
    }

    private IEnumerator XPAnimation(int xpWon)
    {
        GameObject spawnPoint = GameObject.Find("SpawnMoney");

        // Integer division gives one effect per 10 XP, so 95 XP gives 9 effects and under 10 XP
        // gives none. Effects spawn at the object named "SpawnMoney" and are parented to it.
        int nbRandomMedal = Mathf.Clamp(xpWon / 10, 0, 100);
        for (int i = 0; i < nbRandomMedal; i++)
        {
            GameObject medal = GameObjectExtension.Instantiate("Macro3/Feedbacks/XPMacro", spawnPoint.transform.position, Quaternion.identity);

            MedalMacro currMedal = medal.GetComponent<MedalMacro>();

            float deltaAngle = Random.Range(0f, Mathf.PI);

            currMedal.DirectionX = Mathf.Cos(deltaAngle) * 300f;
            // The vertical value is sin of the angle, so between 0 and 300. Speed and Gravity are
            // not set here, unlike the other animations.
            currMedal.SlowSpeedY = Mathf.Sin(deltaAngle) * 300f;

            medal.SetParentNGUI(spawnPoint);

            yield return new WaitForSeconds(0.08f);
        }
    }

    private IEnumerator PrismsAnimation(int moneyWon)
    {
        GameObject currLevelCreation = transform.parent.gameObject;
        AudioController.Play("Gui_Macro_Scoring_Prism_Lp");
        Vector3 position = transform.position;
        int hardCurrencyStart = GameTools.Player.HardCurrency;
        int nbRandomMedal = Mathf.Clamp(moneyWon, 0, 100);
        for (int i = 0; i < nbRandomMedal; i++)
        {
            GameObject medal = GameObjectExtension.Instantiate("Macro3/Feedbacks/PrismMacro", position, Quaternion.identity);

            MedalMacro currMedal = medal.GetComponent<MedalMacro>();

            float deltaAngle = Random.Range(0f, Mathf.PI);

            currMedal.DirectionX = Mathf.Cos(deltaAngle) * 300f;

            currMedal.SlowSpeedY = Random.Range(1000, 2000);
            currMedal.Speed = 1000f;
            currMedal.Gravity = true;

            LevelCreation.Instance.HardCurrencyLabel.text = (hardCurrencyStart + i).ToString();

            medal.SetParentNGUI(currLevelCreation);

            yield return new WaitForSeconds(0.08f);
        }

        // The hard currency is credited in one step after the loop, as MedalAnimation does for
        // Money.
        GameTools.Player.HardCurrency += moneyWon;

        AudioController.Stop("Gui_Macro_Scoring_Prism_Lp");
        LevelCreation.Instance.HardCurrencyLabel.text = (hardCurrencyStart + moneyWon).ToString();
    }

    public void SetCardParameter(int itemID, int card_ID, bool isDouble)
    {
        m_cardItemId = itemID;
        m_card_id = card_ID;
        m_cardDouble = isDouble;
    }

    public bool IsDouble()
    {
        return m_cardDouble;
    }

    public void Disapear()
    {
        if (m_cardDouble)
        {
            // Duplicate cards float away and are destroyed instead of flying to the collection.
            StartCoroutine(ToPrismCoroutine());
        }
        else
        {
            StartCoroutine(DisapearCoroutine());
        }
    }

    private IEnumerator ToPrismCoroutine()
    {
        // A random 0.5 to 0.9 s delay staggers several duplicates disappearing together.
        yield return new WaitForSeconds(0.5f + Random.Range(0f, 0.4f));

        // Indicate it's Duplicated
        TweenAlpha.Begin(Visual.gameObject, 0.6f, 0f);

        var tween = TweenPosition.Begin(this.gameObject, 0.8f, this.transform.localPosition + new Vector3(0, 200, 0));
        tween.animationCurve.AddKey(0.7f, 0.9f);

        // Waits past the 0.8 s rise before destroying the object.
        yield return new WaitForSeconds(0.9f);

        Destroy(this.gameObject);
    }

    private IEnumerator DisapearCoroutine()
    {
        yield return new WaitForSeconds(1f);

        AudioController.Play("Gui_Booster_Closing");

        // Without an anchor, the reward is destroyed after the 1 s wait with no flight.
        if (bottomLeftAnchor != null)
        {
            // After reparenting, the button's localPosition below is used as a target in the
            // anchor's space.
            this.transform.parent = bottomLeftAnchor.transform;

            var cbuttonPosition = CollectionButton.transform.localPosition;

            var tween = TweenPosition.Begin(this.gameObject, 0.3f, cbuttonPosition);
            tween.animationCurve.AddKey(0.8f, 0.8f);
        
            TweenAlpha.Begin(Visual.gameObject, 0.3f, 0.5f);

            // Shrinks to 0.64 of unit scale while flying.
            TweenScale.Begin(this.gameObject, 0.3f, Vector3.one * (0.8f * (0.8f)));

            if (m_needCollectionBump)
            {
                yield return new WaitForSeconds(0.2f);

                // Resets the button to its base scale first, so repeated bumps don't add up.
                CollectionButton.transform.localScale = Vector3.one * 0.5429539f;
                var tween_bump = TweenScale.Begin(CollectionButton, 0.2f, Vector3.one * 1.1f * 0.5429539f);
                // Key 1 is replaced by keys at (0.5, 1) and (1, 0), so the button grows to 1.1
                // times and returns to base scale.
                tween_bump.animationCurve.RemoveKey(1);
                tween_bump.animationCurve.AddKey(0.5f, 1f);
                tween_bump.animationCurve.AddKey(1f, 0f);
            }
        }

        Destroy(this.gameObject);
    }
}
