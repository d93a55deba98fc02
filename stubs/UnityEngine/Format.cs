// Stand-in for UnityEngine (engine): number formatting shared by the maths types' ToString, rounding halves away
// from zero on the float's 7 significant digits as Unity's runtime does ("2.25" -> "2.3").
using System;
using System.Globalization;

namespace UnityEngine
{
    internal static class Format
    {
        internal static string F(float value, int decimals)
        {
            if (float.IsNaN(value) || float.IsInfinity(value)) return value.ToString(CultureInfo.InvariantCulture);
            decimal d = Math.Round((decimal)value, decimals, MidpointRounding.AwayFromZero);
            if (d == 0m) d = 0m; // no "-0.0"
            return d.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
    }
}
