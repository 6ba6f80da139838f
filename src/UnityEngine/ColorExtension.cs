using UnityEngine;

namespace UnityEngine
{
	/// <summary>
	/// ColorExtension
	/// </summary>
	public static class ColorExtension
	{
		/// <summary>
		/// Colors to H (色相).
		/// </summary>
		/// <param name="c">C.</param>
		public static int h(this Color c)
		{
			// Hue follows the standard hexagon formula and is rounded into 0..360; pure red
			// (1,0,0) gives 0 and pure blue (0,0,1) gives 240.
			float min = Mathf.Min(c.r, c.g, c.b);
			float max = Mathf.Max(c.r, c.g, c.b);

			// A grey (black included) has no hue: max equals min, so it returns 0 before the
			// division below.
			if (max == min)
			{
				return 0;
			}

			float hue = 0;
			if (max == c.r)
			{
				hue = 60 * (c.g - c.b) / (max - min);
			}
			else if (max == c.g)
			{
				hue = 60 * (c.b - c.r) / (max - min) + 120;
			}
			else if (max == c.b)
			{
				hue = 60 * (c.r - c.g) / (max - min) + 240;
			}

			// The red branch can go negative, e.g. (1,0,0.5) gives -30, which is wrapped to 330.
			if (hue < 0)
			{
				hue += 360;
			}
			
			return (int)Mathf.Round(hue);
		}

		/// <summary>
		/// Colors to S (彩度).
		/// </summary>
		/// <param name="c">C.</param>
		public static int s(this Color c)
		{
			float min = Mathf.Min(c.r, c.g, c.b);
			float max = Mathf.Max(c.r, c.g, c.b);

			if (max == 0)
			{
				return 0;
			}

			// Saturation is scaled to 0..255 and truncated, not rounded; (1,0.5,0.5) gives 127.
			return (int)(255 * (max - min) / max);
		}

		/// <summary>
		/// Colors to V (明度).
		/// </summary>
		/// <param name="c">C.</param>
		public static int v(this Color c)
		{
			// Value is the brightest channel on a 0..255 scale, truncated, so 1.0 maps to 255.
			return (int)(255 * Mathf.Max(c.r, c.g, c.b));
		}

		/// <summary>
		/// Offset the specified color, offsetH, offsetS and offsetV.
		/// </summary>
		/// <param name="c">C.</param>
		/// <param name="offsetH">Offset h.</param>
		/// <param name="offsetS">Offset s.</param>
		/// <param name="offsetV">Offset v.</param>
		public static Color Offset(this Color c, int offsetH, int offsetS, int offsetV)
		{
			// Offsets are applied in the same units the getters return (hue degrees, S and V
			// 0..255) and are passed on unclamped.
			int h = c.h() + offsetH;
			int s = c.s() + offsetS;
			int v = c.v() + offsetV;
			return ColorHSV.FromHsv(h, s, v);
		}

		/// <summary>
		/// To the string2.
		/// </summary>
		/// <returns>The string2.</returns>
		/// <param name="c">C.</param>
		public static string ToString2(this Color c)
		{
			// Shows the raw float channels next to the derived integer HSV, for debugging
			// conversions.
			return string.Format("R={0}, G={1}, B={2}, H={3}, S={4}, V={5}", c.r, c.g, c.b, c.h(), c.s(), c.v());
		}
	}
}
