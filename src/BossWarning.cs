/*
 * Shows a boss warning banner that slides in, pulses, and slides out. StartDisplay sets the
 * background color, activates both parts and slides the whole object in from 2000 units to the
 * left. While the background is active, Update dims the background color and scales the container
 * every frame. StopDisplay slides the container out and fades the background, then a coroutine
 * deactivates the background and then the container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossWarning : MonoBehaviour
{
    public GameObject m_background;
    public GameObject m_label;
    public GameObject m_container;

    private UISprite m_bgSprite;
    private Color m_initialColor;
    private Vector3 m_initialScale;
    private Vector3 m_containerInitialPos;

    public float m_labelOscillationSpeed = 20f;
    public float m_labelOscillationAmplitude = 0.01f;
    public float m_colorOscillationSpeed = 20f;
    public float m_colorOscillationAmplitude = 0.15f;

    // Use this for initialization
    void Awake()
    {
        m_bgSprite = m_background.GetComponent<UISprite>();
        m_initialColor = m_bgSprite.color;
        // Scale pulsing is centred on 1.5 times the container's scale at Awake.
        m_initialScale = m_container.transform.localScale * 1.5f;
        m_containerInitialPos = m_container.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_background.activeSelf)
        {
            return;
        }

        // With amplitude 0.15, 1/0.15 - 1 ≈ 5.67, so fade runs from 4.67 to 6.67; multiplied by
        // 0.15 below, the color factor swings between about 0.7 and 1.0.
        float fade = Mathf.Cos(Time.time * m_labelOscillationSpeed) + 1f / m_colorOscillationAmplitude - 1f;

        float oscillationFactor = fade * m_colorOscillationAmplitude;

        // After scaling, 1 is added to alpha.
        m_bgSprite.color = m_initialColor * oscillationFactor + new Color(0, 0, 0, 1);

        m_container.transform.localScale = m_initialScale * (Mathf.Cos(Time.time * m_colorOscillationSpeed) * m_labelOscillationAmplitude + 1);
    }

    public void StartDisplay(Color color)
    {
        m_initialColor = color;
        m_bgSprite.color = m_initialColor;

        m_background.SetActive(true);
        m_container.SetActive(true);
        // Puts the container back where it started, since StopDisplay tweens it 1000 units to the
        // right.
        m_container.transform.localPosition = m_containerInitialPos;

        var localPos = this.transform.localPosition;

        this.transform.localPosition += new Vector3(-2000, 0, 0);
        var tween = TweenPosition.Begin(this.gameObject, 0.25f, localPos);
        tween.animationCurve = PowerUpsManager.Instance.WarningDisplayCurve;
    }

    public void StopDisplay()
    {
        float effectDuration = 0.3f;

        TweenPosition.Begin(m_container, effectDuration, m_container.transform.localPosition + new Vector3(1000, 0, 0));
        TweenAlpha.Begin(m_background, 0.25f, 0f);

        NetworkWrapper.Instance.StartCoroutine(EndDisplay());
    }

    private IEnumerator EndDisplay()
    {
        // The waits line up with the tweens: the background hides when its 0.25 s fade ends and
        // the container at 0.3 s, when its slide ends.
        yield return new WaitForSeconds(0.25f );
        m_background.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        m_container.SetActive(false);
    }
}
