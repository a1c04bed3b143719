using System.Data;
using TorveNor.Design;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Allows for further custom filtering once the data comes back into the report rather than filtering at the ORM Level
    /// </summary>
    public interface ICustomFilter : IReportFilter
    {
        /// <summary>
        /// Applies decides whether this filter takes part for a definition at all. IncludeRow then
        /// keeps or drops each returned row.
        /// </summary>
        bool Applies(ReportDefinition definition);
        bool IncludeRow(DataRow row);
    }
}
