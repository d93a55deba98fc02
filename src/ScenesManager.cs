/*
 * Loads a scene by name after storing in static LastScene either the currently loaded scene or a
 * name the caller gives.
 */
using UnityEngine;
class ScenesManager
{
	public static string LastScene;
	
	public static void LoadMicroLevel(string levelName)
	{
		LastScene = Application.loadedLevelName;
		Application.LoadLevel(levelName);
	}
	
	public static void LoadMicroLevel(string levelName, string lastScene)
	{
		LastScene = lastScene;
		Application.LoadLevel(levelName);
	}
	
}
