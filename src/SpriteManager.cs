using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton holding the named sprite batches; each batch is a child object drawing the
/// texture "Sprites/&lt;name&gt;". Also lends itself to plain classes for their coroutines.
/// </summary>
public class SpriteManager : MonoBehaviour
{
    public static SpriteManager Instance;

    private readonly Dictionary<string, SpriteBatchInfos> m_batches = new Dictionary<string, SpriteBatchInfos>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Creates the batch named name, or returns it when it exists already. A layer of -1 keeps the
    /// default layer.
    /// </summary>
    public SpriteBatchInfos CreateSpriteBatch(string name, int layer = -1)
    {
        SpriteBatchInfos infos;
        if (m_batches.TryGetValue(name, out infos) && infos.SpriteBatch != null)
        {
            return infos;
        }

        GameObject batchObject = new GameObject("SpriteBatch_" + name);
        batchObject.transform.parent = transform;
        if (layer >= 0)
        {
            batchObject.layer = layer;
        }
        SpriteBatch batch = batchObject.AddComponent<SpriteBatch>();
        batch.Initialize(Resources.Load("Sprites/" + name, typeof(Texture2D)) as Texture);

        infos = new SpriteBatchInfos(name, batch, new SpriteAtlas(name));
        m_batches[name] = infos;
        return infos;
    }

    /// <summary>
    /// The batch named name, or null when none was created.
    /// </summary>
    public SpriteBatchInfos GetSpriteBatchInfos(string name)
    {
        SpriteBatchInfos infos;
        m_batches.TryGetValue(name, out infos);
        return infos;
    }
}
