using UnityEngine;

/// <summary>
/// Base of the procedural animations a unit plays from its Animations lists. Update waits out
/// WaitOffset first, then hands every frame to UpdateInternal; the unit drops the animation as soon
/// as Update returns false.
/// </summary>
public abstract class UnitAnimation
{
    private readonly string m_name;

    /// <summary>
    /// Seconds still to wait before the animation starts; counts down in Update.
    /// </summary>
    public float WaitOffset;

    protected bool m_disposed;

    private bool m_hasRestScale;
    private Vector3 m_restScale;

    protected UnitAnimation(string name, float waitOffset)
    {
        m_name = name;
        WaitOffset = waitOffset;
    }

    public string Name
    {
        get { return m_name; }
    }

    /// <summary>
    /// Returns false once the animation is over.
    /// </summary>
    public bool Update(Unit unit, float deltaTime)
    {
        if (WaitOffset > 0f)
        {
            WaitOffset -= deltaTime;
            if (WaitOffset > 0f)
            {
                return true;
            }
            // The part of the frame left after the wait already counts for the animation.
            deltaTime = -WaitOffset;
            WaitOffset = 0f;
        }
        return UpdateInternal(unit, deltaTime);
    }

    protected abstract bool UpdateInternal(Unit unit, float deltaTime);

    /// <summary>
    /// Applies the current state to another unit without advancing time, for an animation shared
    /// by several units (power-ups). Returns false once the animation is over.
    /// </summary>
    public virtual bool ApplyEffect(Unit unit)
    {
        return !m_disposed;
    }

    /// <summary>
    /// Ends the animation early; subclasses release what they hold. Returns true.
    /// </summary>
    public virtual bool Dispose()
    {
        m_disposed = true;
        return true;
    }

    /// <summary>
    /// The batched sprite a unit is drawn with, or null for units drawn by their own meshes.
    /// </summary>
    protected static Sprite GetSprite(Unit unit)
    {
        Soldier soldier = unit as Soldier;
        if (soldier != null)
        {
            return soldier.Sprite;
        }
        Turtle turtle = unit as Turtle;
        if (turtle != null)
        {
            return turtle.Sprite;
        }
        return null;
    }

    /// <summary>
    /// Sets the added colour of every mesh of a vehicle unit, keeping each one's alpha.
    /// </summary>
    protected static void SetAddColor(Unit unit, Color color)
    {
        if (unit.GameObject == null)
        {
            return;
        }
        foreach (MeshRenderer meshRenderer in unit.GameObject.GetComponentsInChildren<MeshRenderer>())
        {
            Color current = meshRenderer.material.GetColor("_AddColor");
            meshRenderer.material.SetColor("_AddColor", new Color(color.r, color.g, color.b, current.a));
        }
    }

    /// <summary>
    /// Draws the unit addX wider and addY taller than its size (world units): its batched sprite
    /// when it has one, otherwise its object, scaled against the size it had on the first call.
    /// </summary>
    protected void SetVisualSize(Unit unit, float addX, float addY)
    {
        Sprite sprite = GetSprite(unit);
        if (sprite != null)
        {
            sprite.SetSizeXY(unit.UnitSizeX + addX, unit.UnitSizeY + addY);
            return;
        }
        if (unit.GameObject == null)
        {
            return;
        }
        Transform transform = unit.GameObject.transform;
        if (!m_hasRestScale)
        {
            m_restScale = transform.localScale;
            m_hasRestScale = true;
        }
        float scaleX = 1f + addX / unit.UnitDefaultSizeX;
        float scaleY = 1f + addY / unit.UnitDefaultSizeY;
        transform.localScale = new Vector3(m_restScale.x * scaleX, m_restScale.y * scaleY, m_restScale.z * scaleX);
    }
}
