/*
 * Shows the win or loss result screen for the move from the arcade to creation. Awake reads the
 * static Win flag once to pick the texture and mask. It tints the material with the player's and
 * the opponent's colours when each exists, and sets a random tip label with the winner's or
 * opponent's name as a parameter. Update then pulses the timer sprite, and OnDestroy unloads the
 * four textures and clears Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcadeToCreationScene : MonoBehaviour
{
    public static ArcadeToCreationScene Instance;
    /// <summary>
    /// Win must be set before this component wakes, since Awake reads it only once.
    /// </summary>
    public static bool Win;

    public UITexture Texture;
    public Texture2D TextureWin;
    public Texture2D TextureLost;

    public Texture2D MaskWin;
    public Texture2D MaskLost;

    public UILabel Label;

    public UIWidget[] ObjectsToReload;

    public UISprite SpriteTimer;

    private void OnDestroy()
    {
        Resources.UnloadAsset(TextureWin);
        Resources.UnloadAsset(TextureLost);
        Resources.UnloadAsset(MaskWin);
        Resources.UnloadAsset(MaskLost);

        Instance = null;
    }

    private void Awake()
    {
        Instance = this;

        Texture2D texture = TextureWin;
        Texture2D mask = MaskWin;
        if (!Win)
        {
            texture = TextureLost;
            mask = MaskLost;
        }

        if (GameTools.Player != null)
        {
            Texture.material.SetColor("_MyColor", GameTools.PlayerColor);
        }
        if (LevelAttack.PlayerToAttack != null)
        {
            Texture.material.SetColor("_TheirColor", LevelAttack.PlayerToAttack.Color);
        }

        Texture.material.SetTexture("_MaskTex", mask);
        Texture.mainTexture = texture;

        // Random.Range with int bounds excludes the upper bound, so d is 0, 1 or 2: a win gives
        // Tip_17 to Tip_19, and a loss gives Tip_20 to Tip_22.
        int d = UnityEngine.Random.Range(0, 3);
        if (Win)
        {
            if (GameTools.Player != null)
            {
                Label.GetComponent<UILabelParameters>().Parameters = new List<string>();
                Label.GetComponent<UILabelParameters>().Parameters.Add(GameTools.Player.Name);
            }
            Label.text = "Tip_" + (17 + d);
        }
        else
        {
            if (LevelAttack.PlayerToAttack != null)
            {
                Label.GetComponent<UILabelParameters>().Parameters = new List<string>();
                Label.GetComponent<UILabelParameters>().Parameters.Add(LevelAttack.PlayerToAttack.Name);
            }
            Label.text = "Tip_" + (20 + d);
        }
    }

    private void Start()
    {
        
    }

    private float m_lastLoadingChange = 0f;
    private int m_currentIndex = 0;
    private void Update()
    {
        // Every 0.1 s of unscaled real time the counter advances, so odd counts set scale 1 and
        // even counts 1.5.
        if (Time.realtimeSinceStartup - m_lastLoadingChange > 0.1f)
        {
            m_lastLoadingChange = Time.realtimeSinceStartup;
            m_currentIndex++;
            float ratio = m_currentIndex % 2 == 1 ? 1f : 1.5f;
            SpriteTimer.transform.localScale = Vector3.one * ratio;
        }
    }
}
