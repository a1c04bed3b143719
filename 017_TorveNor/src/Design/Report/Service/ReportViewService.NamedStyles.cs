using Aspose.Cells;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService
    {
        /// <summary>
        /// The workbook's style of this name; a first call creates it (with the workbook's default
        /// formatting) and registers it under the name, so later lookups through
        /// Workbook.GetNamedStyle, e.g. of "Data Cell" while writing rows, find the same style.
        /// </summary>
        private static Style GetOrCreateStyle(Workbook workbook, string name)
        {
            Style style = workbook.GetNamedStyle(name);
            if (style == null)
            {
                style = workbook.CreateStyle();
                style.Name = name;
            }
            return style;
        }
    }
}
