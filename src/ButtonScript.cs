/*
 * Runs the ScriptBehavior on the same object with this button as owner when the button executes,
 * then clears Enabled; the IScriptOwner.Enabled property below exposes that same flag.
 */
using UnityEngine;

internal class ButtonScript : TactileWars.Button, IScriptOwner
{
    public bool		Paused { get; set; }

    public bool		Resume { get; set; }

    public override void Execute()
    {
        ScriptBehavior	script	= GetComponent<ScriptBehavior>();
        // Without a ScriptBehavior only an error is logged, and the button is still disabled
        // below.
        if (script == null)
            Logger.LogError("There's no script attached to the trigger " + name);
        else
            script.Execute(this);

        Enabled		= false;
    }

    bool IScriptOwner.Enabled
    {
        get
        {
            return Enabled;
        }
        set
        {
            Enabled	= value;
        }
    }
}
