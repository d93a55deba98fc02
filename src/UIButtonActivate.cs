/*
 * On click, if this component and any UIButton on the object are enabled, it fades an optional
 * underlay out over 0.15 seconds and then sets the target's active state.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
    public bool SelfOnly = false;
    public GameObject UnderTargetAnimation;
	public bool state = true;

	void Start () 
    {
        
	}
	void OnClick ()
	{
		if (!enabled) 
            return;
        if (GetComponent<UIButton>() != null && !(GetComponent<UIButton>().isEnabled))
            return;
        StartCoroutine( Feedback());
	}

    IEnumerator Feedback()
    {
        if (UnderTargetAnimation != null)
        {
            TweenAlpha.Begin(UnderTargetAnimation, 0.15f, 0f);
            yield return new WaitForSeconds(0.15f);
        }
        // SelfOnly sets only the target's own active flag through SetActive; otherwise
        // NGUITools.SetActive is used, and only when the target is present.
        if (SelfOnly)
        {
            target.SetActive(state);
        }
        else if (target != null)
        {
            NGUITools.SetActive(target,state);
        }
    }
}
