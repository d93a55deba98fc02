/// <summary>
/// Pairs a hidden collection entry's identifier with its unlocked flag.
/// </summary>
public class CollectionHiddenObject
{
	public string ID;

	public bool Unlocked;

	public CollectionHiddenObject(string id, bool unlocked)
	{
		this.ID = id;
		this.Unlocked = unlocked;
	}
}
