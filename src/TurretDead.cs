/*
 * Damages team 0 units: DoDamage hits each unit within AreaDamage, measured without height, for
 * 1000. It runs on destroy, on despawn and during each FixedUpdate in which any team 0 unit is
 * within 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretDead : Projectile{

	public Vector3 Target;
	public Vector3 Velocity;
	public int AreaDamage = 1;
	public float LifeTime = 1;

	[System.NonSerialized]
	[HideInInspector]
	public float LifeTimer = float.MaxValue;
	private Vector3 m_startPosition;

	private void Awake(){
	}

	public void ThrowCanon(){
		LifeTimer = LifeTime;
	}

    public void Initialize() {
        m_startPosition = transform.position;

        
        transform.localScale = new Vector3(1, 1,1);

        // Scheduled destruction triggers OnDestroy, so the blast happens when LifeTime ends.
        Destroy(gameObject, LifeTime);

    }

    void OnDespawned(object sender, System.EventArgs e)
    {
        DoDamage();
    }

    void OnDestroy()
    {
        DoDamage();
    }

    private void DoDamage() {
        //explosion!
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0 /*Team id*/);

        foreach(Squad squad in squads) {
            foreach (Unit unit in squad.Units) {
                // Squared distances avoid a square root; with AreaDamage 1, units closer than 1
                // are hit.
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, transform.position) < AreaDamage * AreaDamage) {
                    unit.Hit(1000);
                }
            }

        }

    }
   
    void FixedUpdate()
    {
        if (LifeTimer < 0f)
        {
            // Destroy(this) removes only this component, which also fires OnDestroy.
            Destroy(this);
        }
        LifeTimer -= Time.deltaTime;


        List<Squad> squads = SoldiersManager.Instance.GetSquads(0 /*Team id*/);

        foreach (Squad squad in squads) {
            foreach (Unit unit in squad.Units) {
                // The trigger radius of 5 is compared squared as 25.
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, transform.position) < 5 * 5) {
                    DoDamage();
                }
            }

        }
    }
    
}
