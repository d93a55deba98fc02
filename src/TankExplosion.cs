/*
 * Plays an explosion effect. On Start it can queue a camera-shake behaviour tree with the AI
 * manager, and it schedules its own GameObject for destruction after one second. Until then, while
 * EnableSplash is set, Update spawns pooled LittleExplosion copies at random points around it
 * after each short random wait.
 */
using UnityEngine;

public class TankExplosion : MonoBehaviour
{
    public GameObject LittleExplosion;
    public float WaitTime = 0.3f;

    public bool CameraShake = true;
    public int MinSplashCount = 1;
    public int MaxSpashCount = 2;

    public bool EnableSplash = true;

    void Start()
    {
        if (CameraShake)
        {
            BehaviorTree bt = new BehaviorTree(null, 0.016f);
            BehaviorNode action;
            action = new CameraShake(0.3f, 2.0f);
            bt.AddChild(action);
            AIManager.Instance.AddBehaviorTree(bt);
        }

        Destroy(gameObject, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!EnableSplash)
            return;

        WaitTime -= Time.deltaTime;
        if (WaitTime <= 0)
        {
            // The next wait is between 0 and 0.02 s, so splashes appear on nearly every frame.
            WaitTime = Random.Range(0.0f, 0.02f);
            // The integer overload of Random.Range excludes its maximum, so the defaults of 1 and
            // 2 always give exactly one splash.
            int nbExplosions = Random.Range(MinSplashCount, MaxSpashCount);
            for (int i = 0; i < nbExplosions; i++)
            {
                float angle = Random.Range(0.0f, Mathf.PI * 2);
                // The integer overload gives a whole distance of 3, 4 or 5.
                float distance = Random.Range(3, 6);
                // The 2.5 added to x and z shifts the centre of the ring: angle 0 at distance 3
                // gives an offset of (5.5, 0, 2.5).
                Vector3 vecDistance = new Vector3(Mathf.Cos(angle) * distance + 2.5f, 0.0f, Mathf.Sin(angle) * distance + 2.5f);

                Vector3 explosionPos = transform.position + vecDistance;
                explosionPos.y = 0.0f;

                PoolManager.Spawn(LittleExplosion, explosionPos, Quaternion.identity);
            }
        }
    }
}
