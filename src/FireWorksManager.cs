/*
 * Runs a firework particle system drawn through one sprite batch. Play starts the ThrowFireworks
 * coroutine on SpriteManager, and every particle is made by AddShoot, which returns null once Stop
 * has cleared the batch. Update moves, fades and expires particles each frame. Rockets (type 0)
 * drop up to three trail particles (type 1), and when their life runs out they burst into one
 * flash (type 2) and a ring of sparks (type 3).
 */
using System.Collections.Generic;
using UnityEngine;

public partial class FireWorksManager
{
    public static FireWorksManager Instance;

    private SpriteBatchInfos m_spriteBatchInfos;
    private List<Particle> m_particles = new List<Particle>();
    private bool m_canThrowFireworks = true;

    public void Initialize()
    {
        Instance = this;
        m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Fireworks", -1);
    }

    public void Update()
    {
        // Runs backwards so RemoveAt(i) shifts no unvisited entry; particles that AddShoot appends
        // during the loop are first updated next frame.
        for (int i = m_particles.Count - 1; i >= 0; i--)
        {
            Particle particle = m_particles[i];
            particle.Velocity += particle.Acceleration * Time.deltaTime;
            if (particle.Sprite != null)
                particle.Sprite.SetPosition(particle.Sprite.offset + particle.Velocity * Time.deltaTime, false);

            particle.LifeTime -= Time.deltaTime;

            // Rockets use an alpha equal to their remaining life, while trails and sparks use four
            // times it, so they drop below 1 only in their last quarter second (0.1 s left gives
            // 0.4).
            if (particle.Type == 0)
                particle.Sprite.SetColor(new Color(0f, 0f, 0f, particle.LifeTime));
            else if (particle.Type == 3)
                particle.Sprite.SetColor(new Color(0f, 0f, 0f, particle.LifeTime * 4f));
            else if (particle.Type == 1 && particle.Sprite != null)
                particle.Sprite.SetColor(new Color(0f, 0f, 0f, particle.LifeTime * 4f));

            particle.StepTimer -= Time.deltaTime;

            if (particle.Type == 0)
            {
                if (particle.StepTimer < 0f)
                {
                    // The first trail particle comes 0.25–0.35 s after the rocket is made, then
                    // one every 0.15–0.2 s, three at most.
                    if (particle.Step == 0)
                    {
                        particle.Step = 1;
                        particle.StepTimer = Random.Range(0.15f, 0.2f);
                        AddShoot(particle.Sprite.offset, Vector3.up, -5f, 0f, 0.5f, 1f, 1);
                    }
                    else if (particle.Step == 1)
                    {
                        particle.Step = 2;
                        particle.StepTimer = Random.Range(0.15f, 0.2f);
                        AddShoot(particle.Sprite.offset, Vector3.up, -5f, 0f, 0.5f, 1f, 1);
                    }
                    else if (particle.Step == 2)
                    {
                        particle.Step = 3;
                        particle.StepTimer = Random.Range(0.15f, 0.2f);
                        AddShoot(particle.Sprite.offset, Vector3.up, -5f, 0f, 0.5f, 1f, 1);
                    }
                }

                if (particle.LifeTime < 0f)
                {
                    Particle flash = AddShoot(particle.Sprite.offset + new Vector3(-0.5f, 1f, 0.5f), Vector3.up, -0.25f, 0f, 0.25f, 2f, 2);
                    if (flash == null)
                        continue;

                    flash.Sprite.SetDrawLayer(100000);

                    // Integer Random.Range excludes its max, so a burst has 100 to 129 sparks with
                    // speed 20 to 29 and size 2 to 5.
                    int sparkCount = Random.Range(100, 130);
                    for (int j = 0; j < sparkCount; j++)
                    {
                        float angle = Random.Range(0f, Mathf.PI * 2f);
                        Vector3 direction = Camera.main.transform.up * Mathf.Sin(angle) + Camera.main.transform.right * Mathf.Cos(angle);
                        direction.Normalize();

                        Particle spark = AddShoot(particle.Sprite.offset, direction, Random.Range(20, 30), Random.Range(-20, -30),
                            Random.Range(0.6f, 0.9f), Random.Range(2, 6), 3);
                        if (spark == null)
                            continue;

                        // Rotation is the angle minus 90 degrees, so a spark moving along camera
                        // up (angle π/2) gets no rotation.
                        spark.Sprite.SetRotation((angle - Mathf.PI / 2f) * Mathf.Rad2Deg);
                    }
                }
            }

            if (particle.Type == 2)
            {
                // Over its 0.25 s the flash grows from size 2 to 8.25 and turns from grey to
                // white, its alpha rising to 0.5 at the midpoint and falling back to 0.
                float size = 2f + (0.25f - particle.LifeTime) * 25f;
                if (particle.Sprite != null)
                    particle.Sprite.SetSizeXY(size, size);

                float progress = 1f - 4f * particle.LifeTime;
                if (particle.Sprite != null)
                    particle.Sprite.SetColor(new Color(progress, progress, progress, Mathf.Sin(progress * Mathf.PI) * 0.5f));
            }

            // If Stop has nulled the batch, only the list entry is removed.
            if (particle.LifeTime < 0f)
            {
                if (m_spriteBatchInfos != null && particle != null)
                    m_spriteBatchInfos.SpriteBatch.RemoveSprite(particle.Sprite);

                m_particles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Adds the particle to the list before its sprite exists. Types 2 and 3 get their own textures
    /// and any other type gets the rocket texture, and every call, sparks included, plays the shot
    /// sound.
    /// </summary>
    private Particle AddShoot(Vector3 position, Vector3 direction, float speed, float acceleration, float lifeTime, float size, int type = 0)
    {
        if (m_spriteBatchInfos == null)
            return null;

        AudioController.Play("Misc_Fireworks_Shot_Rnd");

        Particle particle = new Particle(position);
        particle.Velocity = direction * speed;
        particle.Acceleration = direction * acceleration;
        particle.LifeTime = lifeTime;
        particle.StartFade = 0.5f;
        particle.StepTimer = Random.Range(0.25f, 0.35f);
        particle.Type = type;
        m_particles.Add(particle);

        if (type == 2)
            particle.Sprite = m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0002", position);
        else if (type == 3)
            particle.Sprite = m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0003", position);
        else
            particle.Sprite = m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0001", position);

        m_spriteBatchInfos.SpriteBatch.UpdateBounds();
        return particle;
    }

    public void Play()
    {
        m_canThrowFireworks = true;
        SpriteManager.Instance.StartCoroutine(ThrowFireworks());
    }

    /// <summary>
    /// Clears Instance and the batch, so later AddShoot calls return null; particles already in the
    /// list are not removed here.
    /// </summary>
    public void Stop()
    {
        SpriteManager.Instance.StopCoroutine("ThrowFireworks");
        m_canThrowFireworks = false;
        Instance = null;
        m_spriteBatchInfos = null;
    }
}

internal class Particle
{
    public Vector3 Velocity;
    public Vector3 Acceleration;
    public Sprite Sprite;
    public float LifeTime;
    public float StartFade;
    public int Type;
    public int Step;
    public float StepTimer;

    private Vector3 m_startPosition;

    public Particle(Vector3 position)
    {
        m_startPosition = position;
    }
}
