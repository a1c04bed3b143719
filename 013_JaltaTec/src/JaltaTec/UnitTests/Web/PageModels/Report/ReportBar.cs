/*
 * Enumerations for report view modes, the smaller set of modes offered on mobile, and pixel or
 * percentage size units.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public enum MobileReportViewMode
    {
        Text,
        Calendar
    }

    public enum ReportViewMode
    {
        Grid,
        Matrix,
        Charts,
        Tiles,
        Blurb,
        Text,
        Calendar,
        Cells,
        Hierarchical,
        Columns
    }

    public enum SizeUnit
    {
        Pixel,
        Percentage
    }
}
