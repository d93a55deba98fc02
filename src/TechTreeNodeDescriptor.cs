/*
 * Holds references to description and gift widgets; SetDescription writes the given text and title
 * into two labels.
 */
using System;
using UnityEngine;

using TechTreeSpace;

public class TechTreeNodeDescriptor : MonoBehaviour
{
    public UILabel DescLabel;
    public UILabel DescTile;
    public UILabel GiftCount;
    public GameObject GiftSprite;
    public GameObject NoGiftSprite;

    public void SetDescription(String desc, String Title)
    {
        DescLabel.text = desc;
        DescTile.text = Title;
    }
}
