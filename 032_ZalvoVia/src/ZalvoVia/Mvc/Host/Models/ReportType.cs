/*
 * Defines a flags enum of report features and an enum of eleven report views.
 */
using System;

namespace ZalvoVia.Mvc.Host.Models
{
    [Flags]
    public enum ReportType
    { 
        ReportsWithGrouping = 0,
        ReportsWithSubTotals = 2,
        ReportsWithMatrix = 4,
        /// <summary>
        /// Combines 2 and 4 into 6; the zero-valued grouping member adds no bit.
        /// </summary>
        All = ReportsWithSubTotals | ReportsWithMatrix
    }
    public enum ReportViews
    {
        Default = 0,
        Data = 1,
        Matrix = 2,
        Charts = 3,
        Tiles = 4,
        Blurb = 5,
        Text = 6,
        Calendar = 7,
        Cells = 8,
        Columns = 9,
        Hierarchical = 10
    }
}
