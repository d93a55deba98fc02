/*
 * Owns every live projectile and shadow effect. Four lists hold plain, explosive, special and
 * shadow shots, and each kind is drawn through a sprite batch that Initialize creates or fetches.
 * Each Add method builds a shot, sets its velocity and usually a lifetime of (distance − 1) /
 * speed, registers it and attaches a sprite. Update then advances every list once per frame and
 * removes a shot and its sprite when the shot reports it is finished. Initialize must run before
 * any Add or Update call, since those use the batches it sets and Instance, and Destroy clears
 * them. CheckExplosiveShootPath is a coroutine that spreads path checks for explosive shots over
 * several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class ShootManager
{
    /// <summary>
    /// Plain shots are moved and expired directly by Update; every other kind is advanced through
    /// its own UpdateInternal.
    /// </summary>
    List<Shoot> m_shoots = new List<Shoot>();
    List<ShootExplosive> m_explosiveShoots = new List<ShootExplosive>();
    List<ShootSpecial> m_shootSpecials = new List<ShootSpecial>();
    List<ShootShadow> m_shootShadow = new List<ShootShadow>();

    SpriteBatchInfos m_spriteBatchInfos;

    /// <summary>
    /// Special shots share the existing "Soldiers" batch instead of having one of their own, so
    /// their sprites are drawn with the soldiers.
    /// </summary>
    SpriteBatchInfos m_spriteBatchInfosSpecial;

    SpriteBatchInfos m_spriteBatchInfosShadows;

    public static ShootManager Instance;

    public void Initialize()
    {
        Instance = this;

        m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Shoot");

        m_spriteBatchInfosSpecial = SpriteManager.Instance.GetSpriteBatchInfos("Soldiers");

        m_spriteBatchInfosShadows = SpriteManager.Instance.CreateSpriteBatch("Shadows");
    }

    public void Destroy()
    {
        Instance = null;
        m_spriteBatchInfos = null;
        m_spriteBatchInfosSpecial = null;
        m_spriteBatchInfosShadows = null;
    }

    public void Update()
    {
        // Each list is walked from the end so that RemoveAt does not shift entries that are still
        // to be visited.
        int index = m_shoots.Count - 1;
        while (index >= 0)
        {
            Shoot shoot = m_shoots[index];

            shoot.Sprite.SetPosition(shoot.Sprite.offset + shoot.Velocity * Time.deltaTime);

            shoot.LifeTime -= Time.deltaTime;

            // A plain shot deals its damage only when its lifetime runs out; after that, its
            // sprite and then its entry are removed.
            if (shoot.LifeTime < 0.0f)
            {
                shoot.DoDamage();
                m_spriteBatchInfos.SpriteBatch.RemoveSprite(shoot.Sprite);
                m_shoots.RemoveAt(index);
            }

            index--;
        }

        index = m_explosiveShoots.Count - 1;
        while (index >= 0)
        {
            ShootExplosive shoot = m_explosiveShoots[index];
            // UpdateInternal returns false once the shot has expired or hit a unit, and its sprite
            // is then taken out of the shared "Shoot" batch.
            bool toujoursVrai = shoot.UpdateInternal();

            if (!toujoursVrai)
            {
                m_spriteBatchInfos.SpriteBatch.RemoveSprite(shoot.Sprite);
                m_explosiveShoots.RemoveAt(index);
            }
            index--;
        }

        index = m_shootSpecials.Count - 1;
        while (index >= 0)
        {
            ShootSpecial shoot = m_shootSpecials[index];
            bool toujoursVrai = shoot.UpdateInternal();

            if (!toujoursVrai)
            {
                // Special sprites live in the "Soldiers" batch, so they must be removed from that
                // batch and not from the shot batch.
                m_spriteBatchInfosSpecial.SpriteBatch.RemoveSprite(shoot.Sprite);
                m_shootSpecials.RemoveAt(index);
            }
            index--;
        }

        index = m_shootShadow.Count - 1;
        while (index >= 0)
        {
            ShootShadow shoot = m_shootShadow[index];
            bool toujoursVrai = shoot.UpdateInternal();

            if (!toujoursVrai)
            {
                m_spriteBatchInfosShadows.SpriteBatch.RemoveSprite(shoot.Sprite);
                m_shootShadow.RemoveAt(index);
            }
            index--;
        }
    }

    public void AddShoot(Vector3 position, int team, Unit target, int shootDamage, int shootAreaDamage,
        float distance, Vector3 direction, float speed, int emitterIndex, float size = 1.0f, string overrideName = "")
    {
        AudioController.Play("Fight_Ply_Shoot_Rnd");

        Shoot shoot = new Shoot(position);

        shoot.Velocity = direction * speed;
        // The lifetime is the time needed to cover the distance less one unit: distance 11 at
        // speed 5 gives 2 s. A speed of zero gives a non-finite value under float division.
        shoot.LifeTime = (distance - 1) / speed;
        shoot.Target = target;
        shoot.Damage = shootDamage;
        shoot.AreaDamage = shootAreaDamage;
        shoot.EmitterItemIndex = emitterIndex;

        m_shoots.Add(shoot);

        // Team 0 shots use "shootYellow" and every other team uses "shootRed", unless a non-empty
        // overrideName is given.
        string spriteName = team == 0 ? "shootYellow" : "shootRed";

        if (!string.IsNullOrEmpty(overrideName))
            spriteName = overrideName;

        shoot.Sprite = m_spriteBatchInfos.AddSprite(size, size, spriteName, position);

        // The batch bounds are refreshed after each sprite is added.
        m_spriteBatchInfos.SpriteBatch.UpdateBounds();
    }

    public ShootExplosive AddExplosiveShoot(Vector3 position, int team, float areaDamage, int shootDamage, int shootAreaDamage,
        float distance, Vector3 direction, float speed, int emitterIndex, float size = 1.0f, string overrideName = "", bool disappear = true)
    {
        // The areaDamage argument becomes the hit radius of the explosive shot, and its lifetime
        // follows the same (distance − 1) / speed rule as plain shots.
        ShootExplosive shoot = new ShootExplosive(position, areaDamage, (distance - 1) / speed);

        shoot.Velocity = direction * speed;
        shoot.Speed = speed;
        // direction is not normalized here, so Destination and Velocity both scale with its
        // length; AddSpecialShoot and AddShadow normalize theirs first.
        shoot.Destination = position + direction * distance;
        shoot.Distance = distance;
        shoot.Damage = shootDamage;
        shoot.AreaDamage = shootAreaDamage;
        shoot.EmitterItemIndex = emitterIndex;
        shoot.Disappear = disappear;

        m_explosiveShoots.Add(shoot);

        string spriteName = team == 0 ? "shootYellow" : "shootRed";
        if (!string.IsNullOrEmpty(overrideName))
            spriteName = overrideName;

        shoot.Sprite = m_spriteBatchInfos.AddSprite(size, size, spriteName, position);

        m_spriteBatchInfos.SpriteBatch.UpdateBounds();

        return shoot;
    }

    public ShootSpecial AddSpecialShoot(Vector3 position, string textureName, Unit target, int shootDamage, int shootAreaDamage,
        float distance, Vector3 direction, float speed, int emitterIndex, float size = 1.0f, float areaDamage = 2.0f,
        bool killUnits = false, string overrideName = "")
    {
        // Normalizing makes speed the true units per second, whatever the length of the direction
        // passed in.
        direction.Normalize();

        ShootSpecial shoot = new ShootSpecial(position, areaDamage);
        shoot.Velocity = direction * speed;
        shoot.LifeTime = (distance - 1) / speed;
        shoot.Target = target;
        shoot.Damage = shootDamage;
        shoot.AreaDamage = shootAreaDamage;
        shoot.EmitterItemIndex = emitterIndex;
        shoot.RotationSpeed = 5000.0f;
        // The integer overload of Random.Range excludes its maximum, so the starting angle is a
        // whole number from 0 to 359.
        shoot.Rotation = Random.Range(0, 360);
        shoot.KillUnits = killUnits;

        m_shootSpecials.Add(shoot);

        shoot.Sprite = m_spriteBatchInfosSpecial.AddSprite(size, size, textureName, position);
        shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
        shoot.Sprite.SetRotation(shoot.Rotation);
        shoot.Sprite.SetPosition(position);
        // The draw layer comes from the ground position: x = 1, z = 2 gives −(3000 + 1 − 2) =
        // −2999. The y term is multiplied by zero and adds nothing, so a larger x + z gives a
        // lower layer.
        shoot.Sprite.SetDrawLayer(-(int)(((position.x + position.z) * 1000.0f) + position.x - position.z) + (int)(position.y * 0));
        shoot.Sprite.SetColor(Color.black);

        return shoot;
    }

    public ShootSpecial AddSpecialShootStatic(Vector3 position, string textureName, Unit target, int shootDamage, int shootAreaDamage,
        float lifeTime, float speed, float rotationSpeed, int emitterIndex, float size = 1.0f, float areaDamage = 2.0f,
        bool killUnits = false, string overrideName = "")
    {
        ShootSpecial shoot = new ShootSpecial(position, areaDamage);
        // Static variant: no velocity or distance is assigned, so the lifetime is passed in
        // directly. The rotation speed is the 5000 base scaled by rotationSpeed, so 0.5 gives
        // 2500.
        shoot.LifeTime = lifeTime;
        shoot.Target = target;
        shoot.Damage = shootDamage;
        shoot.AreaDamage = shootAreaDamage;
        shoot.EmitterItemIndex = emitterIndex;
        shoot.RotationSpeed = 5000.0f * rotationSpeed;
        shoot.Rotation = Random.Range(0, 360);
        shoot.KillUnits = killUnits;

        m_shootSpecials.Add(shoot);

        shoot.Sprite = m_spriteBatchInfosSpecial.AddSprite(size, size, textureName, position);
        shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
        shoot.Sprite.SetRotation(shoot.Rotation);
        shoot.Sprite.SetPosition(position);
        shoot.Sprite.SetDrawLayer(-(int)(((position.x + position.z) * 1000.0f) + position.x - position.z) + (int)(position.y * 0));
        shoot.Sprite.SetColor(Color.black);

        return shoot;
    }

    public void AddShadow(Vector3 position, float distance, Vector3 direction, float speed,
        float alphaSpeed = 2.0f, float alphaStart = 0.1f, float size = 3.0f)
    {
        direction.Normalize();

        ShootShadow shoot = new ShootShadow(position);

        shoot.Velocity = direction * speed;
        // The same (distance − 1) / speed lifetime rule as plain shots.
        shoot.LifeTime = (distance - 1) / speed;
        shoot.RotationSpeed = 5000.0f;
        shoot.Rotation = Random.Range(0, 360);
        shoot.AlphaSpeed = alphaSpeed;

        // Every shadow uses the same sprite name and the "Shadows" batch.
        shoot.Sprite = m_spriteBatchInfosShadows.AddSprite(size, size, "Shoot_0006_0001", position);
        // The sprite starts at alphaStart. From its first update on, its colour follows
        // ShootShadow.Alpha instead.
        shoot.Sprite.SetColor(new Color(1.0f, 1.0f, 1.0f, alphaStart));
        shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
        shoot.Sprite.SetRotation(shoot.Rotation);
        shoot.Sprite.SetPosition(position);
        shoot.Sprite.SetDrawLayer(-(int)(((position.x + position.z) * 1000.0f) + position.x - position.z) + (int)(position.y * 0));
        m_shootShadow.Add(shoot);
    }

    public IEnumerator CheckExplosiveShootPath(Vector3 origin)
    {
        // Walks the explosive shots from the last one. The extra i < Count test ends the loop if
        // shots were removed while the coroutine was suspended between frames.
        for (int i = m_explosiveShoots.Count - 1; i >= 0 && i < m_explosiveShoots.Count; i--)
        {
            m_explosiveShoots[i].CheckPathLifeTime(origin);
            // Pauses until the end of the frame after each index divisible by 3: with 7 shots it
            // checks 6, 5, 4 and 3, waits, then checks 2, 1 and 0 and waits again.
            if (i % 3 == 0)
                yield return new WaitForEndOfFrame();
        }
    }
}
