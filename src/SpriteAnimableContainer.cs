/*
 * Advances each SpriteAnimableInternal in SpritesSpriteAnimables once per frame by calling its
 * Update. Their Start, which initializes animations and plays the default, is not called here.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SpriteAnimableContainer : MonoBehaviour
{
    public List<SpriteAnimableInternal> SpritesSpriteAnimables = new List<SpriteAnimableInternal>();

    void Start()
    {
    }

    void Update()
    {
        foreach (SpriteAnimableInternal it in SpritesSpriteAnimables)
        {
            it.Update();
        }
    }
}
