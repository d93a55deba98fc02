/*
 * Scatters copies of the first child outward in a ring of puffs. After one frame, it clones that
 * child Count times, gives each clone a NGUI position tween toward a point on a circle of radius
 * Range, and then destroys the template. Each clone's angle is the even spacing plus a small
 * random jitter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomSmokeBehavior : MonoBehaviour
{
    public int Count = 5;
    public float Speed = 17.5f;
    public float Range = 1.33f;

    private List<Vector3> m_listDirections;
    private float m_delta;

    public float AlphaTime = .75f;

    void Start()
    {
        StartCoroutine(CreateSmokes());
    }

    IEnumerator CreateSmokes()
    {
        // Waits until the end of the first frame before reading the child and building the clones.
        yield return new WaitForEndOfFrame();

        m_listDirections = new List<Vector3>();

        // Even angular spacing in radians; for example, Count 5 gives 2π/5 ≈ 1.257 rad (72°).
        m_delta = 2 * Mathf.PI / Count;

        float angle = Random.Range(0f, Mathf.PI / 4f);
        float x = Range * Mathf.Cos(angle);
        float z = Range * Mathf.Sin(angle);
        // The first clone is placed one full step past the random start angle, not at it.
        angle += m_delta;
        Vector3 initialDirection = new Vector3(x, z);

        for (int i = 0; i < Count; i++)
        {
            // The template stays at index 0 during the loop because each clone is parented to this
            // object after it.
            GameObject go = Instantiate(transform.GetChild(0).gameObject) as GameObject;
            go.SetParentNGUI(gameObject);
            // Each clone gets its index as its local z, so no two clones share a depth.
            go.transform.localPosition = new Vector3(0f, 0f, i);
            go.transform.localRotation = Quaternion.identity;

            x = Range * Mathf.Cos(angle);
            z = Range * Mathf.Sin(angle);
            // Jitter of up to ±π/10 (18°) is added per step, so the spacing is uneven and the last
            // gap absorbs the drift.
            angle += m_delta + Random.Range(-Mathf.PI / 10f, Mathf.PI / 10f);
            // Cos goes into x and sin into y, so the puffs spread in the local X/Y plane.
            Vector3 direction = new Vector3(x, z);
            // The Vector3.one target passed to Begin is replaced by the from and to set just
            // below.
            TweenPosition tp = TweenPosition.Begin(go, AlphaTime, Vector3.one);
            tp.from = go.transform.localPosition;
            tp.to = go.transform.localPosition + direction;
            // Removes the curve's first two keys and adds four, so the puff covers 90% of its
            // travel in the first quarter of AlphaTime and then eases slowly to the end.
            tp.animationCurve.RemoveKey(0);
            tp.animationCurve.RemoveKey(0);
            tp.animationCurve.AddKey(0f, 0f);
            tp.animationCurve.AddKey(.25f, .9f);
            tp.animationCurve.AddKey(.75f, .95f);
            tp.animationCurve.AddKey(1f, 1f);
            tp.enabled = true;
            tp.ignoreTimeScale = false;
        }

        // Destroys the template once all clones exist; the clones stay because they are separate
        // objects.
        Destroy(transform.GetChild(0).gameObject);
    }
}
