using System;

namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// A length with its metric, convertible to points when the metric is absolute.
	/// </summary>
	internal struct Unit
	{
		private const float POINTS_PER_INCH = 72f;

		private readonly UnitMetric type;
		private readonly float value;

		public Unit(UnitMetric type, float value)
		{
			this.type = type;
			this.value = value;
		}

		public UnitMetric Type
		{
			get { return type; }
		}

		public float Value
		{
			get { return value; }
		}

		/// <summary>
		/// The length in points (1/72 inch). Relative metrics (percent, em, ex, auto) have no
		/// length of their own and cannot be converted.
		/// </summary>
		public float ValueInPoint
		{
			get
			{
				switch (type)
				{
					case UnitMetric.Inch:
						return value * POINTS_PER_INCH;
					case UnitMetric.Centimeter:
						return value * POINTS_PER_INCH / 2.54f;
					case UnitMetric.Millimeter:
						return value * POINTS_PER_INCH / 25.4f;
					case UnitMetric.Point:
						return value;
					case UnitMetric.Pica:
						return value * 12f;
					case UnitMetric.Pixel:
						// CSS pixels: 96 to the inch.
						return value * POINTS_PER_INCH / 96f;
					case UnitMetric.Emus:
						return value / 12700f;
					default:
						throw new InvalidOperationException(string.Format("A length in {0} has no value in points", type));
				}
			}
		}
	}
}
