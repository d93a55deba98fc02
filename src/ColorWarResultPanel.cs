using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content of the colour war results tab: a bar per colour. Once PlayAnimation is on, each bar grows
/// to the rank its colour took in the last war (its place in ColorwarContainer.PreviousRanking),
/// then shows its gifts. ColorWarScene turns PlayAnimation off while the panel opens and on again to
/// start it; left on, the bars play as soon as the panel shows.
/// </summary>
public class ColorWarResultPanel : MonoBehaviour
{
    /// <summary>
    /// Longest growth of a bar: rank 0 takes 0.9 to 1.1 s.
    /// </summary>
    private const float BarGrowthTime = 1.1f;

    public bool PlayAnimation = true;
    /// <summary>
    /// Bar height for 1 to 10 reward steps.
    /// </summary>
    public int[] HeightsByStep = { 40, 70, 100, 130, 160, 190, 220, 250, 280, 310 };

    private ChartBar[] m_bars;
    private bool m_played;

    private void Awake()
    {
        m_bars = GetComponentsInChildren<ChartBar>(true);
    }

    private void OnEnable()
    {
        m_played = false;
    }

    private void Update()
    {
        if (!PlayAnimation)
        {
            m_played = false;
            return;
        }
        if (m_played)
        {
            return;
        }
        m_played = true;
        StartCoroutine(PlayBars());
    }

    private IEnumerator PlayBars()
    {
        List<ChartBar> rankedBars = new List<ChartBar>();
        foreach (ChartBar bar in m_bars)
        {
            // Colours missing from the ranking, or past the sixth place, keep their bar down.
            int rank = ColorwarContainer.PreviousRanking.IndexOf(bar.ColorIndex);
            if (rank < 0 || rank > 5)
            {
                continue;
            }
            if (bar.Result == null)
            {
                bar.Result = new ColorWarResult();
            }
            bar.Result.Rank = rank;
            bar.StartCoroutine(bar.PlayAnimation(HeightsByStep));
            rankedBars.Add(bar);
        }

        yield return new WaitForSeconds(BarGrowthTime);

        foreach (ChartBar bar in rankedBars)
        {
            bar.StartCoroutine(bar.ShowGift());
        }
    }
}
