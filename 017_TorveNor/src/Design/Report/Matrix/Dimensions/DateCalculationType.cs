/*
 * Date groupings for a dimension, with display labels. The members marked Number come first
 * (values 0 to 3), and the members marked String follow (values 4 to 7), so inserting a member
 * shifts the later values.
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum DateCalculationType
    {
        [Description("Year")]
        ByYear, // Number
        [Description("Hour")]
        ByHourOfDay, // Number
        [Description("Day of Month")]
        ByDayOfMonth, // Number
        [Description("Week")]
        ByWeek, // Number
        [Description("Month")]
        ByMonth, // String
        [Description("Day of Week")]
        ByDayOfWeek, // String
        [Description("Week of Month")]
        ByWeekOfMonth, // String
        [Description("Month and Year")]
        ByMonthAndYear, // String
    };
}
