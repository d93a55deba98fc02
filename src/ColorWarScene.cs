/*
 * Runs a Unity scene where the player picks one of six color buttons, Color00 to Color05, and
 * exposes itself to other scripts through the static Instance. Start reads stats and waits a
 * second. On tutorial step 12 it runs the scripted tutorial; otherwise it enables the button
 * colliders and may open a tutorial prefab. SearchPlayers fetches random opponents and pulls their
 * levels toward the local player's, then a coroutine hosted on NetworkWrapper waits for the
 * buttons and fills them in. OpenColorWarRewardPanel runs a timed sequence of victory text, an
 * optional best-player title, the results panel and then the reward roulette, and Back fades out
 * to CreationMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class ColorWarScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this scene wakes and after it is
    /// destroyed.
    /// </summary>
    public static ColorWarScene Instance;

    public GameObject TransitionHexaParent;
    public GameObject ContainerColorWar;
    public GameObject PrefabTutorial;
    public GameObject PrefabRewardPanel;
    public List<ColorWarReward> Rewards;

    public UILabel LabelVictoryColorWar;

    /// <summary>
    /// Chooses which extra title the reward sequence shows after the victory text; None skips that
    /// step.
    /// </summary>
    public enum BestPlayer
    {
        None = 0,
        BestAttacker = 1,
        BestDefender = 2,
        BestScorer = 3,
        BestPlayer = 4,
        Marshal = 5,
    }

    public BestPlayer BestPlayerState;

    /// <summary>
    /// Only valid after LoadHandRoot has loaded TutoMacroText and waited its second; ShowTuto uses
    /// it after that.
    /// </summary>
    private TutoMacroTextDrawer m_textDrawer;
    private GameObject m_handRoot;

	private void OnDestroy()
	{
		Instance = null;
	}

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (BackButtonHelper.IsBackDown(false))
        {
            this.Back();
            return;
        }
    }

    private IEnumerator Start()
    {
        ColorwarInfoPanel.ReadStats();
        yield return new WaitForSeconds(1);
        var Root_ColorWar = GameObject.Find("Root_ColorWar");
        // StartCoroutine does not wait here, so the Root_ColorWar cleanup below runs at once on
        // step 12. On other steps the colliders are enabled and the GDC tutorial check runs two
        // seconds later, before the cleanup.
        if (GameTools.Player.TutorialStep == 12)
        {
            StartCoroutine(ShowTuto());
        }
        else
        {
            this.ActiveColliders();
            yield return new WaitForSeconds(2f);
            this.CheckAutoTuto();
        }
        // Found before the waits; the whole object is destroyed through its UIRoot, so it must
        // carry one.
        if (Root_ColorWar != null)
        {
            UIRoot Root_ColorWarScript = Root_ColorWar.GetComponent<UIRoot>();
            Destroy(Root_ColorWarScript.gameObject);
        }
    }

    private void CheckAutoTuto()
    {
        bool NeedGDCTutorial = GameTools.Player.NeedGDCTutorial();
        if (NeedGDCTutorial)
        {
            // The TutoGDC flag is sent with no callback before the tutorial opens, whether or not
            // the player finishes it.
            NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "TutoGDC", 1, null);
            this.ShowTutorial();
        }
    }

    /// <summary>
    /// stopIndex and count go to the panel unchanged. Without a best-player title, the sequence
    /// takes about 15.1 s after the button is found (2.6 + 12.5); with a title it takes about 19.2
    /// s.
    /// </summary>
    public void OpenColorWarRewardPanel(int stopIndex, int count)
    {
        this.StartCoroutine(this.ProcessOpenColorWarRewardPanel(stopIndex, count));
    }

    private IEnumerator ProcessOpenColorWarRewardPanel(int stopIndex, int count)
    {
        // The panel is created at y -100 under ContainerColorWar, with all three alphas at 0 until
        // the end of the sequence.
        GameObject panel = (GameObject)Instantiate(PrefabRewardPanel, Vector3.zero, Quaternion.identity);
        ColorWarRewardPanel rewardPanel = panel.GetComponent<ColorWarRewardPanel>();
        rewardPanel.StopIndex = stopIndex;
        rewardPanel.RewardCount = count;
        GenericTool.SetParentNGUI(panel, this.ContainerColorWar);
        panel.transform.localPosition = new Vector3(0, -100, 0);
        rewardPanel.RootPanel.alpha = 0;
        rewardPanel.TopPanel.alpha = 0;
        rewardPanel.GreySprite.alpha = 0;

        ColorWarPanelButton colorButton = null;
        // Polls every 0.1 s and waits once more after finding the button, and keeps waiting if
        // none ever appears.
        while (colorButton == null)
        {
            colorButton = GameObject.FindObjectOfType<ColorWarPanelButton>();
            yield return new WaitForSeconds(0.1f);
        }
        // Zeroing the alpha before activation lets Grey fade in over 0.3 s instead of appearing at
        // once.
        colorButton.Grey.GetComponent<UISprite>().alpha = 0;
        colorButton.Grey.SetActive(true);

        TweenAlpha.Begin(colorButton.Grey.gameObject, 0.3f, 1);
        yield return new WaitForSeconds(0.1f);
        this.ShowColorVictoryText();
        yield return new WaitForSeconds(0.1f);
        // ShowColorVictoryText left the label disabled; it is enabled only now, bumped in scale,
        // held for two seconds and then faded out.
        ColorWarScene.Instance.LabelVictoryColorWar.enabled = true;
        GenericTool.TweenScaleBump2(ColorWarScene.Instance.LabelVictoryColorWar.gameObject, Vector3.one * 2, 0.3f, default(Vector3), 1.22f);
        yield return new WaitForSeconds(2);

        TweenAlpha vc = TweenAlpha.Begin(ColorWarScene.Instance.LabelVictoryColorWar.gameObject, 0.3f, 0);
        // The fade runs on real time even if the time scale changes.
        vc.ignoreTimeScale = true;
        yield return new WaitForSeconds(0.4f);

        if (this.BestPlayerState != BestPlayer.None)
        {
            // The label is enlarged for the title; each BestPlayer value maps to one text key.
            ColorWarScene.Instance.LabelVictoryColorWar.width = 450;
            ColorWarScene.Instance.LabelVictoryColorWar.height = 100;
            string txt = string.Empty;
            if (this.BestPlayerState == BestPlayer.BestAttacker)
                txt = "GDCR11_1";
            else if (this.BestPlayerState == BestPlayer.BestDefender)
                txt = "GDCR12_1";
            else if (this.BestPlayerState == BestPlayer.BestScorer)
                txt = "GDCR13_1";
            else if (this.BestPlayerState == BestPlayer.BestPlayer)
                txt = "GDCR10_1";
            else if (this.BestPlayerState == BestPlayer.Marshal)
                txt = "GDCR10_2";
            vc = TweenAlpha.Begin(ColorWarScene.Instance.LabelVictoryColorWar.gameObject, 0.3f, 1);
            vc.ignoreTimeScale = true;
            ColorWarScene.Instance.LabelVictoryColorWar.text = txt;
            ColorWarScene.Instance.LabelVictoryColorWar.gameObject.SetActive(true);
            // The text is set while the label is disabled, then shown 0.1 s later with alpha
            // forced to 1, the same pattern as the victory text.
            ColorWarScene.Instance.LabelVictoryColorWar.enabled = false;
            yield return new WaitForSeconds(0.1f);
            ColorWarScene.Instance.LabelVictoryColorWar.alpha = 1f;
            ColorWarScene.Instance.LabelVictoryColorWar.enabled = true;
            GenericTool.TweenScaleBump2(ColorWarScene.Instance.LabelVictoryColorWar.gameObject, Vector3.one * 2, 0.3f, default(Vector3), 1.22f);
            yield return new WaitForSeconds(3);
            vc = TweenAlpha.Begin(ColorWarScene.Instance.LabelVictoryColorWar.gameObject, 0.3f, 0);
            vc.ignoreTimeScale = true;
            yield return new WaitForSeconds(1);
        }

        // Results open without sound and their animation stays off until the toggled panel has had
        // a second to open; then 10 s pass before the reward panel appears.
        FindObjectOfType<ColorWarGlobalInfo>().ShowColorWarResultsnoSound();
        FindObjectOfType<ColorWarResultPanel>().PlayAnimation = false;
        yield return new WaitForSeconds(0.5f);
        colorButton.TooglePanel();
        yield return new WaitForSeconds(1);
        FindObjectOfType<ColorWarResultPanel>().PlayAnimation = true;
        yield return new WaitForSeconds(10);

        TweenAlpha.Begin(rewardPanel.GreySprite.gameObject, 0.3f, 1);
        yield return new WaitForSeconds(0.5f);
        // The scale is halved first so the bump grows the panel from half size back to full.
        panel.gameObject.transform.localScale = panel.gameObject.transform.localScale * .5f;
        TweenAlpha.Begin(rewardPanel.RootPanel.gameObject, 0.1f, 1);
        TweenAlpha.Begin(rewardPanel.TopPanel.gameObject, 0.1f, 1);
        GenericTool.TweenScaleBump2(panel.gameObject, Vector3.one, 0.35f, Vector3.one * .5f, 1.22f);
        yield return new WaitForSeconds(0.5f);
        // Runs only after the panel is visible; it uses the StopIndex and RewardCount set when the
        // panel was created.
        rewardPanel.StartRoulette();
    }

    private void ShowColorVictoryText()
    {
        ColorWarScene.Instance.LabelVictoryColorWar.text = this.GetTextFromVictoriousColor();
        ColorWarScene.Instance.LabelVictoryColorWar.gameObject.SetActive(true);
        ColorWarScene.Instance.LabelVictoryColorWar.enabled = false;
        // Index 0 is read as the winner, so index 5 is sixth place; the Count check guards
        // rankings with fewer than six entries.
        if (ColorwarContainer.PreviousRanking.Count > 5 && ColorwarContainer.PreviousRanking[5] == GameTools.Player.ColorID)
        {
            SuccesManager.Instance.AddVarData("AP033", 1, true);
        }
    }

    /// <summary>
    /// Maps the winning color ID to a text key. An empty ranking gives 0, and 0 or any ID outside 0
    /// to 5 gives GDCR20; for example, a ranking starting with 2 gives GDCR17.
    /// </summary>
    private string GetTextFromVictoriousColor()
    {
        int victoriousColor = 0;
        if (ColorwarContainer.PreviousRanking.Count > 0)
        {
            victoriousColor = ColorwarContainer.PreviousRanking[0];
        }
        if (victoriousColor == 0)
        {
            return "GDCR20";
        }
        if (victoriousColor == 1)
        {
            return "GDCR19";
        }
        if (victoriousColor == 2)
        {
            return "GDCR17";
        }
        if (victoriousColor == 3)
        {
            return "GDCR18";
        }
        if (victoriousColor == 4)
        {
            return "GDCR21";
        }
        if (victoriousColor == 5)
        {
            return "GDCR22";
        }
        return "GDCR20";
    }

    private void ActiveColliders()
    {
        // Expects all six Color0 objects to exist, because each one is fetched with no null check.
        for (int i = 0; i < 6; i++)
        {
            BoxCollider[] boxes = GameObject.Find("Color0" + i).GetComponents<BoxCollider>();
            foreach (BoxCollider box in boxes)
            {
                box.enabled = true;
            }
        }
        Resources.UnloadUnusedAssets();
    }

    private IEnumerator ShowTuto()
    {
		// Waiting for LoadHandRoot makes sure m_textDrawer exists before PauseTuto is called.
		yield return StartCoroutine(LoadHandRoot());

        m_textDrawer.PauseTuto("Tuto_53", new string[0]);

        // The colliders are enabled while the text is paused, and the hand root is destroyed once
        // the drawer unpauses.
        ActiveColliders();

        while (m_textDrawer.IsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Destroy(m_handRoot);
    }

	private IEnumerator LoadHandRoot()
	{
		// Waits a fixed second instead of waiting for the load to finish, then expects
		// HandRootMacro to be present.
		Application.LoadLevelAdditive("TutoMacroText");
		yield return new WaitForSeconds(1f);
		m_handRoot = GameObject.Find("HandRootMacro");
		m_textDrawer = new TutoMacroTextDrawer(m_handRoot);
	}

    public void Back()
    {
        // Disabling the BackToCreation collider blocks a second click on it while the fade runs.
        if (GameObject.Find("BackToCreation") != null)
        {
            GameObject.Find("BackToCreation").collider.enabled = false;
        }
        AudioController.Play("Gui_Click_Gen");
        // The one-second fade matches the one-second wait in BackToCreationMap before the level
        // loads.
        CameraFade.StartAlphaFade(Color.black, false, 1F, 0.0F, null);
        StartCoroutine(this.BackToCreationMap());
    }

    private IEnumerator BackToCreationMap()
    {
        yield return new WaitForSeconds(1);
        LevelCreation.ShowFade = true;
        LoadingScreen.LoadLevel("CreationMap");
    }

    public static void SearchPlayers()
    {
        // ReceivePlayer is the callback; the player's own color ID is passed with the request.
        NetworkWrapper.Instance.GetRandomPlayers(new Action<HttpServiceJSONCall.ConnectionState, JSONNode>(ReceivePlayer), GameTools.Player.ColorID);
    }

    private static void ReceivePlayer(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        // On an error or a null node the buttons stay unfilled, and nothing is retried.
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error || node == null)
        {
            return;
        }
        // Keyed by ColorID, so two list entries with the same ColorID make Add throw.
        Dictionary<int, NetworkPlayer> players = new Dictionary<int, NetworkPlayer>(6);
        for (int i = 0; i < node["list"].Count; i++)
        {
            NetworkPlayer player = new NetworkPlayer(node["list"][i]);
            players.Add(player.ColorID, player);
        }
        if (GameTools.Player != null)
        {
            // Keeps each opponent within 15 levels of the player; with the player at 20, an
            // opponent at 40 becomes 35 and one at 3 becomes 5.
            foreach (NetworkPlayer opponent in players.Values)
            {
                if (opponent.Level - GameTools.Player.Level > 15)
                {
                    opponent.Level = GameTools.Player.Level + 15;
                }
                else if (opponent.Level - GameTools.Player.Level < -15)
                {
                    opponent.Level = GameTools.Player.Level - 15;
                }
            }

            #region Opponents boosting
            // Below level 6, the first three opponents in enumeration order drop to one level
            // under the player, never below 1; player level 4 gives them 3.
            if (GameTools.Player.Level < 6)
            {
                int index = 0;
                foreach (NetworkPlayer opponent in players.Values)
                {
                    if (index < 3)
                    {
                        opponent.Level = Math.Max(1, GameTools.Player.Level - 1);
                    }
                    ++index;
                }
            }
            else if (GameTools.Player.Level < 12 && !CanPlayAgainstWeakOpponent(players))
            {
                // From level 6 to 11, if no opponent is below the player, the lowest-Elo one is
                // set one level under; player 8 gets an opponent at 7.
                NetworkPlayer lowestEloOpp = GetLowestEloOpponent(players);
                if (lowestEloOpp != null)
                {
                    lowestEloOpp.Level = Math.Max(1, GameTools.Player.Level - 1);
                }
            }
            #endregion
        }

        // The receiving coroutine waits for Color00, so it is hosted on NetworkWrapper rather than
        // on a scene object.
        NetworkWrapper.Instance.StartCoroutine(ReceivePlayersEnumerator(players));
    }

    /// <summary>
    /// Returns true if any opponent is below the player's level, and false for an empty set.
    /// </summary>
    private static bool CanPlayAgainstWeakOpponent(Dictionary<int, NetworkPlayer> players)
    {
        foreach (NetworkPlayer opp in players.Values)
        {
            if (opp.Level < GameTools.Player.Level)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first opponent with the strictly lowest Elo, or null if the set is empty.
    /// </summary>
    private static NetworkPlayer GetLowestEloOpponent(Dictionary<int, NetworkPlayer> opponents)
    {
        int lowestElo = Int32.MaxValue;
        NetworkPlayer lowestEloOpponent = null;
        foreach (NetworkPlayer opponent in opponents.Values)
        {
            if (opponent.Elo < lowestElo)
            {
                lowestElo = opponent.Elo;
                lowestEloOpponent = opponent;
            }
        }

        return lowestEloOpponent;
    }

    private static IEnumerator ReceivePlayersEnumerator(Dictionary<int, NetworkPlayer> players)
    {
        // Polls every 0.1 s, and checks only Color00 before looking up all six buttons.
        while (GameObject.Find("Color00") == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        NetworkPlayer Player;
        for (int i = 0; i < 6; i++)
        {
            // A color with no received player keeps its button unchanged.
            if (!players.TryGetValue(i, out Player))
            {
                continue;
            }
            GameObject Button = GameObject.Find("Color0" + i);
            ColorWarButton sc = Button.GetComponent<ColorWarButton>();
            if (GameTools.Player.TutorialStep == 12)
            {
                sc.NameLabel.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                sc.NameLabel.transform.parent.gameObject.SetActive(true);
            }
            sc.Player = Player;
            sc.NameLabel.enabled = true;
            sc.EloLabel.enabled = true;
            sc.LevelLabel.enabled = true;
            // Names are shown exactly as received, with localisation turned off on the label.
            sc.NameLabel.LocalisationAvailable = false;
            sc.NameLabel.text = Player.Name;
            sc.EloLabel.text = Player.Elo.ToString();
            sc.LevelLabel.text = "lvl : " + Player.Level.ToString();
            sc.Initialize();
        }
    }

    public void ShowTutorial()
    {
        // The prefab is created at the origin without a parent, then bumped in scale.
        GameObject Tutorial = (GameObject)Instantiate(this.PrefabTutorial, Vector3.zero, Quaternion.identity);
        GenericTool.TweenScaleBump(Tutorial, Vector3.one, 0.25f, 1.2f, 0.94f);
    }
}
