using System.ComponentModel;

namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Specifies the metric of a value
	/// </summary>
	internal enum UnitMetric
	{
		/// <summary>
		/// The metric is unknown or not defined
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// The metric is a percentage.
		/// </summary>
		Percent,

		/// <summary>
		/// The metric is in inches.
		/// </summary>
		[Description( "in" )]
		Inch,

		/// <summary>
		/// The metric is in centimeters.
		/// </summary>
		[Description( "cm" )]
		Centimeter,

		/// <summary>
		/// The metric is in millimeters
		/// </summary>
		[Description( "mm" )]
		Millimeter,

		/// <summary>
		/// The metric is in em.
		/// </summary>
		[Description( "em" )]
		EM,

		/// <summary>
		/// The metric is in ex.
		/// </summary>
		[Description( "ex" )]
		Ex,

		/// <summary>
		/// The metric is in points (0.0138 inch).
		/// </summary>
		[Description( "pt" )]
		Point,

		/// <summary>
		/// The metric is in picas (12 points).
		/// </summary>
		[Description( "pc" )]
		Pica,

		/// <summary>
		/// The metric is in pixels.
		/// </summary>
		[Description( "px" )]
		Pixel,

		/// <summary>
		/// The metric is in EMU (1 EMU is 1/914400 of inch).
		/// </summary>
		[Description( "emu" )]
		Emus,

		/// <summary>
		/// The metric is automatic.
		/// </summary>
		[Description( "auto" )]
		Auto
	}

}
