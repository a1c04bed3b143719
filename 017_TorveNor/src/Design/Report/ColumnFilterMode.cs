using System.ComponentModel;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// How should a column level filter be applied
    /// </summary>
    public enum ColumnFilterMode
    {
        /// <summary>
        /// No filter applied
        /// </summary>
        [Description("Disabled")]
        Off,
        /// <summary>
        /// The full ReportDefinition should be used.
        /// </summary>
        [Description("Use Report Definition")]
        ReportDefinition,

        /// <summary>
        /// Hidden from property grids by Browsable(false), but kept because stored values may still
        /// use it.
        /// </summary>
        [Browsable(false)]
        [Description("For Current Page")]
        CurrentPage,
        /// <summary>
        /// Use all data
        /// </summary>
        [Description("Entire Data Set")]
        All,
    }
}
