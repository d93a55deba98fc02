/*
 * Holds scene object references for static access: Awake stores the instance, and any instance's
 * OnDestroy clears it.
 */
using UnityEngine;
public class StartCommon : MonoBehaviour
{
	public static StartCommon Instance;
	public GameObject CommonObject;
	public GameObject Camera;
	
	public TexturesModifier TexturesModifier;
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	void Awake()
	{
		Instance = this;
	}
}
