/*
 * Displays a unit's life bar and a 240-second match countdown, and ends the match when time runs
 * out. SetUnitToDisplay shows the gauge and tints the timer background. For bosses it builds a
 * name from translated part names and an upgrade count, then slides the gauge in from 200 units
 * above. It also starts UpdateCount on NetworkWrapper's object. When the countdown reaches zero
 * and movement input is allowed, TimerExplode runs on CommonLoader: it spawns an explosion effect,
 * fades on-screen soldiers of squad group 0, hits bosses or flags other squads to die, and calls
 * GameOver. Update scales the foreground bar to the current life fraction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeGauge : MonoBehaviour
{
    public static LifeGauge Instance;

    public GameObject       VisualRoot;

    public UISprite         ForeGround;
    public UISprite         Background;
    public UILabel          Label;
    public UILabel          LabelTimer;
    public UISprite         BackgroundTimer;

    float                   m_timeStart;

    Unit                    m_unit;

    #region Unity
    void                    Awake()
    {
        m_unit = null;
        Instance = this;
    }

    void                    OnDestroy()
    {
        Instance = null;
    }
    #endregion

    #region Public
    public void             SetUnitToDisplay(Unit unit)
    {
        // Each call resets the start time and starts another UpdateCount alongside any already
        // running.
        m_timeStart = Time.time;
        // The coroutine is owned by NetworkWrapper's object, so it keeps running while this gauge
        // exists and stops only with that object.
        NetworkWrapper.Instance.StartCoroutine(UpdateCount());
        m_unit = unit;
        ForeGround.gameObject.SetActive(true);
        Background.gameObject.SetActive(true);
        Label.gameObject.SetActive(true);
        LabelTimer.gameObject.SetActive(true);
        BackgroundTimer.gameObject.SetActive(true);
        VisualRoot.SetActive(true);

        if (LevelAttack.PlayerToAttack != null)
            BackgroundTimer.color = LevelAttack.PlayerToAttack.Color;
        else
            BackgroundTimer.color = GameTools.EnemyColor;

        var             boss = unit as BossGeneric;

        if (boss != null)
        {
            // This counts which of the three upgrade slots (long cannon, cannon 0, cannon 1) hold
            // an item, giving 0 to 3.
            int         upgradeCount = 0;

            if (boss.BossMonoBehavior.UpgradeLongCannon != UpgradeItem.None)
                upgradeCount++;
            if (boss.BossMonoBehavior.UpgradeCannon0 != UpgradeItem.None)
                upgradeCount++;
            if (boss.BossMonoBehavior.UpgradeCannon1 != UpgradeItem.None)
                upgradeCount++;

            string  legs = string.Empty;
            string  cannon0 = string.Empty;
            string  cannon1 = string.Empty;
            string  longCannon = string.Empty;

            // A missing part leaves its empty string, which is still passed to the translation
            // lookup.
            if (boss.BossMonoBehavior.Legs != null)
                legs = boss.BossMonoBehavior.Legs.Name;
            if (boss.BossMonoBehavior.Cannons[0] != null)
                cannon0 = boss.BossMonoBehavior.Cannons[0].Name;
            if (boss.BossMonoBehavior.Cannons[1] != null)
                cannon1 = boss.BossMonoBehavior.Cannons[1].Name;
            if (boss.BossMonoBehavior.LongCannon != null)
                longCannon = boss.BossMonoBehavior.LongCannon.Name;

            // This value is already a translation, and the format call below translates it a
            // second time.
            string          middleString = TranslationBase.Instance.GetTranslationFor("Boss_name_4");

            // The parts are placed as legs, middle word, long cannon, the two cannons joined
            // between dashes, then the "Boss_initiale_6" text followed by the upgrade count; for
            // example A, of, B, C, D, X and 2 give "A of B -CD- X2".
            Label.text = string.Format("{0} {5} {1} -{2}{3}- {6}{4}", TranslationBase.Instance.GetTranslationFor(legs), TranslationBase.Instance.GetTranslationFor(longCannon), 
                TranslationBase.Instance.GetTranslationFor(cannon0), TranslationBase.Instance.GetTranslationFor(cannon1), upgradeCount, TranslationBase.Instance.GetTranslationFor(middleString), TranslationBase.Instance.GetTranslationFor("Boss_initiale_6"));
        }

        Vector3             localPos = transform.localPosition;

        // The gauge jumps 200 units up and tweens back to its original local position over 0.2 s.
        transform.localPosition = localPos + new Vector3(0, 200, 0);
        TweenPosition.Begin(gameObject, 0.2f, localPos);
    }
    #endregion

    #region Privates
    IEnumerator             UpdateCount()
    {
        while (enabled)
        {
            yield return new WaitForSeconds(0.1f);
            // While the game is not in the Playing state, the label stops updating, but the
            // elapsed time still counts from m_timeStart, so paused time is included.
            if (ClassicGameplay.Instance != null && ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing)
                continue;
            if (ClassicGameplay.Instance == null)
                yield break;
            // Remaining time is 240 minus the whole seconds elapsed: after 75.6 s this is 165 s,
            // shown as 02:45. After 240 s the TimeSpan goes negative, and the clamps below bring
            // it to zero.
            var         timerValue = new System.TimeSpan(0, 0, 0, 240 - (int)(Time.time - m_timeStart));
            int         minutes = timerValue.Minutes;
            int         seconds = timerValue.Seconds;
            // In the last ten seconds the label is scaled by 1.6 and its outline turns red; these
            // changes are never reverted here.
            if (minutes == 0 && seconds < 10)
            {
                LabelTimer.transform.localScale = Vector3.one * 1.6f;
                LabelTimer.effectColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            }
            if (minutes < 0)
                minutes = 0;
            if (seconds < 0)
                seconds = 0;
            LabelTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            // The loop ends at 00:00; for example, at 241 s elapsed the seconds are -1, clamped to
            // 0 with minutes 0.
            if (minutes == 0 && seconds == 0)
                break;
        }
        // The explosion waits until gameplay input allows movement, checking every 0.1 s.
        while (UI.Instance.InputsGameplay.CanMove == false)
            yield return new WaitForSeconds(0.1f);
        CommonLoader.Instance.StartCoroutine(TimerExplode());
    }

    IEnumerator             TimerExplode()
    {
        yield return new WaitForSeconds(1.7f);
        // A ray from the screen centre is intersected with the ground plane y = 0. The point 1
        // unit above that hit is projected into the UI camera to place the explosion.
        Ray                 raycast = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        Plane               P = new Plane(Vector3.up, 0);
        float               distance;
        P.Raycast(raycast, out distance);
        GameObject          explode = GameObjectExtension.Instantiate("Feedbacks/ColorWarBonusMercExplosion", Vector3.zero, Quaternion.identity);
        // The explosion's ColoredArea child is tinted with the enemy color.
        explode.transform.FindChild("ColoredArea").GetComponent<UITexture>().color = GameTools.EnemyColor;
        GenericTool.SetParentNGUI(explode, UI.Instance.CameraUI.gameObject);
        Vector3             viewport = Camera.main.WorldToViewportPoint(raycast.GetPoint(distance) + new Vector3(0, 1, 0));
        explode.transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(viewport);
        GenericTool.SetZLocal(explode.transform, 0);

        // The 2 s fade runs in parallel while this coroutine waits 1.7 s, so the kills land just
        // before the fade completes.
        CommonLoader.Instance.StartCoroutine(AlphaSoldiers());

        yield return new WaitForSeconds(1.7f);
        foreach(var eachSquad in SoldiersManager.Instance.GetSquads(0))
        {
            Vector3         screenPosSquad = Camera.main.WorldToViewportPoint(eachSquad.CenterOfMass);
            // Only squads whose centre lies within -0.2 to 1.2 of the viewport on both axes are
            // affected, meaning the screen plus a 20% margin; the fade coroutines use the same
            // test.
            if ((screenPosSquad.x <= -0.2f || screenPosSquad.x >= 1.2f || screenPosSquad.y >= 1.2f || screenPosSquad.y <= -0.2f))
                continue;
            // A boss takes 1000 damage; other squads stop shooting and are marked to be killed.
            if (eachSquad.FirstUnit is Boss)
                eachSquad.FirstUnit.Hit(1000);
            else
            {
                eachSquad.DisableShoot = true;
                eachSquad.KillSquad = true;
            }
        }

        ClassicGameplay.Instance.SetMedalsAndPrisonners(false);

        // The game is ended one second after the kills and after medals and prisoners are set with
        // false.
        yield return new WaitForSeconds(1.0f);
        ClassicGameplay.Instance.GameOver();
    }

    IEnumerator             AlphaSoldiers()
    {
        float               timer = 2.0f;
        float               totalTimer = timer;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // The ratio falls from 1 to 0 over 2 s; after 0.5 s it is 1.5 / 2 = 0.75. Soldier
            // sprites become black with that alpha, while flags keep their color and change only
            // alpha.
            float           ratio = Mathf.Clamp01(timer / totalTimer);
            foreach(var currentSquad in SoldiersManager.Instance.GetSquads(0))
            {
                Vector3     screenPosSquad = Camera.main.WorldToViewportPoint(currentSquad.CenterOfMass);
                if ((screenPosSquad.x <= -0.2f || screenPosSquad.x >= 1.2f || screenPosSquad.y >= 1.2f || screenPosSquad.y <= -0.2f))
                    continue;
                foreach (var eachUnit in currentSquad.Units)
                {
                    if (eachUnit is Soldier)
                    {
                        Soldier  soldier = (Soldier)eachUnit;
                        var     sprite = soldier.Sprite;
                        sprite.SetColor(new Color(0, 0, 0, ratio));
                        if (eachUnit.Flag != null)
                        {
                            var flagSprite = eachUnit.Flag.GetComponent<exSprite>();
                            flagSprite.color = new Color(flagSprite.color.r, flagSprite.color.g, flagSprite.color.b, ratio);
                        }
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator             AlphaSoldiersBack()
    {
        // This runs the same fade as AlphaSoldiers over 0.3 s instead of 2 s, with alpha also
        // running from 1 down to 0.
        float               timer = 0.3f;
        float               totalTimer = timer;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            float           ratio = Mathf.Clamp01(timer / totalTimer);
            foreach (var currentSquad in SoldiersManager.Instance.GetSquads(0))
            {
                Vector3     screenPosSquad = Camera.main.WorldToViewportPoint(currentSquad.CenterOfMass);
                if ((screenPosSquad.x <= -0.2f || screenPosSquad.x >= 1.2f || screenPosSquad.y >= 1.2f || screenPosSquad.y <= -0.2f))
                    continue;
                foreach (var eachUnit in currentSquad.Units)
                {
                    if (eachUnit is Soldier)
                    {
                        Soldier soldier = (Soldier)eachUnit;
                        var     sprite = soldier.Sprite;
                        sprite.SetColor(new Color(0, 0, 0, ratio));
                        if (eachUnit.Flag != null)
                        {
                            var flagSprite = eachUnit.Flag.GetComponent<exSprite>();
                            flagSprite.color = new Color(flagSprite.color.r, flagSprite.color.g, flagSprite.color.b, ratio);
                        }
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion


	#region Mono.
	void                    Update()
    {
        if (m_unit != null)
        {
            float           life = m_unit.Life;
            // This is the fraction of initial life left; 30 of 120 gives an x scale of 0.25, and
            // only the x axis is changed.
            float           scale = life / m_unit.InitialLife;
            ForeGround.transform.localScale = new Vector3(scale, ForeGround.transform.localScale.y, ForeGround.transform.localScale.z);
        }
    }
    #endregion
}
