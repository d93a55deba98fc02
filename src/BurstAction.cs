/*
 * Behaviour-tree step that makes the tree's owner burst. If the owner's renderer is on screen, the
 * static BurstExplosion spawns a pooled burst projectile at the owner and can schedule the owner's
 * destruction. Execute can also be called directly with any MonoBehaviour. Mines behave
 * differently: they skip the geyser animation, stretch fuse and area by global factors or by
 * overrides on the mine field, play a countdown and don't burst on contact.
 */
using SimpleJSON;
using System;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/SquadAction")]
public class BurstAction : BehaviorNode
{	
	public int Damage;
	public int Area;
	public bool DestroyAfterBurst;
	public float BurstDelay;
	public bool IsMine;

    public BurstAction()
    {
    }

    public BurstAction(int damage, int area, bool destroy, bool mine, float delay)
    {
        Damage = damage;
        Area = area;
        DestroyAfterBurst = destroy;
        IsMine = mine;
		BurstDelay = delay;
    }

    public override Vector2 EditorSize
    {
        get { return base.EditorSize * 2; }
    }

    protected override NodeState UpdateInternal()
	{
        // The owner is cast to MonoBehaviour and Execute dereferences it, so the owner has to be
        // one.
        var behavior = BehaviorTree.CurrentTree.Owner as MonoBehaviour;
		return Execute(behavior);
	}
	
	public NodeState Execute(MonoBehaviour behavior)
	{
        // Owners that are not mines play the geyser animation on a child sprite animation when one
        // exists.
        if (behavior.GetComponentInChildren<exSpriteAnimation>() != null && !IsMine)
            behavior.GetComponentInChildren<exSpriteAnimation>().Play("GeyserAnim");

        // If the object has no renderer of its own, a child Renderer is used, and the visibility
        // test below reads whichever was found.
        var renderer = behavior.gameObject.renderer;
        if (renderer == null)
            renderer = behavior.gameObject.GetComponentInChildren<Renderer>();

        // An off-screen owner gets no explosion; with DestroyAfterBurst it is still destroyed
        // after 0.1 s, and the step succeeds in both cases.
        if (renderer.isVisible == false)
		{
            if (DestroyAfterBurst)
				GameObject.Destroy(behavior.gameObject, 0.1f);
			
			return NodeState.Success;
		}
		
		BurstExplosion(behavior, Damage, Area, BurstDelay, IsMine, DestroyAfterBurst);
		
		return NodeState.Success;
	}

	protected override BehaviorNode CopyInternal()
	{
		return new BurstAction(Damage, Area, DestroyAfterBurst, IsMine, BurstDelay);
	}
	
    public static void BurstExplosion(MonoBehaviour behavior, int damage, float area,
        float burstDelay, bool isMine, bool destroyAfterBurst)
    {
        var prefab = Resources.Load("Field/GeyserBurst") as GameObject;
        var go = PoolManager.Spawn(prefab);
        var position = behavior.transform.position;
        // The burst appears offset by (1.3, 0, 1) from the owner and is aimed back at the owner's
        // position.
        go.transform.position = position + new Vector3(1.3f, 0, 1);
        go.SetActive(true);

        var bullet = go.GetComponent<CanonBullet>();
        bullet.Target = behavior.transform.position;
        // While the Invincibility power-up is active, the burst does no damage.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            bullet.Damage = 0;
        }
        else
        {
            bullet.Damage = damage;
        }
        bullet.AreaDamageSqr = area;

        var burstTime = burstDelay;
        if (isMine)
        {
            // For mines, the delay is scaled by the global mine delay factor and the area by the
            // global area factor, unless the owner's MineFieldBehavior forces either value; for
            // example, a ForceBurstTimer of 3 gives a 3 s fuse whatever burstDelay is.
            burstTime = GlobalsVariables.MineBurstDelay * burstDelay;
            float m = GlobalsVariables.MineBurstAreaMultiplicator;

            var mineField = behavior.GetComponent<MineFieldBehavior>();
            if (mineField != null && mineField.ForceBurstTimer != null)
            {
                burstTime = mineField.ForceBurstTimer.Value;
            }

            if (mineField != null && mineField.ForceBurstArea != null)
            {
                m = mineField.ForceBurstArea.Value;
            }

            // The countdown sound plays only when there is a positive fuse.
            if (burstTime > 0)
                AudioController.Play("Fight_Veh_Mine_Countdown");

            bullet.AreaDamageSqr = area * m;
            bullet.burstOnContact = false;
            bullet.SoundToPlay = "Fight_Veh_Mine_Explosion";
        }

        // Lifetime is the fuse plus 0.1 s. For example, a fuse of 2 gives 2.1, which is also when
        // the owner is destroyed below if destroyAfterBurst is set.
        bullet.LifeTime = burstTime + 0.1f;
        bullet.ShakeCam = false;
        bullet.PlaySound = isMine;
        bullet.Velocity = Vector3.zero;
        bullet.Initialize();

        // The spawned burst takes on the owner's macro tile index and land item, so it stays tied
        // to the same macro item.
        if (behavior.GetComponent<MacroItemInformation>() != null)
        {
            MacroItemInformation macroItem = go.GetOrAddComponent<MacroItemInformation>();
            macroItem.MacroTileIndex = behavior.GetComponent<MacroItemInformation>().MacroTileIndex;
            macroItem.LandItem = behavior.GetComponent<MacroItemInformation>().LandItem;
        }

        if (destroyAfterBurst)
            GameObject.Destroy(behavior.gameObject, burstTime + 0.1f);
    }
}
