/*
 * Orders Sprite objects by ascending drawLayer, so sorting puts lower layers first and equal
 * layers compare as equal.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteDrawLayerComparer : IComparer<Sprite>
{
    int IComparer<Sprite>.Compare(Sprite a, Sprite b)
    {
        if (a.drawLayer > b.drawLayer)
            return 1;

        if (a.drawLayer < b.drawLayer)
            return -1;

        return 0;
    }
}
