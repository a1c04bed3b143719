/*
 * Serializable length for export layouts: a unit kind plus a number, converted to pixels or points
 * on demand. Pixels and points convert at a ratio of 96 to 72. A percent size is resolved against
 * a total that the caller passes in, and any other kind yields 0. Static helpers build each kind,
 * and Clone copies both fields.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public sealed class ExportDimension
	{
		public ExportDimension()
		{	}

		public ExportDimension(ExportDimensionType type, double size)
		{
			this.DimensionType = type;
			this.Size = size;
		}

		[DataMember]
		public ExportDimensionType DimensionType { get; set; }

		[DataMember]
        public double Size { get; set; }

		public static ExportDimension FromPixels(int pixels)
		{
            return new ExportDimension(ExportDimensionType.Pixels, pixels);
		}

		public static ExportDimension FromPoints(double points)
		{
			return new ExportDimension(ExportDimensionType.Points, points);
		}

		/// <summary>
		/// Each read builds a new instance, so a caller can change the one it gets without
		/// affecting other users of Auto.
		/// </summary>
		public static ExportDimension Auto
		{
			get
			{
				return new ExportDimension(ExportDimensionType.Auto, 0.0);
			}
		}

		/// <summary>
		/// Pixel and point sizes are rounded, while a percent is truncated. For example, 12 points
		/// gives 12 * 96 / 72 = 16 pixels, and 50 percent of 301 gives 150.5, cut to 150.
		/// </summary>
		public int GetPixels(int total)
		{
			if (this.DimensionType == ExportDimensionType.Pixels)
				return (int)(System.Math.Round(this.Size));
			else if (this.DimensionType == ExportDimensionType.Points)
				return (int)(System.Math.Round((double)((double)this.Size * 96 / 72)));
			else if (this.DimensionType == ExportDimensionType.Percent)
				return (int)((double)total / 100 * this.Size);
			else
				return 0;
		}

		/// <summary>
		/// Percent is taken relative to totalPercent and then truncated to a whole number. For
		/// example, a size of 25 against a total of 410 with the default 100 gives 102.5, returned
		/// as 102.
		/// </summary>
		internal double GetPoints(double total, double totalPercent =  100)
		{
            if (this.DimensionType == ExportDimensionType.Points)
                return this.Size;
			else if (this.DimensionType == ExportDimensionType.Pixels)
                return this.Size * 72 / 96;
			else if (this.DimensionType == ExportDimensionType.Percent)
                return (int)((double)total / totalPercent * this.Size);
			else
				return 0;
		}

		public ExportDimension Clone()
		{
			return new ExportDimension( this.DimensionType, this.Size );
		}

		/// <summary>
		/// Only Fixed and Points count as fixed; Pixels, Percent and Auto do not.
		/// </summary>
		public bool IsFixed
		{
			get { return this.DimensionType == ExportDimensionType.Fixed || this.DimensionType == ExportDimensionType.Points; }
		}
	}
}
