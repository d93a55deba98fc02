/*
 * A zone that reacts to squads whose SquadCollider enters its trigger collider. Enter and exit
 * events keep a list of squads. Each Update rebuilds the list of live units, from player squads or
 * from all squads when AcceptEnemies is true, that stand within 2 units of this collider on the
 * Triggerable layer. Subclasses with ManualExecute read those units from m_unitsInTrigger;
 * otherwise the first matching unit runs Execute, which disables the trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerBehavior : MonoBehaviour, IScriptOwner
{
    public bool Enabled = true;
    bool IScriptOwner.Enabled
    {
        get
        {
            return this.Enabled;
        }
        set
        {
            this.Enabled = value;
        }
    }

    public bool Paused
    {
        get;
        set;
    }

    public bool Resume
    {
        get;
        set;
    }

    private bool m_enabled = false;
    private List<Squad> m_squadsInTrigger = null;
    protected List<Unit> m_unitsInTrigger;

    protected virtual bool AcceptEnemies
    {
        get
        {
            return false;
        }
    }

    protected virtual bool ManualExecute
    {
        get
        {
            return false;
        }
    }

    private void Awake()
    {
        // Hides any renderer on the zone so that only its collider has an effect.
        if (this.renderer != null)
        {
            this.renderer.enabled = false;
        }

        this.m_squadsInTrigger = new List<Squad>();
        this.m_unitsInTrigger  = new List<Unit>();
    }

    private void OnTriggerEnter(Collider other)
    {
        SquadCollider collider = other.GetComponent<SquadCollider>();
        if (collider == null)
        {
            return;
        }
        m_squadsInTrigger.Add(collider.Squad);
    }

    private void OnTriggerExit(Collider other)
    {
        SquadCollider collider = other.GetComponent<SquadCollider>();
        if (collider == null)
        {
            return;
        }
        m_squadsInTrigger.Remove(collider.Squad);
    }

    protected void Update()
    {
        if (!this.Enabled)
        {
            return;
        }
     
        // Rebuilt every frame, so units that die, leave or belong to departed squads drop out
        // without separate bookkeeping.
        this.m_unitsInTrigger.Clear();
        for (int i = 0; i < this.m_squadsInTrigger.Count; ++i)
        {
            Squad squad = this.m_squadsInTrigger[i];
            if (!this.AcceptEnemies && squad.Team != TeamInformations.TeamPlayer)
            {
                continue;
            }
            
            for (int j = 0; j < squad.Units.Count; ++j)
            {
                Unit unit = squad.Units[j];
                 
                if(unit.IsDead)
                {
                    continue;
                }
                
                int layerMask = 1 << LayerMask.NameToLayer("Triggerable");
                // A 2-unit sphere around each unit finds the zone even when the unit's centre is
                // just outside it; only colliders on the Triggerable layer are tested.
                Collider[] hits = Physics.OverlapSphere(unit.Position, 2.0f, layerMask);
                foreach (Collider hit in hits)
                {
                    if (hit == this.collider)
                    {
                        if (!this.ManualExecute)
                        {
                            Execute();
                            return;
                        }

                        this.m_unitsInTrigger.Add(unit);
                    }
                }
            }
        }
    }
    
    protected void Execute()
    {
        ScriptBehavior scriptBehavior = this.GetComponent<ScriptBehavior>();
        if (scriptBehavior != null)
        {
            scriptBehavior.Execute(this);
        }

        // Also calls any ExecuteTrigger method on this GameObject's components; a missing receiver
        // is not an error.
        this.gameObject.SendMessage("ExecuteTrigger", SendMessageOptions.DontRequireReceiver);

        if (!this.ManualExecute)
        {
            this.Enabled = false;
        }
    }
}
