/*
 * Drains a filled sprite and spawns ten gauge tablets in turn, each sliding from beside this gauge
 * to below it.
 */
using UnityEngine;
using System.Collections;

public class ReplayFeedbackGauge : MonoBehaviour
{
	public UIFilledSprite FilledSprite;
	public float PlayBackSpeed;

	public float mirrorFactor = 1;

	// Use this for initialization
	void Start () {
	    StartCoroutine(UpdateTablet());
	}

    void Update()
    {
        // The fill drops by the frame's elapsed seconds, so going from 1 to 0 takes about one
        // second.
        FilledSprite.fillAmount -= Time.deltaTime;
    }

    private IEnumerator UpdateTablet()
    {
        for (int i = 0; i < 10; ++i)
        {
            var tablet = GameObjectExtension.Instantiate("Macro3/Feedbacks/Replays/ReplayGaugeTablet", transform.position, Quaternion.identity);
            GenericTool.SetParentNGUI(tablet, transform.parent.gameObject);
            // mirrorFactor picks the start side: 1 puts the tablet one unit left, -1 one unit
            // right.
            tablet.transform.localPosition = transform.localPosition + new Vector3(mirrorFactor * -1, 0 ,0);
			TweenPosition.Begin(tablet, 0.37f * PlayBackSpeed, transform.localPosition + new Vector3(-1, -110f));
            yield return new WaitForSeconds(0.1f*PlayBackSpeed);
        }
    }
}
