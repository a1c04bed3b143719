/*
 * Filter that gives entity actions for a data row, plus its key fields.
 */
using System.Data;

namespace TorveNor.Design.Report
{
    public interface IReportFilterActionProvider : IReportFilter
    {
        EntityReportAction[] GetEntities(DataRow data);
        string[] GetKeyFields();
    }
}
