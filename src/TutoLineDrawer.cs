/*
 * Reveals children named Line0, Line1 and onward one at a time, waiting WaitSecondAparition
 * seconds between them. Once the next name is missing, it keeps checking every frame.
 */
using UnityEngine;

public class TutoLineDrawer : MonoBehaviour 
{
    private int CurrentIndex = 0;
    private float WaitTimer = 0.0f;
    public float WaitSecondAparition = 1.0f;

	void Start () 
    {
	}

	void Update () 
    {
        WaitTimer -= Time.deltaTime;

        if (WaitTimer > 0.0f)
        {
            return;
        }

        Transform childTransform = transform.Find("Line" + CurrentIndex);

        if (childTransform != null)
        {
            childTransform.gameObject.SetActive(true);
            CurrentIndex++;
            WaitTimer = WaitSecondAparition;
        }


	}
}
