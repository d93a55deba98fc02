/*
 * Orders score boxes left to right by their world X position, not by score.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> Comparer of ColorScoreUI. </summary>
public class ColorScoreUISorter : IComparer<ColorScoreUI>
{
	#region IComparer implementation
	public int Compare (ColorScoreUI x, ColorScoreUI y)
	{
		return x.transform.position.x.CompareTo(y.transform.position.x);
	}
	#endregion
}
