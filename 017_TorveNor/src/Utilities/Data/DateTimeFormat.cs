using System;
using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A DateTime format type
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// Short Date and Time, for example; 7/26/2016 11:33:27 AM
        /// </summary>
        [Description("Short Date and Time")]
        ShortDateTime,
        /// <summary>
        /// Short Date, for example; 7/26/2016
        /// </summary>
        [Description("Short Date")]
        ShortDate,
        /// <summary>
        /// Full Date, for example; Tuesday, July 26, 2016
        /// </summary>
        [Description("Full Date")]
        LongDate,
        /// <summary>
        /// Short Time, for example; 11:33
        /// </summary>
        [Description("Short Time")]
        ShortTime,
        /// <summary>
        /// Full Time, for example; 11:33:27
        /// </summary>
        [Description("Full Time")]
        LongTime,
        /// <summary>
        /// Long Date and Time, for example; 7/26/2016 11:36
        /// </summary>
        [Description("Long Date and Time")]
        LongDateTime,
        /// <summary>
        /// Full Date and Time, for example; Tuesday, July 26, 2016 11:36:24 AM
        /// </summary>
        [Description("Full Date and Time")]
        FullDateTime,
        /// <summary>
        /// Year and Month, for example; July 2016
        /// </summary>
        [Description("Year and Month")]
        YearMonth,
        /// <summary>
        /// Month and Day, for example; July 26
        /// </summary>
        [Description("Month and Day")]
        MonthDay,
        /// <summary>
        /// Year, for example; 2016
        /// </summary>
        [Description("Year")]
        Year,
        /// <summary>
        /// Month, for example; July
        /// </summary>
        [Description("Month")]
        Month,
        /// <summary>
        /// Day, for example; 26
        /// </summary>
        [Description("Day")]
        Day,
        /// <summary>
        /// Other
        /// </summary>
        [Description("Other")]
        Other,

        /// <summary>
        /// This member has no XML doc comment, unlike the others in this enum.
        /// </summary>
        [Description("Date")]
        Date,
        /// <summary>The culture's default date and time pattern.</summary>
        Default,
        /// <summary>The culture's default date followed by its time.</summary>
        DefaultDateWithTime
    }
}
