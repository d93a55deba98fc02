/*
 * Animates kill feedback markers that fly to a fixed point near the top-right of the UI. It is a
 * plain class, so its owner calls Initialize once, which finds scene objects by name, and then
 * calls Update every frame. AddFeedback maps a world position through the main camera's viewport
 * into UI-camera space and spawns a pastille tinted in the enemy color under MedalsParent. Update
 * moves each marker toward the destination. On arrival it destroys the marker, plays a sound and
 * may pulse the reserve's scale tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeedbackKillManager
{
    readonly List<GameObject>   m_feedBacks = new List<GameObject>();
    GameObject                  m_parent;
    Vector3                     m_screenDestination;
    GameObject                  m_reserve;
    UISprite                    m_reserveSprite;
     TweenScale                 m_scaleTweener;
     float                      m_tweenPlayTime;

    public void                 Initialize()
    {
        m_parent = GameObject.Find("MedalsParent");
        m_reserve = GameObject.Find("Reserve2");
        m_reserveSprite = m_reserve.GetComponent<UISprite>();
        foreach (var eachTweenScale in m_reserve.GetComponentsInChildren<TweenScale>())
        {
            // Only the tween with group 1 is kept; if several match, the last one found wins.
            if (eachTweenScale.tweenGroup == 1)
                m_scaleTweener = eachTweenScale;
        }
        // The target sits 70 units left of and 70 units below the top-right anchor, in local UI
        // coordinates.
        m_screenDestination = GameObject.Find("AnchorTopRight").transform.localPosition + new Vector3(-70, -70, 0);
    }

    #region Public       
    public void                 AddFeedback(Vector3 worldPosition)
    {
        Vector3                 viewport = Camera.main.WorldToViewportPoint(worldPosition);
        // Clearing z places the converted point at zero depth from the UI camera.
        viewport.z = 0;

        Vector3                 screen = UI.Instance.CameraUI.ViewportToWorldPoint(viewport);

        AddFeedbackScreenPosition(screen);
    }

    public void                 AddFeedbackScreenPosition(Vector3 screenPosition)
    {
        var                     feedback = GameObjectExtension.Instantiate("Feedbacks/Pastille", screenPosition, Quaternion.identity);

        feedback.GetComponent<UISprite>().color = GameTools.EnemyColor;

        GenericTool.SetParentNGUI(feedback, m_parent);
        m_feedBacks.Add(feedback);
    }

    public void                 Update()
    {
        // Iterating backwards lets RemoveAt drop an entry without skipping the next one.
        for (int i = m_feedBacks.Count - 1; i >= 0; i--)
        {
            m_screenDestination.z = 0;
            GenericTool.SetZLocal(m_feedBacks[i].transform, 0);
            Vector3             destination = m_screenDestination - m_feedBacks[i].transform.localPosition;
            // A squared distance under 100 means the marker is within 10 units of the target.
            if (destination.sqrMagnitude < 100)
            {
                GameObject.Destroy(m_feedBacks[i]);
                m_feedBacks.RemoveAt(i);
                AudioController.Play("Gui_Paint_Loot");
                // The pulse only restarts once the previous play's duration has passed and while
                // the reserve sprite's fill is below full, so rapid arrivals share one pulse.
                if (Time.realtimeSinceStartup > m_tweenPlayTime + m_scaleTweener.duration && m_reserveSprite.fillAmount < 1.0f)
                {
                    m_tweenPlayTime = Time.realtimeSinceStartup;
                    m_scaleTweener.Reset();
                    m_scaleTweener.Play(true);
                }
                    
                continue;
            }
            // Speed is three times the distance, with the distance capped at 2000, and never below
            // 500: at 100 units away it is 500, at 400 it is 1200, and at 3000 it is 6000.
            float               speed = Mathf.Max(500, Mathf.Min(2000, destination.magnitude) * 3);
            m_feedBacks[i].transform.localPosition = m_feedBacks[i].transform.localPosition + destination.normalized * Time.deltaTime * speed;
        }
    }    
    #endregion
}
