/*
 * Enum of number format kinds; only FixedPoint carries a Description label.
 */
using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
	public enum NumberFormat
	{
		General,

		Number,

		[Description("Fixed-point")]
		FixedPoint,

		Currency,

		Percent,

		Other
	}
}
