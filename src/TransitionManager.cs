/*
 * Builds a staggered grid of sprite tiles, all spawned from the prefab that Type selects, under
 * Parent, and plays a fade by triggering their tweens in waves. ShowFade branches on the Type
 * field and starts one self-restarting coroutine. Each step of that coroutine picks the tiles that
 * fall inside a growing circle or a rising band, starts their tweens, and restarts itself with a
 * larger shape. m_tilesEnabled is shared by every step and records which tiles have been picked,
 * so each tile is triggered only once. Start must have built the grid before ShowFade runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionManager : MonoBehaviour {
public GameObject Parent;
public CameraFade.AnimationType Type;

public int FadeScreenHeight;
public int FadeScreenWidth;

/// <summary>
/// Maps each animation type to the prefab path that Start instantiates for every tile; Start looks
/// up Type here, so a Type without an entry throws.
/// </summary>
Dictionary<CameraFade.AnimationType, string> m_AnimTypeToString;
GameObject[][] m_tiles;
/// <summary>
/// Parallel to m_tiles; a tile is set true when a fade step picks it, and later steps skip it.
/// </summary>
bool[][] m_tilesEnabled;

public void Start()
{
	// These assignments replace any inspector values, so the grid is always 15 rows by 17 columns.
	FadeScreenHeight = 15;
	FadeScreenWidth = 17;


	m_AnimTypeToString = new Dictionary<CameraFade.AnimationType, string>();
	m_AnimTypeToString.Add(CameraFade.AnimationType.DefaultMicro,"Macro3/Feedbacks/UnFadeFromCenterTile");
	m_AnimTypeToString.Add(CameraFade.AnimationType.LavaMicro,"Macro3/Feedbacks/UnFadeLavaLevel");
	m_AnimTypeToString.Add(CameraFade.AnimationType.RainMicro,"Macro3/Feedbacks/UnFadeRainLevel");
	m_AnimTypeToString.Add(CameraFade.AnimationType.Fade,"Macro3/Feedbacks/FadeTile");
	m_AnimTypeToString.Add(CameraFade.AnimationType.UnFade,"Macro3/Feedbacks/UnFadeTile");
	m_AnimTypeToString.Add(CameraFade.AnimationType.UnFadeMicro,"Macro3/Feedbacks/FadeTile");

	// Columns are 113 units apart and rows are 90.6 apart.
	float screenWidthSize = 113;
	float screenHeightHalfSize = 90.6f;


	int widthPad = -2;
	int heightPad = -2;

	int givenWidthOffset = 26;
	int givenHeightOffset = 0;

	m_tiles = new GameObject[FadeScreenHeight][];
	m_tilesEnabled = new bool[FadeScreenHeight][];

	for (int i = 0; i < FadeScreenHeight; i++) {
		float heightOffset = 0 + givenHeightOffset;
		float baseOffset = 0 + givenWidthOffset;
		// Odd rows shift left by half a column (56.5), which staggers the rows. Row 0, column 0
		// lands at (-200, 181.2), row 1, column 0 at (-256.5, 90.6), and row 14 at y -1087.2.
		if (i % 2 == 1) {
			heightOffset = 0 + givenHeightOffset;
			baseOffset = 0 - screenWidthSize / 2 + givenWidthOffset;
		}
		
		m_tiles[i] = new GameObject[FadeScreenWidth];
		m_tilesEnabled[i] = new bool[FadeScreenWidth];

		for (int j = 0; j < FadeScreenWidth; j++) {
			var hexPos = new Vector3((widthPad + j) * screenWidthSize + baseOffset, (-heightPad - i) * screenHeightHalfSize + heightOffset, 0);
			
			// The tile spawns at the parent's world position, and is then reparented and placed by
			// its local position.
			var hex = GameObjectExtension.Instantiate(m_AnimTypeToString[Type], Parent.transform.position, Quaternion.identity);
			hex.transform.parent = Parent.transform;
			hex.transform.localScale = Vector3.one;
			hex.transform.localPosition = hexPos;
			hex.name = "tile_" + i + "_" + j;
			hex.GetComponent<UISprite>().depth = 15000;
			m_tiles[i][j] = hex;
			m_tilesEnabled[i][j] = false;
		}
	}
}

public void ShowFade(bool fadeIn, CameraFade.AnimationType type, GameObject parent)
{
	if (Type == CameraFade.AnimationType.DefaultMicro)
	{
		// Sweeps a horizontal band upward from y -1200.
		StartCoroutine(LaunchFadeFromCenter(.1f, new Vector3(-200,-1200,0)));
	}
	else if (Type == CameraFade.AnimationType.LavaMicro)
	{
		List<GameObject> neighborsList = new List<GameObject>();
		StartCoroutine(LaunchFadeLavaLevel(.075f, neighborsList,FadeScreenHeight, FadeScreenWidth,new Vector3(-200.5f,-1000.4f,0),3));
	}
	else if (Type == CameraFade.AnimationType.RainMicro)
	{
		StartCoroutine(LaunchFadeRainLevel(.075f,new Vector3 (1400, -800, 0), 3));
	}
}

/// <summary>
/// Waits time seconds, then tweens the tile to position over 10.75 seconds.
/// </summary>
IEnumerator TransformHexPosition(float time, GameObject hexagon, Vector3 position)
{
	yield return new WaitForSeconds(time);

	TweenPosition.Begin(hexagon, 10.75f, position);
}

/// <summary>
/// Unity's bool test on a GameObject skips tiles destroyed during the delay. The tile needs at
/// least four TweenColor components, because indices 1 to 3 are enabled. It then floats 100 units
/// up from wherever it is at that moment.
/// </summary>
IEnumerator ChangeHexColor(float time, GameObject hexagon, Color color)
{
	
	yield return new WaitForSeconds(time);
	if (hexagon ) {
		hexagon.GetComponents<TweenColor> () [1].enabled = true;
		hexagon.GetComponents<TweenColor> () [2].enabled = true;
		hexagon.GetComponents<TweenColor> () [3].enabled = true;
		hexagon.GetComponent<TweenScale> ().enabled = true;
		hexagon.GetComponent<TweenRotation> ().enabled = true;
		hexagon.GetComponent<TweenPosition> ().from = hexagon.transform.localPosition;
		Vector3 to = new Vector3 ();
		to.x = hexagon.transform.localPosition.x;
		to.y = hexagon.transform.localPosition.y + 100;
		hexagon.GetComponent<TweenPosition> ().to = to;
		hexagon.GetComponent<TweenPosition> ().enabled = true;
	}
}

IEnumerator ChangeHexColorRain(float time, GameObject hexagon)
{
	
	yield return new WaitForSeconds(time);
	
	if (hexagon) {
		hexagon.GetComponentsInChildren <TweenScale> () [0].enabled= true;
		hexagon.GetComponentsInChildren <TweenScale> () [1].enabled= true;
		hexagon.GetComponent<TweenRotation> ().enabled = true;
		hexagon.GetComponent<TweenColor> ().enabled = true;	
		hexagon.GetComponent<TweenPosition> ().from = hexagon.transform.localPosition;
		int distX = 2000;
		int distY = 1000;
		Vector3 to = new Vector3 ();
		// Tiles above y 0 or right of x 1150 fly up and right by (2000, 1000); all the others fly
		// down and left.
		if (hexagon.transform.localPosition.y > 0 || hexagon.transform.localPosition.x > 1150) {
			distX*=-1;
			distY*=-1;
		}
		to.x = hexagon.transform.localPosition.x - distX;
		to.y = hexagon.transform.localPosition.y - distY;
		hexagon.GetComponent<TweenPosition> ().to = to;
		hexagon.GetComponent<TweenPosition> ().enabled = true;
	}
}

/// <summary>
/// Compares squared distances, which avoids a square root and ignores z. The int radius squared
/// stays small for radii up to about 2000.
/// </summary>
bool Colliding(Vector3 point,Vector3 circle, int radius)    
{
  float dist_squared = ((circle.x - point.x) * (circle.x - point.x)) + ((circle.y - point.y) * (circle.y - point.y));
  if(dist_squared <= (radius * radius))
    return true;
  return false;
}

/// <summary>
/// The rectangle has rect as its bottom-left corner and is 4000 wide and 50 tall.
/// </summary>
bool AABBCollision(Vector3 point, Vector3 rect)
{
  if(rect.x <= point.x && rect.x + 4000 >= point.x && rect.y <= point.y && rect.y + 50 >= point.y)
    return true;
  return false;
}

IEnumerator LaunchFadeLavaLevel(float time,List<GameObject> neighborsList, int fadeScreenheigth, int fadeScreenWidth,Vector3 circle, int radius)
{
	// Each step waits a third of time; with .075 that is 0.025 s.
	yield return new WaitForSeconds (time / 3);
	
	neighborsList = new List<GameObject> ();
	for (int i = 0; i < FadeScreenHeight; i++) {
		for (int j = 0; j < FadeScreenWidth; j++) {
			if (!m_tiles[i][j].GetComponent<TweenScale>().enabled && !m_tilesEnabled[i][j] && Colliding(m_tiles[i][j].transform.localPosition,circle,radius))
			{
				neighborsList.Add(m_tiles[i][j]);
				m_tilesEnabled[i][j] = true;
			}
		}
	}
	foreach (GameObject hex in neighborsList)
	{
		// Each picked tile starts its tweens 0.1 s after this step.
		StartCoroutine(ChangeHexColor(0.1f, hex, new Color(88, 57, 37)));
	}
	
	// The radius grows 3, 33, ... 2013, which gives 68 steps in all; the step at radius 2013 does
	// not restart.
	if (radius < 2000) {
		StartCoroutine(LaunchFadeLavaLevel(time,neighborsList,FadeScreenHeight, FadeScreenWidth, circle, radius + 30));
	}
}

//Recursive method that does the fade animation
IEnumerator LaunchFadeFromCenter(float time, Vector3 rect)
{
	yield return new WaitForSeconds (time/4);
	
	var neighborsList = new List<GameObject> ();
	for (int i = 0; i < FadeScreenHeight; i++)
	{
		for (int j = 0; j < FadeScreenWidth; j++)
		{
			if (AABBCollision(m_tiles[i][j].transform.localPosition, rect)
				&& !m_tiles[i][j].GetComponent<TweenScale>().enabled && !m_tilesEnabled[i][j])
			{
				neighborsList.Add(m_tiles[i][j]);
				m_tilesEnabled[i][j] = true;
			}
		}
	}
	foreach (GameObject hex in neighborsList)
	{
		hex.GetComponent<TweenScale>().enabled = true;
		hex.GetComponent<TweenRotation>().enabled = true;
		hex.GetComponent<TweenColor>().enabled = true;
	}
	
	// The band climbs 30 per step from -1200 and stops after it reaches y 120, so there are 45
	// steps.
	if (rect.y < 100) {
		rect.y +=30;
		StartCoroutine(LaunchFadeFromCenter(time, rect));
	}
}

//Recursive method that does the fade animation
IEnumerator LaunchFadeRainLevel(float time, Vector3 circle, int radius)
{
	yield return new WaitForSeconds (time / 4);
	
	var neighborsList = new List<GameObject> ();
	for (int i = 0; i < FadeScreenHeight; i++) {
		for (int j = 0; j < FadeScreenWidth; j++) {
			if (Colliding(m_tiles[i][j].transform.localPosition, circle, radius)
				&& !m_tiles[i][j].GetComponent<TweenScale>().enabled && !m_tilesEnabled[i][j])
			{
				neighborsList.Add(m_tiles[i][j]);
				m_tilesEnabled[i][j] = true;
			}
		}
	}
	foreach (GameObject hex in neighborsList)
	{
		StartCoroutine(ChangeHexColorRain(0.1f, hex));
	}
	
	// The rain circle is centred at (1400, -800) and grows by 30 per step, the same as the lava
	// circle.
	if (radius < 2000) {
		StartCoroutine(LaunchFadeRainLevel(time,circle,radius + 30));
	}
}

}
