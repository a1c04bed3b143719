using System;
using System.Data;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A custom data source does NOT get to leverage the existing data drivers.
    /// GetData MUST return an row id column that can be used to uniquely
    /// identifies the data row
    /// </summary>
    public interface ICustomReportDataSource : IReportDataSource, ICustomFilter
    {
        /// <summary>
        /// Obsolete. New sources implement GetDataForPage through the paging interface below.
        /// </summary>
        [Obsolete]
        DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex);
    }

    public interface ICustomReportDataSourceWithPaging : ICustomReportDataSource
    {
        /// <summary>
        /// limitCount null means no limit is given. sortingInfo carries the sort. rowHandler is a
        /// per-row callback.
        /// </summary>
        DataTable GetDataForPage(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex, DataPair[] sortingInfo, Func<DataRow, bool> rowHandler);
        /// <summary>
        /// Null means the total row count is unknown.
        /// </summary>
        int? GetTotalNumberOfRows(IReportFilter[] filters);
    }
}
