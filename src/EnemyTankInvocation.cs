/*
 * Runs an enemy tank bombardment over a 3×3 grid of ground points in front of the camera.
 * LaunchAnimation pauses gameplay, dims the "Grey" overlay and plays the first UIPlayTween. When
 * that tween ends, Dispose fades the overlay and plays the second tween, whose end calls
 * AnimationEnded to resume gameplay and enable Update. Update projects the grid onto the ground
 * once, then shows one line of three warning markers every Delay seconds, and after three lines
 * drops explosions on the same lines in the same order. Each explosion removes its marker and
 * damages units of squad 0 within 10 units, and the object destroys itself after three volleys.
 */
using UnityEngine;
using System.Collections.Generic;


public class EnemyTankInvocation : MonoBehaviour 
{

    

    /// <summary>
    /// Explosion lines fired so far, 0 to 3; it also selects the grid line for the next volley.
    /// </summary>
    private int                                                                     m_bombsLaunched;
    private float                                                                   m_timer;
    /// <summary>
    /// Time since Update became active; it is used only to hold back the first volley until
    /// m_warningDelay has passed.
    /// </summary>
    private float                                                                   m_globalTimer;
    /// <summary>
    /// Warning lines shown so far, 0 to 3. It indexes the grid exactly as m_bombsLaunched does, so
    /// each volley lands on its own warnings.
    /// </summary>
    private int                                                                     m_warningDisplayed;
    private Material                                                                m_explosionMaterial;

    /// <summary>
    /// Viewport points indexed [row, column]: row 0 sits at viewport height 0.7 and row 2 at the
    /// bottom edge.
    /// </summary>
    private Vector3[,]                                                              m_explosionsLocation;
    /// <summary>
    /// Ground points indexed [column, row], the transpose of m_explosionsLocation. An entry stays
    /// Vector3.zero if its ray misses the ground plane.
    /// </summary>
    private Vector3[,]                                                              m_explosionsPositions;
    private bool                                                                    m_listDone;
    private bool                                                                    m_warningDone;
    private bool                                                                    m_update;

    private float                                                                   m_warningDelay              = 2.5f;
    /// <summary>
    /// Warning markers keyed by the exact position they were spawned at, so SpawnExplosion can find
    /// the marker for the same grid point.
    /// </summary>
    private Dictionary<Vector3, GameObject>                                         m_targetsToDelete           = new Dictionary<Vector3, GameObject>();


    private void Start()
    {
        // One material shared by every explosion this instance spawns, tinted with the enemy
        // color; the first explosion supplies its texture.
        m_explosionMaterial = new Material(Shader.Find("ex2D/Alpha Blended (No ZTest)Color"));
        Color lColor = GameTools.EnemyColor;
        m_explosionMaterial.color = lColor;
        lColor.a = 1f;
        transform.localScale = new Vector3(-1f, 1f, 1f);

        m_explosionsPositions = new Vector3[4, 3];
        m_explosionsLocation = new Vector3[3, 3];
        float lTmpCameraSize = GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize;
        // Pulls the top row inward by (size - 5) / 300 and pushes the bottom row outward by (size
        // + 5) / 300. With orthographicSize 5 the top row stays at 0.25 and 0.75, and the bottom
        // row becomes about 0.217 and 0.783.
        float lCorrection = (lTmpCameraSize - 5f) / 300f;
        m_explosionsLocation[0, 0] = new Vector3(0.25f + lCorrection, 0.7f, 90f);
        m_explosionsLocation[0, 1] = new Vector3(0.5f, 0.7f, 90f);
        m_explosionsLocation[0, 2] = new Vector3(0.75f - lCorrection, 0.7f, 90f);
        m_explosionsLocation[1, 0] = new Vector3(0.25f, 0.4f, 90f);
        m_explosionsLocation[1, 1] = new Vector3(0.5f, 0.4f, 90f);
        m_explosionsLocation[1, 2] = new Vector3(0.75f, 0.4f, 90f);
        lCorrection = (lTmpCameraSize + 5f) / 300f;
        m_explosionsLocation[2, 0] = new Vector3(0.25f - lCorrection, 0f, 90f);
        m_explosionsLocation[2, 1] = new Vector3(0.5f, 0f, 90f);
        m_explosionsLocation[2, 2] = new Vector3(0.75f + lCorrection, 0f, 90f);
    }

    
    public void Update()
    {
        // Idle until AnimationEnded sets m_update, that is, until both intro tweens have finished.
        if (!m_update)
          return;
       
        if (!m_listDone)
        {
            // Set first so the projection runs only on the first active frame, which returns
            // without advancing the timers.
            m_listDone = true;

            for (int i = 2; i >= 0; i--)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Casts the viewport point onto the plane y = 0 and stores the hit at [column,
                    // row]; the ViewportToWorldPoint result is dropped when the ray hits.
                    Vector3 lPosition = Camera.main.ViewportToWorldPoint(m_explosionsLocation[j, i]);
                    Ray lTentative = Camera.main.ViewportPointToRay(m_explosionsLocation[j, i]);
                    Plane lPlane = new Plane(Vector3.up, Vector3.zero);

                    float lHitdist = float.MaxValue;
                    if (lPlane.Raycast(lTentative, out lHitdist))
                    {
                        lPosition = lTentative.origin + lTentative.direction * lHitdist;
                        m_explosionsPositions[i, j] = lPosition;
                    }
                }
            }
            return;
        }

        m_timer += Time.deltaTime;
        m_globalTimer += Time.deltaTime;
        // Warnings and volleys share m_timer. Resetting it here stops a volley from firing in the
        // same frame, so all three warning lines come before the first volley.
        if (m_warningDisplayed < 3 && m_timer > PowerUpsManager.Instance.TankInvokationInformationsRef.Delay)
        {
            m_timer = 0f;

            for (int i = 0; i < 3; i++)
            {
                // Orientation picks the sweep. Bottom walks rows down from height 0.7, Top walks
                // up from the bottom edge, Left walks columns from the right, and Right or None
                // walk from the left.
                switch(ClassicGameplay.Instance.Orientation)
                {
                    case GoAction.Direction.Bottom:
    				    SpawnWarning(m_explosionsPositions[i, m_warningDisplayed]);
    				    break;
                    case GoAction.Direction.Top:
                        SpawnWarning(m_explosionsPositions[i, 2 - m_warningDisplayed]);
                        break;
                    case GoAction.Direction.Left:
                        SpawnWarning(m_explosionsPositions[2 - m_warningDisplayed, i]);
                        break;
                    case GoAction.Direction.Right:
                        SpawnWarning(m_explosionsPositions[m_warningDisplayed, i]);//OK
                        break;
    			    case GoAction.Direction.None:
    			        SpawnWarning(m_explosionsPositions[m_warningDisplayed, i]);//OK
                        break;
    			}
            }

            
    		

            m_warningDisplayed++;
        }

        // Holds the first volley until 2.5 s have passed. Warnings keep coming during the wait and
        // m_timer keeps growing.
        if (m_bombsLaunched == 0 && m_globalTimer < m_warningDelay)
            return;

        // With Delay 1 s, warnings appear at about 1, 2 and 3 s and volleys at about 4, 5 and 6 s.
        if (m_bombsLaunched < 3 && m_timer > PowerUpsManager.Instance.TankInvokationInformationsRef.Delay)
        {
            m_timer = 0f;

            for (int i = 0; i < 3; i++)
            {
    			switch(ClassicGameplay.Instance.Orientation)
    			{
    				case GoAction.Direction.Bottom:
    					SpawnExplosion(m_explosionsPositions[i, m_bombsLaunched]);
    				    break;
                    case GoAction.Direction.Top:
                        SpawnExplosion(m_explosionsPositions[i, 2 - m_bombsLaunched]);
                        break;
                    case GoAction.Direction.Left:
                        SpawnExplosion(m_explosionsPositions[2 - m_bombsLaunched, i]);
                        break;
                    case GoAction.Direction.Right:
                        SpawnExplosion(m_explosionsPositions[m_bombsLaunched, i]);//OK
                        break;
    			    case GoAction.Direction.None:
    			        SpawnExplosion(m_explosionsPositions[m_bombsLaunched, i]);//OK
                        break;
    			}
            }
            m_bombsLaunched++;

            BehaviorTree lBehaviorTree = new BehaviorTree();
            CameraShake lCameraShake = new CameraShake(0.3f, 2);
            lBehaviorTree.AddChild(lCameraShake);
            AIManager.Instance.AddBehaviorTree(lBehaviorTree);
        }
        else if (m_bombsLaunched >= 3)
        {
            Destroy(gameObject);
        }
    }

    
    /// <summary>
    /// Called by name from the second tween's onFinished, so renaming it breaks the EventDelegate.
    /// </summary>
    public void AnimationEnded()
    {
        ClassicGameplay.Instance.GameplayPaused = false;
        m_update = true;
    }

    
    /// <summary>
    /// Called by name when the first tween ends. It fades "Grey" out over 0.3 s and chains the
    /// second tween to AnimationEnded. It needs at least two UIPlayTween components on this object,
    /// in this order.
    /// </summary>
    public void Dispose()
    {
        TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0f);
        GetComponents<UIPlayTween>()[1].Play(true);
        GetComponents<UIPlayTween>()[1].onFinished.Add(new EventDelegate(this, "AnimationEnded"));
    }

    
    public void LaunchAnimation()
    {
        TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0.5f);
        GetComponents<UIPlayTween>()[0].Play(true);
        GetComponents<UIPlayTween>()[0].onFinished.Add(new EventDelegate(this, "Dispose"));

        ClassicGameplay.Instance.GameplayPaused = true;
    }



	public void SpawnWarning(Vector3 position)
	{
        GameObject lTmpGameObject = GameObjectExtension.Instantiate("Feedbacks/EnemyTankTarget", position, Quaternion.identity);
        lTmpGameObject.GetComponentInChildren<exSprite>().color = GameTools.EnemyColor;

        // Dictionary.Add throws if this exact position already holds a marker.
        m_targetsToDelete.Add(position, lTmpGameObject);
	}



	public void SpawnExplosion(Vector3 position)
	{
        // The lookup uses exact Vector3 equality, so it only matches a position that was passed to
        // SpawnWarning.
        if (m_targetsToDelete.ContainsKey(position))
        {
            Destroy(m_targetsToDelete[position]);
            m_targetsToDelete.Remove(position);
        }
		AudioController.Play("Misc_Special_Tank_Target_Rnd");

		GameObject lTmpGameObject = GameObjectExtension.Instantiate("Feedbacks/TankExplosion", position, Quaternion.identity);
		
		// Only the first explosion supplies the texture; every later one just receives the shared
		// material.
		if (m_explosionMaterial.mainTexture == null)
		{
		    m_explosionMaterial.mainTexture = lTmpGameObject.transform.Find("Explo").renderer.material.mainTexture;
		}
		lTmpGameObject.transform.Find("Explo").renderer.material = m_explosionMaterial;
        Squad lSquad = SoldiersManager.Instance.GetSquad(0);

        for (int j = 0; j < lSquad.Count; j++)
        {
            Unit lElement = lSquad[j];
            if (lElement == null)
                continue;
            // Uses horizontal distance only. A unit near several points of one line is hit once
            // per explosion.
            float lDist = GenericTool.GetDistanceWithoutY(lElement.Position, position);
            if (lDist < 10f)
            {
                lElement.Hit(PowerUpsManager.Instance.TankInvokationInformationsRef.Damages);
            }
        }
	}


}
