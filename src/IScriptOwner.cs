/// <summary>
/// An object a script runs for (a squad, a trigger, a button); nodes such as ActivateOwnerAction
/// switch it on or pause it through this interface.
/// </summary>
public interface IScriptOwner
{
	bool Enabled { get; set; }

	bool Paused { get; set; }
}
