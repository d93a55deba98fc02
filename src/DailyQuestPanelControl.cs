/*
 * Fills the three quest containers from the player's DailyQuestManager on activation and, each
 * frame, shows the time left until the end of the server day; the back button closes the panel
 * through CloseButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestPanelControl : MonoBehaviour
{
    public GameObject QuestContainer1, QuestContainer2, QuestContainer3;
    public List<UISprite> SpriteToTint;

    public UILabel RemainingTimeLabel;

    public NewPastilleBehavior Pastille;

    public UIButton CloseButton;

    private bool m_initialised = false;

    public void OnActivation()
    {
        // Needs at least three quests, which DailyQuestManager.Create ensures by padding.
        FillQuestContainer(QuestContainer1, GameTools.Player.DailyQuestManager.DailyQuests[0]);
        FillQuestContainer(QuestContainer2, GameTools.Player.DailyQuestManager.DailyQuests[1]);
        FillQuestContainer(QuestContainer3, GameTools.Player.DailyQuestManager.DailyQuests[2]);
    }

    private void FillQuestContainer(GameObject containerGO, DailyQuest dailyQuest)
    {
        DailyQuestContainer container = containerGO.GetComponent<DailyQuestContainer>();
        container.DailyQuest = dailyQuest;
        container.Initialise();
    }

    public void Update()
    {
        if (GameTools.Player == null)
            return;

        if (BackButtonHelper.IsBackDown())
        {
            CloseButton.OnPress(true);
            return;
        }

        DateTime playerTime = GameTools.Player.ServerTime;
        // Advances the last known server time by the real time elapsed since it was received.
        playerTime += new TimeSpan(0, 0, (int)(Time.realtimeSinceStartup - GameTools.Player.TimeGetServerTime));

        // Time left until midnight, e.g. 22:15:30 shows 01:44:29.
        int hours = Math.Max(0, 23 - playerTime.Hour);
        int minutes = Math.Max(0, 59 - playerTime.Minute);
        int seconds = Math.Max(0, 59 - playerTime.Second);

        RemainingTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        
        if (!m_initialised)
        {
            m_initialised = true; 
        }
    }
}
