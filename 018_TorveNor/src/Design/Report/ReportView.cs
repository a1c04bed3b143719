/*
 * Lists the report views with display Descriptions, and ReportViewNames repeats the same strings
 * as constants. Three views display under names unlike their member: Blurb as Rich Text, Text as
 * Text List and Cells as Layout Based View.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Report
{
    public enum ReportView {
        [Description("Data")]
        Data,
        [Description("Matrix")]
        Matrix,
        [Description("Rich Text")]
        Blurb,
        [Description("Text List")]
        Text,
        [Description("Layout Based View")]
        Cells,
        [Description("Calendar")]
        Calendar,
        [Description("Tiles")]
        Tiles,
        [Description("Charts")]
        Charts
    }

    /// <summary>
    /// Each constant equals the Description on the matching ReportView member, so renaming one
    /// without the other makes the two disagree.
    /// </summary>
    public static class ReportViewNames
    {
        public const string DataViewName = "Data";
        public const string ChartsViewName = "Charts";
        public const string MatrixViewName = "Matrix";
        public const string TilesViewName = "Tiles";
        public const string BlurbViewName = "Rich Text";
        public const string TextViewName = "Text List";
        public const string CalendarViewName = "Calendar";
        public const string CellsViewName = "Layout Based View";
    }
}
