/*
 * Behavior-tree node that changes the look of the TileItem on its root owner GameObject to the
 * sprite named TextureName. When the child exSprite has an atlas holding that name, the sprite is
 * swapped. Otherwise the renderer of the tile's Top child is shown only when TextureName is
 * "geyser" and hidden for any other name. The node returns Success on every run.
 */
using UnityEngine;
using System;

[Serializable, CategorizeClass("Macro")]
public class SetTexture : BehaviorNode
{
    public string TextureName;

    public SetTexture()
    {

    }

    public override string TypeName
    {
        get { return "SetTexture"; }
    }

    protected override NodeState UpdateInternal()
    {
        var go = GetRootOwner() as GameObject;
        TileItem tile = go.GetComponent<TileItem>();
        bool fallback = false;
        exSprite sprite = tile.GetComponentInChildren<exSprite>();

        if (sprite != null && sprite.atlas != null)
        {
            // GetIndexByName gives -1 for a missing name, which leads to the fallback.
            int index = sprite.atlas.GetIndexByName(TextureName);
            if (index != -1)
            {
                sprite.SetSprite(sprite.atlas, index, false);
            }
            else
            {
                fallback = true;
            }
        }
        else
        {
            fallback = true;
        }

        if (fallback)
        {
            var child = tile.transform.FindChild("Top").gameObject;
            if (TextureName == "geyser")
            {
                child.renderer.enabled = true;
            }
            else
            {
                child.renderer.enabled = false;
            }
        }

        return NodeState.Success;
    }


    public override void Reset()
    {

    }

    protected override BehaviorNode CopyInternal()
    {
        var result = new SetTexture();
        result.TextureName = TextureName;
        return result;
    }
}
