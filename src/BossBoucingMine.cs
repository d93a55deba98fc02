using UnityEngine;

public class BossBoucingMine : MonoBehaviour
{
    public Vector3 EndPosition;

    private Vector3 _startPosition;

    private float m_timer;
    private float m_duration = 0.5f;

    // Use this for initialization
    void Start()
    {
        _startPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Stops moving once 0.5 s has passed.
        if (m_timer >= m_duration)
        {
            return;
        }

        m_timer += Time.deltaTime;

        float heightFactor = Mathf.Max(0, Mathf.Sin(m_timer / m_duration * Mathf.PI));

        // Arc peaks 5 units up at the halfway point. The horizontal travel is scaled by normalized
        // time, so it covers all of EndPosition - start by the end.
        transform.position = _startPosition + Vector3.up * 5.0f * heightFactor + (EndPosition - _startPosition) * Mathf.Clamp01(m_timer / m_duration);
    }
}
