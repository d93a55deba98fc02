/*
 * Finds spawn point Transforms by name in the direct children of cached parents, then scene-wide.
 * The cache is built lazily from the "SpawnPoints" object; Clean empties it so the next lookup
 * rebuilds it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameplayHelper {

	private static Transform s_mainSpawnParent = null;
	private static List<Transform> s_spawnParent = new List<Transform>();

	public static Transform GetSpawnPoint(string name){

		if(s_mainSpawnParent == null || s_spawnParent == null || s_spawnParent.Count == 0){

			GameObject spawnParent;
			// Parents added through AddSpawnPointParent before the main parent is found are
			// dropped here.
			s_spawnParent.Clear();

			spawnParent = GameObject.Find("SpawnPoints");
			
			if (spawnParent == null){
				Logger.LogError("no SpawnPoints ?!??!? ", LogLevel.ERROR);
				return null;
			}

			s_mainSpawnParent = spawnParent.transform;
			s_spawnParent.Add(s_mainSpawnParent);

		}

		foreach(Transform spawn in s_spawnParent)
		{

			if(spawn == null){
				continue;
			}

			Transform result = spawn.FindChild(name);

			if(result != null){
				return result;
			}
		}

		return  GameObject.Find(name).transform;
	}

	public static void AddSpawnPointParent(Transform parent){
		s_spawnParent.Add(parent);
	}

	public static void Clean(){
		s_spawnParent.Clear();
		s_mainSpawnParent = null;
	}
}
