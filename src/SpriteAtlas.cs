using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Names and UV rectangles of the pictures packed in one sprite batch texture. The description is
/// the TextAsset "SpriteAtlases/&lt;batch name&gt;", one "name x y width height" line per picture
/// (UV units). Without a description the atlas is open: each name gets an element covering the
/// whole texture the first time it is asked for.
/// </summary>
public class SpriteAtlas
{
    private readonly List<SpriteElement> m_elements = new List<SpriteElement>();
    private readonly Dictionary<string, int> m_indexes = new Dictionary<string, int>();
    private readonly bool m_open;

    public SpriteAtlas(string batchName)
    {
        TextAsset description = Resources.Load("SpriteAtlases/" + batchName, typeof(TextAsset)) as TextAsset;
        m_open = description == null;
        if (description == null)
        {
            return;
        }

        string[] lines = description.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed.Length == 0 || trimmed.StartsWith("#"))
            {
                continue;
            }
            string[] parts = trimmed.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 5)
            {
                continue;
            }
            Rect uvs = new Rect(Parse(parts[1]), Parse(parts[2]), Parse(parts[3]), Parse(parts[4]));
            Add(parts[0], uvs);
        }
    }

    public List<SpriteElement> Elements
    {
        get { return m_elements; }
    }

    /// <summary>
    /// Index of the named picture, or -1 when a described atlas has no such picture.
    /// </summary>
    public int GetIndexByName(string name)
    {
        int index;
        if (name != null && m_indexes.TryGetValue(name, out index))
        {
            return index;
        }
        if (!m_open || name == null)
        {
            return -1;
        }
        return Add(name, new Rect(0f, 0f, 1f, 1f)).Index;
    }

    public SpriteElement GetElement(string name)
    {
        int index = GetIndexByName(name);
        return index < 0 ? null : m_elements[index];
    }

    private SpriteElement Add(string name, Rect uvs)
    {
        SpriteElement element = new SpriteElement(name, m_elements.Count, uvs);
        m_elements.Add(element);
        m_indexes[name] = element.Index;
        return element;
    }

    private static float Parse(string value)
    {
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}
