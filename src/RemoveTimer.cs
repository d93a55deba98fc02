/*
 * Counts Timer down each frame. At zero it disables the object, despawns it through PoolObject, or
 * destroys it. Timer then returns to its Awake value, so a reused object counts down again.
 */
using UnityEngine;

public class RemoveTimer : MonoBehaviour
{
    float m_startTimer;
    public float Timer = 2.0f;
    public bool DisableOnly;


	/// <summary>
	/// Keeps the configured value for those resets.
	/// </summary>
	void Awake()
	{
		m_startTimer = Timer;
	}

	void Update()
    {
        if (Timer <= 0.0f)
        {
            if (DisableOnly)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (GetComponent<PoolObject>() != null)
                {
                    GetComponent<PoolObject>().Despawn();
                }
                else
                {
                    Destroy(gameObject);
                }
            }

            Timer = m_startTimer;
        }
        
        Timer -= Time.deltaTime;
    }
}
