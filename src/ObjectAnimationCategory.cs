/*
 * A named group of animations; PlayAnimation matches CategoryName against a descriptor's category.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

[System.Serializable]
public class ObjectAnimationCategory
{
    public string CategoryName;
    public List<ObjectAnimation> Animations;
}
