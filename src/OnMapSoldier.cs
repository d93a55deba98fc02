/*
 * Unity component whose CreateUnit picks the unit class from Type: Circular gives an
 * OnMapSoldierCircularUnit, any other value a TrackersUnit.
 */
using UnityEngine;

class OnMapSoldier : UnitMonoBehaviour
{
	public OnMapType Type; 
	public int SpawnDistanceMax =  150;
	public string SpawnFormationName = "Release/Rel_Triangle_3_vide";
	
	public enum OnMapType
	{
		Trackers,
		Circular,
	}
	
	protected override Unit CreateUnit()
    {
		if(Type == OnMapType.Circular)
			return new OnMapSoldierCircularUnit();
		else
        	return new TrackersUnit();
    }
}
