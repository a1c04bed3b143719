/*
 * Enum of date and time display styles, each labelled by its Description attribute. Members take
 * values from zero in declaration order, ShortDateTime 0 through Other 12, so inserting a member
 * shifts every later value.
 */
using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
	public enum DateTimeFormat
	{
		[Description("Short Date and Time")]
		ShortDateTime,

		[Description("Short Date")]
		ShortDate,

		[Description("Full Date")]
		LongDate,

		[Description("Short Time")]
		ShortTime,

		[Description("Full Time")]
		LongTime,

		[Description("Long Date and Time")]
		LongDateTime,

		[Description("Full Date and Time")]
		FullDateTime,

		[Description("Year and Month")]
		YearMonth,

		[Description("Month and Day")]
		MonthDay,

		[Description("Year")]
		Year,

		[Description("Month")]
		Month,

		[Description("Day")]
		Day,

		[Description("Other")]
		Other
	}
}
