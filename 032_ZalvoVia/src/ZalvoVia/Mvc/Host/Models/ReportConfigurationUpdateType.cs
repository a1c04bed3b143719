/*
 * Lists four report configuration update kinds, such as column width.
 */
using System.Drawing.Design;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum ReportConfigurationUpdateType
    { 
        ColumnWidth,
        PreviewHeightWidth, 
        ActionHeight,
        ChartInfo
    }
}
