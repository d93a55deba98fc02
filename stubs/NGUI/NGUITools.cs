// Stand-in for NGUI (UI toolkit): NGUITools, helpers to find components up the hierarchy, switch objects and add widgets.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// The first T on the object or on one of its parents, nearest first; null if none.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    /// <summary>
    /// Whether the object exists and is active in the hierarchy.
    /// </summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    /// <summary>
    /// A new child object with identity local transform, on the parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// One more than the highest widget depth under the object (0 when there is none).
    /// </summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>())
        {
            if (widget.depth > depth)
                depth = widget.depth;
        }
        return depth + 1;
    }

    /// <summary>
    /// A new child object (named after the widget type) holding a new widget of type T drawn
    /// above the widgets already under the parent.
    /// </summary>
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        GameObject child = AddChild(go);
        child.name = typeof(T).Name;
        T widget = child.AddComponent<T>();
        widget.depth = depth;
        return widget;
    }

    /// <summary>
    /// A new sprite widget under the object, showing the named sprite of the atlas.
    /// </summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddWidget<UISprite>(go);
        sprite.name = "Sprite";
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
}
