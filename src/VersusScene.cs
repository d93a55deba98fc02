/*
 * Shows the versus loading screen before an attack level. Awake clears the level singletons, picks
 * a background with a colour mask and fills both player panels. Start plays the jingle, picks a
 * tip, adjusts the camera for screens that are not 4:3 and starts a coroutine that loads
 * SceneToLoad after 1.5 seconds. Update pulses the timer sprite, and the UI root survives the
 * scene change.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class VersusScene : MonoBehaviour
{
    /// <summary>
    /// Index into TexturesName for the non-custom background.
    /// </summary>
    public static int VersusToLoad = 0;

    public UITexture LoadingScreen;
    public Camera CameraToResize;
    public Material VersusMaterial;

    public List<String> Tips;
    public UILabel TipsLabel;
    public static String SceneToLoad = "Level_Easy_0";
    public String[] TexturesName;


    /// <summary>
    /// Backgrounds picked at random, one time in four.
    /// </summary>
    public String[] CustomTexturesName;


    public GameObject UIRoot;

    public UISprite SpriteTimer;

    Texture2D m_texture;
    Texture2D m_textureMask;


    public VersusPlayerInfos PlayerInfos;
    public VersusPlayerInfos OpponentInfos;

    void Awake()
    {
        LevelCreation.Instance = null;
        LevelCreation_Menu.Instance = null;
        LevelAttack.Instance = null;
        CameraFade.SetBlackScreen();
        CameraFade.ShowFade(CameraFade.AnimationType.UnFade);

        // Keeps the UI root alive through the async level load, so the loading screen stays up.
        DontDestroyOnLoad(UIRoot);
        // The integer Range(0, 4) returns 0 to 3, giving a custom background a 1-in-4 chance. The
        // mask texture uses the same name under "Mask/".
        bool custom = UnityEngine.Random.Range(0, 4) == 0;
        string textureName = !custom ? TexturesName[VersusToLoad] : CustomTexturesName[UnityEngine.Random.Range(0, CustomTexturesName.Length)];
        m_texture = Resources.Load<Texture2D>(textureName);
        m_textureMask = Resources.Load<Texture2D>("Mask/" + textureName);

        // Player may be null here; the colour chosen without a player is used then.
        Color playerColor = GameTools.PlayerColor;
        // The enemy colour comes from saved preferences, while each panel's sprites use the
        // players' own colours below.
        Color ennemyColor = PlayerPrefsX.GetColor("EnemyColor");
        LoadingScreen.material.SetColor("_MyColor", playerColor);
        LoadingScreen.material.SetColor("_TheirColor", ennemyColor);
        LoadingScreen.material.SetTexture("_MaskTex", m_textureMask);
        LoadingScreen.mainTexture = m_texture;
        LoadingScreen.gameObject.SetActive(true);

        // If either player is null, that panel keeps its default content.
        if (GameTools.Player != null)
        {
            PlayerInfos.LabelLogin.text = GameTools.Player.Name;
            PlayerInfos.LabelLevel.text = "Level " + GameTools.Player.Level.ToString();
            PlayerInfos.LabelDamage.text = PlayerProgression.GetDamage(GameTools.Player.Level).ToString();
            PlayerInfos.LabelLife.text = PlayerProgression.GetLife(GameTools.Player.Level).ToString();
            foreach (var targetLabel in PlayerInfos.SpriteTargetColors)
            {
                targetLabel.color = GameTools.Player.Color;
            }
        }

        if (LevelAttack.PlayerToAttack != null)
        {
            OpponentInfos.LabelLogin.text = LevelAttack.PlayerToAttack.Name;
            OpponentInfos.LabelLevel.text = "Level " + LevelAttack.PlayerToAttack.Level.ToString();
            OpponentInfos.LabelDamage.text = PlayerProgression.GetDamage(LevelAttack.PlayerToAttack.Level).ToString();
            OpponentInfos.LabelLife.text = PlayerProgression.GetLife(LevelAttack.PlayerToAttack.Level).ToString();
            foreach (var targetLabel in OpponentInfos.SpriteTargetColors)
            {
                targetLabel.color = LevelAttack.PlayerToAttack.Color;
            }

        }


    }

    IEnumerator NextScene()
    {
        // The versus screen stays for 1.5 seconds before the level starts loading.
        yield return new WaitForSeconds(1.5f);

        ScenesManager.LastScene = "LevelAttack";
        AsyncOperation test = Application.LoadLevelAsync(SceneToLoad);
        yield return test;
    }
    void Start()
    {
        AudioController.PlayFutur("Mus_Jingle_VS_Screen", 0.1f);

        StartCoroutine(NextScene());
        // Reseeds from real time, so the tip changes between runs. Awake has already used the
        // generator for the background before this reseed.
        UnityEngine.Random.seed = ((int)(Time.realtimeSinceStartup * 10009));

        // Picks a random tip: with 8 tips, a value of 0.6 gives index 4.
        TipsLabel.text = Tips[(int)(UnityEngine.Random.value * Tips.Count)];

        float aspect = (float)Screen.width / (float)Screen.height;
        // On screens that are not 4:3, the orthographic size shrinks by 4:3 divided by the aspect
        // ratio. At 16:9, that gives 1.333 / 1.778 = 0.75.
        if (Math.Abs(aspect - (4f / 3f)) > 0.001f)
        {
            CameraToResize.orthographicSize = (4f / 3f) / aspect;
        }

    }
    float m_lastLoadingChange = 0;
    private int m_currentIndex = 0;

    void Update()
    {
        // Every 0.1 seconds of real time, the timer sprite alternates between scale 1.5 (even
        // count) and 1.0 (odd count). Using real time keeps the pulse independent of timeScale.
        if (Time.realtimeSinceStartup - m_lastLoadingChange > 0.1f)
        {
            m_lastLoadingChange = Time.realtimeSinceStartup;
            m_currentIndex++;
            float testScale = (m_currentIndex % 2) != 1 ? 1.5f : 1.0f;
            SpriteTimer.transform.localScale = Vector3.one * testScale;
        }
    }

}
