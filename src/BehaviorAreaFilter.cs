/// <summary>
/// Filters the squads a behaviour node looks at by team.
/// </summary>
public static class BehaviorAreaFilter
{
	/// <summary>
	/// Team numbers as squads store them (Squad.Team, SoldiersManager.GetSquads(team)); the player's
	/// squads are team 0.
	/// </summary>
	public static class EntityTeam
	{
		public const int Player = 0;
	}
}
