/*
 * Drives a purely visual shadow sprite. Each UpdateInternal call moves it by Velocity, recomputes
 * its draw layer from the new ground position, spins it about the up axis and raises its alpha by
 * AlphaSpeed per second. It deals no damage and returns false once LifeTime drops below zero.
 */
using UnityEngine;

class ShootShadow
{
    Vector3 m_startPosition;
    public Vector3 Velocity;

    public float Alpha = 0.1f;
    public float AlphaSpeed;

    public GameObject GameObject;
    public Sprite Sprite;
    public float LifeTime;
    public float Rotation;
    public float RotationSpeed;

    public ShootShadow(Vector3 position)
    {
        m_startPosition = position;
    }

    // fonction a appeller a chaque update
    public bool UpdateInternal()
    {
        Vector3 position = Sprite.offset + Velocity * Time.deltaTime;
        Sprite.SetPosition(position);
        Sprite.SetDrawLayer(-(int)(((position.x + position.z) * 1000.0f) + position.x - position.z) + (int)(position.y * 0));
        LifeTime -= Time.deltaTime;

        Rotation += RotationSpeed * Time.deltaTime;
        Sprite.SetRotation(Vector3.up, Rotation);
        // Alpha grows with no upper bound applied here: starting at 0.1 with AlphaSpeed 2, it
        // reaches 1.1 after half a second.
        Alpha += Time.deltaTime * AlphaSpeed;
        Sprite.SetColor(new Color(1.0f, 1.0f, 1.0f, Alpha));

        if (LifeTime < 0.0f)
        {
            return false;
        }

        return true;
    }
}
