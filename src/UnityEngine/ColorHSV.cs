using System;
namespace UnityEngine
{
	public static class ColorHSV
	{
		/// <summary>
		/// HSVをColorに変換
		/// </summary>
		/// <param name="h">色相</param>
		/// <param name="s">彩度</param>
		/// <param name="v">明度</param>
		public static Color FromHsv(int h, int s, int v)
		{
			// Wraps hue into 0..359, e.g. 725 becomes 5 and -30 becomes 330.
			while (h >= 360)
			{
				h -= 360;
			}

			while (h < 0)
			{
				h += 360;
			}

			// Saturation and value are clamped to 0..255 before scaling to 0..1, so the float
			// overload never throws from this path.
			if (s > 255)
			{
				s = 255;
			}
			if (s < 0)
			{
				s = 0;
			}
			if (v > 255)
			{
				v = 255;
			}
			if (v < 0)
			{
				v = 0;
			}

			return FromHsv(h, s / 255.0f, v / 255.0f);
		}

		/// <summary>
		/// HSVをColorに変換
		/// </summary>
		/// <param name="h">色相</param>
		/// <param name="s">彩度</param>
		/// <param name="v">明度</param>
		private static Color FromHsv(float h, float s, float v)
		{
			// Hue of exactly 360 is accepted here; the modulo below maps it to sector 0.
			if (h > 360.0F)
			{
				throw new ArgumentOutOfRangeException("h", h, "0～360で指定してください。");
			}
			else if (h < 0.0F)
			{
				throw new ArgumentOutOfRangeException("h", h, "0～360で指定してください。");
			}
			else if (s > 1.0F)
			{
				throw new ArgumentOutOfRangeException("s", s, "0.0～1.0で指定してください。");
			}
			else if (s < 0.0F)
			{
				throw new ArgumentOutOfRangeException("s", s, "0.0～1.0で指定してください。");
			}
			else if (v > 1.0F)
			{
				throw new ArgumentOutOfRangeException("v", v, "0.0～1.0で指定してください。");
			}
			else if (v < 0.0F)
			{
				throw new ArgumentOutOfRangeException("v", v, "0.0～1.0で指定してください。");
			}

			Color color = Color.clear;

			// Zero saturation is grey: value is rounded to an 8-bit level and used for all three
			// channels.
			if (s == 0.0)
			{
				int rgb = System.Convert.ToInt16(v * 255);

				color = new Color(rgb / 255.0F, rgb / 255.0F, rgb / 255.0F);
			}
			else
			{
				int sector;
				float fraction;
				float low;
				float falling;
				float rising;
				float r = 0.0F;
				float g = 0.0F;
				float b = 0.0F;

				// Hue splits into six 60 degree sectors and a fraction within the sector.
				// Example: h 90 gives sector 1, fraction 0.5.
				sector = ((int)Mathf.Floor(h / 60.0F)) % 6;
				fraction = (h / 60.0F) - sector;
				// The lowest channel and the ones that fall and rise across the sector; the
				// switch assigns them to r, g and b per sector.
				low = v * (1.0F - s);
				falling = v * (1.0F - (fraction * s));
				rising = v * (1.0F - ((1.0F - fraction) * s));

				switch (sector)
				{
					case 0:
						r = v; g = rising; b = low;
						break;
					case 1:
						r = falling; g = v; b = low;
						break;
					case 2:
						r = low; g = v; b = rising;
						break;
					case 3:
						r = low; g = falling; b = v;
						break;
					case 4:
						r = rising; g = low; b = v;
						break;
					case 5:
						r = v; g = low; b = falling;
						break;
					default:
						break;
				}

				color = new Color(r, g, b);
			}

			return color;
		}
	}
}
