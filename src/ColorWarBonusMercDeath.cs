/*
 * Pins a UI-layer death effect to a spot in the main camera's world and ends it with a medal and
 * prisoner update. Its sprite is mirrored on X every 0.05 seconds, and after MercExplosionEnd the
 * object waits one second and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorWarBonusMercDeath : MonoBehaviour
{
    public UITexture Sprite;
    
    Vector3? m_worldPosition = null;
    
    void Start()
    {
        InvokeRepeating("ReverseSprite", 0.05f, 0.05f);
    }

    void ReverseSprite()
    {
        Sprite.transform.localScale = new Vector3(Sprite.transform.localScale.x * -1, Sprite.transform.localScale.y, Sprite.transform.localScale.z);
    }

    void MercExplosionEnd()
    {
        StartCoroutine(OnEnd());
    }

    void Update()
    {
        if (ClassicGameplay.Instance.GameplayPaused)
            return;

        // Captured once, on the first unpaused frame: the UI-camera position becomes a screen
        // point with z zeroed, then a main-camera world point that LateUpdate maps back every
        // frame.
        if (m_worldPosition == null)
        {
            Vector3 position = UI.Instance.CameraUI.WorldToScreenPoint(transform.position);
            position.z = 0f;
            m_worldPosition = Camera.main.ScreenToWorldPoint(position);
        }
    }

    void LateUpdate()
    {
        if (m_worldPosition != null)
        {
            Vector3 position = Camera.main.WorldToScreenPoint(m_worldPosition.Value);
            position.z = 0f;
            transform.position = UI.Instance.CameraUI.ScreenToWorldPoint(position);
        }
    }

    IEnumerator OnEnd()
    {
        ClassicGameplay.Instance.SetMedalsAndPrisonners(true);

        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
