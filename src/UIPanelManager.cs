using UnityEngine;

/// <summary>
/// Shows and hides panels through their tweens: a panel is shown when its tweens are at their
/// end, hidden when they are at their start.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
    /// <summary>
    /// Plays the tweens of panel and its children backwards when it is shown, forwards when it is
    /// hidden.
    /// </summary>
    public void CallUITweens(GameObject panel)
    {
        UITweener[] tweens = panel.GetComponentsInChildren<UITweener>();
        if (tweens.Length == 0)
        {
            return;
        }
        bool shown = tweens[0].tweenFactor >= 0.5f;
        foreach (UITweener tween in tweens)
        {
            tween.Play(!shown);
        }
    }
}
