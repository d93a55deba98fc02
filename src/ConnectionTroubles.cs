/*
 * Holds a static handle to the connection-trouble popup, lets callers change its label, and cycles
 * its picture through Textures every 0.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class ConnectionTroubles : MonoBehaviour
{
	public static ConnectionTroubles Instance;

	public GameObject ButtonYes;
	public GameObject ButtonNo;

	public UITexture PictureConnection;
	public Texture[] Textures;
	public UILabel Label;

	public bool AutoDestroy = true;

	void OnDestroy()
	{
		// Clears the handle so callers cannot reach a destroyed popup.
		Instance = null;
	}

	void Awake()
	{
		Instance = this;
	}

	public void ChangeLabel(string txt)
	{
		Label.text = txt;
	}

	IEnumerator Start()
	{
		int i = 0;

		while(true)
		{
			// The modulo wraps the frame index around the texture list.
			PictureConnection.mainTexture = Textures[i % Textures.Length];
			
			yield return new WaitForSeconds(0.3f);
			
			++i;
		}
	}
}
