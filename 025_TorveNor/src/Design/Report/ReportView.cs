/*
 * Report view kinds numbered explicitly 0 to 7, each with a Description for display text. The enum
 * is paired with a class of constant names that repeat those texts.
 */
namespace TorveNor.Design.Report {
    public enum ReportView : int {
        [System.ComponentModel.Description("Data")]
        Data = 0,
        [System.ComponentModel.Description("Matrix")]
        Matrix = 1,
        /// <summary>
        /// Blurb is shown as "Rich Text", and Cells below as "Layout Based View".
        /// </summary>
        [System.ComponentModel.Description("Rich Text")]
        Blurb = 2,
        [System.ComponentModel.Description("Text List")]
        Text = 3,
        [System.ComponentModel.Description("Layout Based View")]
        Cells = 4,
        [System.ComponentModel.Description("Calendar")]
        Calendar = 5,
        [System.ComponentModel.Description("Tiles")]
        Tiles = 6,
        [System.ComponentModel.Description("Charts")]
        Charts = 7,
    }
    /// <summary>
    /// Each constant equals the Description of the matching ReportView member, such as
    /// BlurbViewName "Rich Text" for Blurb. Changing one side without the other leaves them
    /// unequal.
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
