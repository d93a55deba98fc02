// Stand-in for ex2D (2D sprite renderer): exAtlas, a sprite atlas reduced to the names of its elements.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
    /// <summary>The names of the atlas elements, by index.</summary>
    public List<string> elementNames = new List<string>();

    /// <summary>The index of the element with this name, or -1.</summary>
    public int GetIndexByName(string name)
    {
        return elementNames.IndexOf(name);
    }
}
