/*
 * Shows a mine sprite using an on/off texture pair chosen by tech-tree level. Once triggered, it
 * blinks between the two. ITrapDestroyabe is served by bursting the mine.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MineFieldBehavior : MonoBehaviour, ITrapDestroyabe
{
    public List<string> TexturesOn;
    public List<string> TexturesOff;
    /// <summary>
    /// Nullable; set only by ForceLevel.
    /// </summary>
    public float? ForceBurstArea;
    public float? ForceBurstTimer;

    private exSprite m_sprite;
    private int m_textureIndex;
    /// <summary>
    /// Half-period of the blink in seconds, shortened when the trigger runs.
    /// </summary>
    private float m_timer = 0.9f;

    private void Awake()
    {
        m_sprite = GetComponentInChildren<exSprite>();
        int level = 0;
        if (LevelAttack.PlayerToAttack != null)
        {
            level = LevelAttack.PlayerToAttack.TechTreeBranchLevel("id0");
        }
        SetLevel(level);
    }
    public void ForceLevel(int level)
    {
        SetLevel(level);
        if (level >= 4)
        {
            ForceBurstArea = 2;
            ForceBurstTimer = 0.0f;
            (collider as SphereCollider).radius *= 2;
        }
        else if (level >= 2)
        {
            ForceBurstArea = 1;
            ForceBurstTimer = 0.5f;
        }
        else if (level >= 0)
        {
            ForceBurstArea = 1;
            ForceBurstTimer = 1.0f;
        }
    }
    /// <summary>
    /// Level 2 maps to texture 1, level 3 to 2, level 4 and up to 3, and anything else to 0.
    /// TexturesOn and TexturesOff need an entry at that index.
    /// </summary>
    private void SetLevel(int level)
    {
        if (level == 2)
        {
            m_textureIndex = 1;
        }
        else if (level == 3)
        {
            m_textureIndex = 2;
        }
        else if (level >= 4)
        {
            m_textureIndex = 3;
        }
        else
        {
            m_textureIndex = 0;
        }
        SetTextureOn();
    }

    private IEnumerator Animation()
    {
        // Disable stops the loop at its next check; Enable does not restart it.
        while (enabled)
        {
            SetTextureOn();
            yield return new WaitForSeconds(m_timer);
            SetTextureOff();
            yield return new WaitForSeconds(m_timer);
        }
    }

    private void SetTextureOn()
    {
        int index = m_sprite.atlas.GetIndexByName(TexturesOn[m_textureIndex]);
        // A texture name missing from the atlas leaves the sprite unchanged.
        if (index != -1)
        {
            m_sprite.SetSprite(m_sprite.atlas, index, false);
        }
    }

    private void SetTextureOff()
    {
        int index = m_sprite.atlas.GetIndexByName(TexturesOff[m_textureIndex]);
        if (index != -1)
        {
            m_sprite.SetSprite(m_sprite.atlas, index, false);
        }
    }

    private void ExecuteTrigger()
    {
        // Switches the blink to 0.07 s per phase before starting it.
        m_timer = 0.07f;
        StartCoroutine(Animation());
        CallBurst();
    }

    public void CallBurst()
    {
        // Adds one to the daily quest entry under that id.
        DailyQuestSingleton.Instance.PushDailyQuest("M1025", 1);
    }
    public void Disable()
    {
        enabled = false;
        SetTextureOff();
    }
    public void Enable()
    {
        enabled = true;
        SetTextureOn();
    }

    public void DestroyTrap()
    {
        // The collider is turned off before the burst runs.
        collider.enabled = false;
        BurstAction action = new BurstAction(1000, 25, true, true, 0);
        CallBurst();
        action.Execute(GetComponent<ScriptBehavior>());
    }

    public Vector3 GetTargetPoint()
    {
        return transform.position;
    }
}
