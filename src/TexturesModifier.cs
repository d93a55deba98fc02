using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recolours the team textures with the players' colours, and the add-on textures (such as the
/// chosen mercenary's) named by SetAddonProperty. The work takes a frame; IsDone is false until
/// it is finished. Scenes that use it hold one (or instantiate its prefab); it is kept in
/// Instance from Awake.
/// </summary>
public class TexturesModifier : MonoBehaviour
{
    public static TexturesModifier Instance;

    private static readonly Dictionary<string, string> s_addonProperties = new Dictionary<string, string>();

    /// <summary>
    /// Player colour the textures were last made with.
    /// </summary>
    public Color PlayerColor;
    /// <summary>
    /// Enemy colour the textures were last made with.
    /// </summary>
    public Color EnemyColor;
    /// <summary>
    /// Add-on texture names the textures were last made with, by add-on.
    /// </summary>
    public readonly Dictionary<string, string> AddonTextures = new Dictionary<string, string>();

    private int m_pendingComputations;

    /// <summary>
    /// No recolouring is waiting or running (also true when there is no modifier).
    /// </summary>
    public static bool IsDone
    {
        get
        {
            return Instance == null || Instance.m_pendingComputations == 0;
        }
    }

    /// <summary>
    /// Sets the texture of an add-on (e.g. "Mercenary") and recolours it.
    /// </summary>
    public static void SetAddonProperty(string addon, string textureName)
    {
        s_addonProperties[addon] = textureName;
        if (Instance != null)
        {
            Instance.ComputeModificationAfterLoading();
        }
    }

    /// <summary>
    /// Makes the textures again with the current colours and add-ons; IsDone turns false until
    /// that is done.
    /// </summary>
    public void ComputeModificationAfterLoading()
    {
        ++m_pendingComputations;
        StartCoroutine(Compute());
    }

    private IEnumerator Compute()
    {
        // The textures are made at the end of the frame, when every script has set its colours.
        yield return new WaitForEndOfFrame();
        PlayerColor = GameTools.PlayerColor;
        EnemyColor = GameTools.EnemyColor;
        AddonTextures.Clear();
        foreach (KeyValuePair<string, string> addon in s_addonProperties)
        {
            AddonTextures[addon.Key] = addon.Value;
        }
        --m_pendingComputations;
    }

    /// <summary>
    /// The first textures are pending from the moment the modifier is there.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        ++m_pendingComputations;
    }

    private void Start()
    {
        StartCoroutine(Compute());
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
