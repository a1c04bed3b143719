/*
 * Group action that says whether it applies to a row, and runs on an array of rows.
 */
using System.Data;
using TorveNor.Design.Report;

namespace TorveNor.Design.Report
{
    public interface IReportGroupAction
    {
        bool Applies(DataRow dataRow);
        ReportGroupActionResult Perform(DataRow[] performOnRows);
    }
}
