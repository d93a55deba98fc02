/*
 * Anti-air smoke cloud launched by a MercenaryHeliminator. Start spawns an animated puff parented
 * to each reference point, plus a batched Smoke sprite and a shadow for each. Each Update ages the
 * smokes and drops expired ones, and drifts the cloud toward its flying target while slowing.
 * Inside the effect window it damages the first eligible HeliPigment unit a smoke touches, then
 * asks the owner to dissipate. After CloudDuration it removes its sprites, tells the owner and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmokeAntiFlyer : MonoBehaviour 
{
	public Transform[] ReferencePositions;
    public TweenPosition HeightAnimation;
    [HideInInspector]
	public MercenaryHeliminator Owner;
    [HideInInspector]
	public FlyingUnit Target;
    [HideInInspector]
	public  Vector3 InitialDirection;
    [HideInInspector]
	public MercenaryHeliminatorInfos Infos;
    [HideInInspector]
    public SpriteBatchInfos SpriteBatchInfos;
    public List<ShadowBehavior> Shadows;

    float m_lifeTime;
    float m_speed;

    List<Smoke> m_smokes = new List<Smoke>();

	void Start()
	{
        int count = 0;
        foreach (var pos in ReferencePositions)
        {
            ++count;

			var smoke = GameObjectExtension.Instantiate("Mercenaries/AntiFlyerSmoke",pos.position, Quaternion.identity);
			var animComponent = smoke.transform.GetChild(0).GetComponent<SpriteAnimable>();
			var currentAnim = animComponent.Animations[0];
			// Odd and even puffs swing in opposite directions, with the amplitude scaled by 0.6 to
			// 1.4.
			currentAnim.AnimableParts[0].Angle.Amplitude *= Random.Range(0.6f, 1.4f) * (count % 2 == 0 ? 1 : -1);
            currentAnim.AnimDuration = Infos.CloudDuration;
			smoke.transform.parent = pos;
			// Integer Random.Range returns -1 or 0 on each axis, so each puff sits at one of four
			// spots 0.63 apart.
			smoke.transform.localPosition = 0.63f * new Vector3(Random.Range(-1, 1), 0, Random.Range(-1, 1));
			smoke.transform.localScale = 0.05f * Vector3.one;
            // The batched smoke starts 2 along x and 10 back along z from its reference point, at
            // size 5, and takes the puff's animator, which is then disabled.
            AddSmoke(pos,pos.position+new Vector3(2, 0, -10), 5,Infos.CloudDuration,animComponent);
            // Update pairs Shadows[i] with m_smokes[i] by index, so the order of these two appends
            // matters.
            Shadows.Add(smoke.GetComponentInChildren<ShadowBehavior>());
            animComponent.enabled = false;
        }

        m_speed = 7;
        m_lifeTime = 0;

	}

	void Update()
    {
        int i;
        
        // The loop runs backwards so that RemoveAt does not skip the next smoke.
        for(i = m_smokes.Count - 1; i >= 0; i--)
        {
            Smoke smoke = m_smokes[i];
            Shadows[i].SetLifeTime(smoke.GetLifeTimePercent());
            if (!smoke.UpdateInternal())
            {
                Shadows[i].SetLifeTime(1);
                SpriteBatchInfos.SpriteBatch.RemoveSprite(smoke.Sprite);
                m_smokes.RemoveAt(i);
            }
        }

        if (Target != null)
        {
            m_speed -= Time.deltaTime;
            // Speed drops by 1 per second from 7 and is kept at zero or above, so the drift stops
            // after 7 seconds.
            m_speed = Mathf.Clamp(m_speed,0, m_speed);
            var newDir = (Target.Position - transform.position);
            int ratio = 10;
            // The heading blends nine parts old direction with one part raw target offset, then
            // normalizes. The offset itself is not normalized, so a far target pulls harder than a
            // near one.
            InitialDirection = ((InitialDirection * (ratio - 1) + newDir) / ratio).normalized;
            transform.position += Time.deltaTime * m_speed * InitialDirection * Infos.CloudDistanceRange;
        }

        // Damage applies only strictly between EffectDelay and CloudEffectDuration seconds into
        // the cloud's life.
        if(m_lifeTime < Infos.CloudEffectDuration && m_lifeTime > Infos.EffectDelay)
        {
            foreach(var heliPigment in HeliPigment.Units)
            {
                // With OncePerWave, units already attacked this wave are skipped.
                if (heliPigment.IsDead || (Infos.OncePerWave && heliPigment.WaveAttacked))
                    continue;;
                foreach(var smoke in m_smokes)
                {
                    if(smoke.CheckHelicopterTrigger(heliPigment.ShellParent.position, Mathf.Pow(Infos.CloudEffectRange, 2), Infos.CloudEffectRange))
                    {
                        // Clearing Target stops the drift. The return ends this Update before the
                        // lifetime advances, so at most one unit is hit per frame.
                        Target = null;
                        if (Infos.OncePerWave && !heliPigment.WaveAttacked)
                            heliPigment.AttackWave();
                        heliPigment.Hit(Infos.DamagePerSmokeShoot);
                        var effect = GameObjectExtension.Instantiate("Mercenaries/AntiFlyerSmoke", heliPigment.Position - UnityEngine.Camera.main.transform.forward * 2, Quaternion.identity);
                        effect.transform.parent = heliPigment.ShellParent;
                        effect.transform.localPosition = Vector3.zero;
                        Owner.DissipateSmokes();
                        return;
                    }
                }
            }
        }
        m_lifeTime += Time.deltaTime;
        // Past CloudDuration every remaining sprite leaves the shared batch before the owner drops
        // this cloud.
        if (m_lifeTime > Infos.CloudDuration)
        {
            for (i = m_smokes.Count -1; i >= 0; i--)
            {
                SpriteBatchInfos.SpriteBatch.RemoveSprite(m_smokes[i].Sprite);
            }
            if(Owner != null)
                Owner.CleanSmoke(this);
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Run through StartCoroutine, this dissipates the smokes after delay seconds.
    /// </summary>
    public IEnumerator DissipateCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
        Dissipate();
    }

    public void Dissipate()
    {
        foreach(var smoke in m_smokes)
		{
            smoke.SmoothedDissipate();
		}
	}

    public void RiseSmoke()
    {
        if(HeightAnimation != null)
        {
            StartCoroutine(Rise());
        }
    }

    /// <summary>
    /// The height tween is enabled one second after RiseSmoke is called.
    /// </summary>
    private IEnumerator Rise()
    {
        yield return new WaitForSeconds(1);       
        HeightAnimation.enabled = true;
    }


	public void AddSmoke(Transform followed, Vector3 position, float size = 8, float duration = 1, SpriteAnimable anim = null, float speed = 1)
	{
        var smoke = new Smoke(followed, duration, anim, speed);
        smoke.Size = size;
        // A square sprite of Size by Size is added to the shared batch, and the batch bounds are
        // recomputed after each addition.
        smoke.Sprite = SpriteBatchInfos.AddSprite(smoke.Size, smoke.Size, "Shoot_0008_0001", position);
        SpriteBatchInfos.SpriteBatch.UpdateBounds();
        m_smokes.Add(smoke);
	}
}
