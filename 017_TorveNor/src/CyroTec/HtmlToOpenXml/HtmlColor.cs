using System;
using System.Drawing;
using System.Globalization;

namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// A color read from its HTML/CSS notation: a color name, #rgb, #rrggbb, #aarrggbb,
	/// rgb(r, g, b) or rgba(r, g, b, a).
	/// </summary>
	public struct HtmlColor
	{
		public HtmlColor(byte a, byte r, byte g, byte b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}

		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }

		/// <summary>
		/// Text that is no color notation gives black.
		/// </summary>
		public static HtmlColor Parse(string htmlColor)
		{
			string trimmed = htmlColor?.Trim();
			if (string.IsNullOrEmpty(trimmed))
				return new HtmlColor(255, 0, 0, 0);

			if (trimmed.StartsWith("#"))
			{
				string hex = trimmed.Substring(1);
				if (hex.Length == 3)
					hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
				uint argb;
				if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
				{
					if (hex.Length == 6)
						argb |= 0xFF000000;
					return new HtmlColor((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
				}
				return new HtmlColor(255, 0, 0, 0);
			}

			if (trimmed.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
			{
				int open = trimmed.IndexOf('(');
				int close = trimmed.IndexOf(')');
				if (open > 0 && close > open)
				{
					string[] parts = trimmed.Substring(open + 1, close - open - 1).Split(',');
					if (parts.Length >= 3)
					{
						byte alpha = 255;
						double a;
						if (parts.Length > 3 && double.TryParse(parts[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out a))
							alpha = (byte)Math.Round(Math.Max(0, Math.Min(1, a)) * 255);
						return new HtmlColor(alpha, ParseComponent(parts[0]), ParseComponent(parts[1]), ParseComponent(parts[2]));
					}
				}
				return new HtmlColor(255, 0, 0, 0);
			}

			Color named = Color.FromName(trimmed);
			if (named.IsKnownColor)
				return new HtmlColor(named.A, named.R, named.G, named.B);
			return new HtmlColor(255, 0, 0, 0);
		}

		/// <summary>
		/// A component as a number from 0 to 255 or as a percentage.
		/// </summary>
		private static byte ParseComponent(string component)
		{
			string trimmed = component.Trim();
			double value;
			if (trimmed.EndsWith("%"))
			{
				if (double.TryParse(trimmed.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					return (byte)Math.Round(Math.Max(0, Math.Min(100, value)) * 2.55);
				return 0;
			}
			if (double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
			return 0;
		}

		/// <summary>
		/// The color as six hex digits, RRGGBB, without the alpha.
		/// </summary>
		public string ToHexString()
		{
			return string.Format("{0:X2}{1:X2}{2:X2}", R, G, B);
		}
	}
}
