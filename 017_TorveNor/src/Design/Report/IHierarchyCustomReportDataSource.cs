using TorveNor.Design.Report;
using System.Data;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A custom data source does NOT get to leverage the existing data drivers.
    /// GetData MUST return an row id column that can be used to uniquely
    /// identifies the data row
    /// </summary>
    public interface IHierarchyCustomReportDataSource : ICustomReportDataSource
    {
        /// <summary>
        /// HasSubItems lets the view show an expander before GetSubItems loads any children.
        /// </summary>
        bool HasSubItems(DataRow parent, DataTable currentTable, IReportFilter[] filters);
        DataTable GetSubItems(DataRow parent, DataTable currentTable, IReportFilter[] filters);
    }
}
