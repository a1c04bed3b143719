/*
 * Output styles for report text; the zero value, and so an unset field, is Blurb, not Default or
 * None.
 */
namespace TorveNor.Design.Report.Service.Comunication
{
    public enum ReportTextOutputType
    {
        Blurb,
        Text,
        Cells,
        Default,
        Tiles,
        Calendar,
        Data,
        Matrix,
        None,
        Hierarchical,
        Columns,
        MediaEntity,
        ExcelEntity
    }
}
