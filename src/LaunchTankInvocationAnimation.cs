/*
 * Runs the player's tank bombardment: three volleys of three explosions over a 3×3 grid of ground
 * points, each damaging nearby enemies. LaunchAnimation pauses gameplay, dims the "Grey" overlay
 * and plays the first UIPlayTween. When that tween ends, ApplyEffects runs and then Dispose, which
 * fades the overlay and plays the second tween; AnimationEnded resumes gameplay at the end of that
 * tween. Update needs both m_update and m_effectsApplied. It projects the grid onto the ground
 * once, hits one boss before the first volley, then fires a line every Delay seconds and destroys
 * the object after the third.
 */
using UnityEngine;
using System.Collections.Generic;


public class LaunchTankInvocationAnimation : MonoBehaviour 
{

    public GameObject                               TankInvocation;
    public UISprite                                 Ground;
    private int                                     m_bombsLaunched;
    private float                                   m_timer;
    private int                                     m_nbr;
    private Material                                m_explosionMaterial;
    /// <summary>
    /// Second gate for Update besides m_update. Start clears it, and LaunchAnimation and
    /// ApplyEffects set it.
    /// </summary>
    private bool                                    m_effectsApplied        = false;
    private bool                                    m_update;
    private UIPlayTween                             m_playTweens;
    private Vector3[,]                              m_explosionsPositions;
    private Vector3[,]                              m_explosionsLocation;
    private bool                                    m_listDone;

    private void Start()
    {
        m_explosionMaterial = new Material(Shader.Find("ex2D/Alpha Blended (No ZTest)Color"));
        Color lColor = GameTools.PlayerColor;
        m_explosionMaterial.color = lColor;
        lColor.a = 1f;
        Ground.color = lColor;

        // Start runs before this object's first Update. If LaunchAnimation is called in the frame
        // the object is created, this clears the flag, and bombing then waits for ApplyEffects at
        // the end of the first tween.
        m_effectsApplied = false;

        // The mirror applies only to the Left orientation, whereas EnemyTankInvocation always
        // mirrors.
        if(ClassicGameplay.Instance.Orientation == GoAction.Direction.Left)
        transform.localScale = new Vector3(-1f, 1f, 1f);


        m_explosionsPositions = new Vector3[4, 3];
        m_explosionsLocation = new Vector3[3, 3];
        float lTmpCameraSize = Camera.main.orthographicSize;
        // Builds the same viewport grid as EnemyTankInvocation: rows at heights 0.7, 0.4 and 0,
        // with the top row narrowed by (size - 5) / 300 and the bottom row widened by (size + 5) /
        // 300.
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



    /// <summary>
    /// Spawns one explosion at a ground point and damages each targetable enemy within Radius.
    /// Bosses are skipped here; TargetBoss gives them their only hit from this class.
    /// </summary>
    public void SpawnExplosion(Vector3 position)
    {
        AudioController.Play("Misc_Special_Tank_Target_Rnd");
        GameObject lTmpGameObject = GameObjectExtension.Instantiate("Feedbacks/TankExplosion", position, Quaternion.identity);

        if (m_explosionMaterial.mainTexture == null)
        {
            m_explosionMaterial.mainTexture = lTmpGameObject.transform.Find("Explo").renderer.material.mainTexture;
        }
        lTmpGameObject.transform.Find("Explo").renderer.material = m_explosionMaterial;
        lTmpGameObject.name = "TankInvokationExplosion";
        List<Squad> lSquadList = SoldiersManager.Instance.GetSquadEnemies();
        for (int i = 0; i < lSquadList.Count; i++)
        {
            for (int j = 0; j < lSquadList[i].Count; j++)
            {
                Unit lElement = lSquadList[i][j];
                // Skips empty slots, non-targetable units and dead units, except leaders: a leader
                // with no life still passes.
                if (lElement == null || (!lElement.IsLeader && lElement.Life <= 0) || !lElement.Targetable)
                    continue;

                float lDist = GenericTool.GetDistanceWithoutY(lElement.Position, position);
                if (lDist < PowerUpsManager.Instance.TankInvokationInformationsRef.Radius)
                {
                    if(lElement as BossGeneric != null)
                    {
                        continue;
                        
                    }else
                    {
                        lElement.Hit(PowerUpsManager.Instance.TankInvokationInformationsRef.Damages);

                        Turtle lTurtle = lElement as Turtle;
                        // A turtle that is dead after the hit, with its whole squad dead, adds 1
                        // to the "AA025" counter in SuccesManager.
                        if (lTurtle != null && lTurtle.TurtleSquad.IsDead() && lElement.IsDead)
                        {
                            SuccesManager.Instance.AddVarData("AA025", 1);
                        }
                    }
                }
            }
        }
    }

    
    public void Update()
    {
        if (!m_update)
        return;
       

        if (m_effectsApplied)//condition to not be played when updatding with level loaded
        {
            if (!m_listDone)
            {
                // Projection runs on the first gated frame, which returns without advancing
                // m_timer. A point whose ray misses the plane y = 0 stays Vector3.zero.
                m_listDone = true;

                for (int i = 2; i >= 0; i--)
                {
                    for (int j = 0; j < 3; j++)
                    {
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
            
            

            // There is no warning phase here. With Delay 1 s the volleys fire about 1, 2 and 3 s
            // after the projection frame, and the object is destroyed on the frame after the
            // third.
            if (m_bombsLaunched < 3 && m_timer > PowerUpsManager.Instance.TankInvokationInformationsRef.Delay)
            {
                m_timer = 0f;

                // The boss hit happens once, just before the first volley.
                if (m_bombsLaunched == 0)
                {
                    TargetBoss();
                }
                
                for (int i = 0; i < 3; i++, m_nbr++)
                {
                    int lTmp = m_bombsLaunched;
                
    			    // Uses the same mapping as EnemyTankInvocation: Bottom sweeps rows down from
    			    // height 0.7, Top sweeps up from the bottom edge, Left sweeps columns from the
    			    // right, and Right or None sweep from the left.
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

                // Each volley queues a camera shake through a one-node behavior tree that
                // AIManager runs.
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
    }

    /// <summary>
    /// Hits the first targetable boss found in the enemy squads for 20% of its InitialLife,
    /// truncated to int, so InitialLife 1003 gives Hit(200). It returns right after, so at most one
    /// boss is hit.
    /// </summary>
    private void TargetBoss()
    {
        List<Squad> lSquadList = SoldiersManager.Instance.GetSquadEnemies();
        for (int i = 0; i < lSquadList.Count; i++)
        {
            for (int j = 0; j < lSquadList[i].Count; j++)
            {
                Unit lElement = lSquadList[i][j];
                BossGeneric lBossGeneric = lElement as BossGeneric;
                // The cast is checked first; a null element also gives a null cast, so null slots
                // are skipped too.
                if (lBossGeneric == null || lElement == null || (!lElement.IsLeader && lElement.Life <= 0) || !lElement.Targetable)
                    continue;

                lBossGeneric.Hit((int)(lBossGeneric.InitialLife * 0.2f));

                if (lBossGeneric.IsDead)
                {
                    // A boss kill counts toward "AA030" only in the Fight or Challenge boss mode.
                    if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
                    {
                        SuccesManager.Instance.AddVarData("AA030", 1);
                    }
                }
                return;
            }
        }
    }

    
    /// <summary>
    /// Called by name from the first tween's onFinished. It runs before Dispose because it was
    /// added first.
    /// </summary>
    public void ApplyEffects()
    {
       
        m_effectsApplied = true;
    }
    

    /// <summary>
    /// Resumes gameplay when the second tween ends. Bombing here does not wait for it.
    /// </summary>
    public void AnimationEnded()
    {
        ClassicGameplay.Instance.GameplayPaused = false;
    }

    
    public void Dispose()
    {
        TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0f);
        GetComponents<UIPlayTween>()[1].Play(true);
        GetComponents<UIPlayTween>()[1].onFinished.Add(new EventDelegate(this, "AnimationEnded"));
    }

    
    /// <summary>
    /// Sets both Update gates, so the grid and volleys can run while gameplay is paused for the
    /// intro. It needs at least two UIPlayTween components on this object, and the two handlers run
    /// in the order they are added.
    /// </summary>
    public void LaunchAnimation()
    {
        m_update = true;

        TweenAlpha.Begin(GameObject.Find("Grey").gameObject, 0.3f, 0.5f);
        GetComponents<UIPlayTween>()[0].Play(true);
        GetComponents<UIPlayTween>()[0].onFinished.Add(new EventDelegate(this, "ApplyEffects"));
        GetComponents<UIPlayTween>()[0].onFinished.Add(new EventDelegate(this, "Dispose"));

        ClassicGameplay.Instance.GameplayPaused = true;

        m_effectsApplied = true;
    }
}
