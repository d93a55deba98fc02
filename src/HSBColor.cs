/*
 * Hue–saturation–brightness colour whose components all lie in 0–1, with hue as a fraction of a
 * full turn. FromColor and ToColor convert to and from Unity's RGB Color through six 60° hue
 * sectors. Lerp blends two HSB colours along the shorter hue arc and leaves out the hue of black
 * or grey ends.
 */
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(float h, float s, float b)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = 1f;
	}

	public HSBColor(Color col)
	{
		HSBColor temp = FromColor(col);
		h = temp.h;
		s = temp.s;
		b = temp.b;
		a = temp.a;
	}

	public static HSBColor FromColor(Color color)
	{
		// Alpha is copied as is. When no channel is above zero, the method returns early with hue,
		// saturation and brightness 0, which also avoids dividing by max.
		HSBColor ret = new HSBColor(0f, 0f, 0f, color.a);

		float r = color.r;
		float g = color.g;
		float b = color.b;

		float max = Mathf.Max(r, Mathf.Max(g, b));

		if (max <= 0)
		{
			return ret;
		}

		float min = Mathf.Min(r, Mathf.Min(g, b));
		float dif = max - min;

		// Hue is placed by the largest channel: green centres on 120°, blue on 240° and red on 0°
		// or 360°. For (0.4, 1, 0.84), max is g = 1 and dif = 0.6, so h = (0.84 − 0.4) / 0.6 · 60
		// + 120 = 164°.
		if (max > min)
		{
			if (g == max)
			{
				ret.h = (b - r) / dif * 60f + 120f;
			}
			else if (b == max)
			{ 
				ret.h = (r - g) / dif * 60f + 240f;
			}
			else if (b > g)
			{ 
				// Red is the maximum and blue exceeds green, so the offset is negative; adding 360
				// keeps the hue in 300–360°.
				ret.h = (g - b) / dif * 60f + 360f;
			}
			else
			{
				ret.h = (g - b) / dif * 60f;
			}
			if (ret.h < 0)
			{
				ret.h = ret.h + 360f;
			}
		}
		else
		{
			ret.h = 0;
		}

		// Degrees are scaled to 0–1: 164° becomes about 0.456. Saturation is dif / max (0.6 in the
		// example), and brightness is the largest channel (1).
		ret.h *= 1f / 360f;
		ret.s = (dif / max) * 1f;
		ret.b = max;

		return ret;
	}

	public static Color ToColor(HSBColor hsbColor)
	{
		// With zero saturation every channel equals the brightness, which gives a grey.
		float r = hsbColor.b;
		float g = hsbColor.b;
		float b = hsbColor.b;
		if (hsbColor.s != 0)
		{
			// In each 60° sector one channel sits at max, one at min, and the third ramps
			// linearly. For h ≈ 0.456 (164°), s = 0.6 and b = 1: min = 0.4 and blue = (164 − 120)
			// · 0.6 / 60 + 0.4 = 0.84, which gives back (0.4, 1, 0.84).
			float max = hsbColor.b;
			float dif = hsbColor.b * hsbColor.s;
			float min = hsbColor.b - dif;

			float h = hsbColor.h * 360f;

			if (h < 60f)
			{
				r = max;
				g = h * dif / 60f + min;
				b = min;
			}
			else if (h < 120f)
			{
				r = -(h - 120f) * dif / 60f + min;
				g = max;
				b = min;
			}
			else if (h < 180f)
			{
				r = min;
				g = max;
				b = (h - 120f) * dif / 60f + min;
			}
			else if (h < 240f)
			{
				r = min;
				g = -(h - 240f) * dif / 60f + min;
				b = max;
			}
			else if (h < 300f)
			{
				r = (h - 240f) * dif / 60f + min;
				g = min;
				b = max;
			}
			else if (h <= 360f)
			{
				r = max;
				g = min;
				b = -(h - 360f) * dif / 60 + min;
			}
			else
			{
				// A hue above 1, past 360°, gives black with the alpha kept.
				r = 0;
				g = 0;
				b = 0;
			}
		}

        // Channels are clamped to 0–1, so a brightness above 1 or a negative hue saturates instead
        // of leaving the range.
        Color c = new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
		
		
		return c;
	}

	public Color ToColor()
	{
		return ToColor(this);
	}

	public override string ToString()
	{
		return "H:" + h + " S:" + s + " B:" + b;
	}

    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float h, s;

        //check special case were a or b is 0 in brightness so the hue is not important. 
        //In this case we should not take the hue of the 0 brightness colour. This would add unwanted whites/blacks
        if (a.b == 0)
        {
            h = b.h;
            s = b.s;
        }
        else if (b.b == 0)
        {
            h = a.h;
            s = a.s;
        }
        else
        {
            // When one side has zero saturation its hue has no meaning, so the other side's hue is
            // kept for every t while saturation still blends.
            if (a.s == 0)
            {
                h = b.h;
            }
            else if (b.s == 0)
            {
                h = a.h;
            }
            else
            {
                // works around the Hue 0 = Red problem: Lerping between 0.9 and 0.1 will go through 0.5 instead of 0.0
                float angle = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);

                // LerpAngle can return a value outside 0–360: from 350° to 10° at t = 0.75 it
                // gives 365°, which this wraps to 5°.
                while (angle < 0f)

                    angle += 360f;

                while (angle > 360f)

                    angle -= 360f;

                h = angle / 360f;
            }

            s = Mathf.Lerp(a.s, b.s, t);
        }

        return new HSBColor(h,
                            s,
                            Mathf.Lerp(a.b, b.b, t),
                            Mathf.Lerp(a.a, b.a, t));
    }

    /// <summary>
    /// Builds several conversions and discards each result; it asserts nothing.
    /// </summary>
    public static void Test()
	{
		HSBColor c = new HSBColor(Color.red);
		c = new HSBColor(Color.green);
		c = new HSBColor(Color.blue);
		c = new HSBColor(Color.grey);
		c = new HSBColor(Color.white);
		c = new HSBColor(new Color(102f / 255f, 1f, 0.84f, 1f));
	}
}
