/*
 * Builds report results for the designer preview, the viewer and paged fetches, and counts rows
 * for report summaries. Filter values come in as dotted "filter.member" pairs and are written into
 * filter objects. Page parameters, extra folder data and session values, keyed by filter name or
 * by a "*" wildcard, then override them. Preview and view builders copy report settings, give
 * folder-aware filters the folder, and pass the query to FetchResultData.
 * ProcessDataRowsIntoReportOutput turns raw DataRows into one page of ReportRows. Summaries count
 * rows through SQL inside a transaction, or by chaining custom data sources.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// Writes incoming values onto report filters in two passes. The first pass uses the dotted
        /// value names. The second pass runs only when a page context is given, and page and folder
        /// data found there overwrite whatever the first pass set.
        /// </summary>
        internal static void ApplyFilterValues(IEnumerable<IReportFilter> filters, DataPair[] values, string pageContextId)
        {
            // Groups values by filter name. Each entry holds the member-part/value pairs for that
            // filter.
            Dictionary<string, List<DataPair>> filterValues = new Dictionary<string, List<DataPair>>();

            foreach (DataPair dp in values)
            {
                // For example, "Sales.Region" becomes group "Sales" with part "Region". Names with
                // one part or three parts, such as "a.b.c", are skipped.
                string[] filterNames = dp.Name.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (filterNames.Length == 2)
                {
                    if (!filterValues.ContainsKey(filterNames[0]))
                    {
                        filterValues.Add(filterNames[0], new List<DataPair>());
                    }

                    filterValues[filterNames[0]].Add(new DataPair(filterNames[1], dp.OutputValue));
                }
            }
            
            // Empty arrays stand in when there is no page context, so the lookups below see no
            // data and return null.
            DataPair[] pageData = new DataPair[0];
            DataPair[] addData = new DataPair[0];

            if (!string.IsNullOrWhiteSpace(pageContextId))
            {
                pageData = PageService.GetAllPageParameters(pageContextId);
                addData = PageService.GetAdditionalFolderDataForPage(pageContextId);
            }
            foreach (IReportFilter filter in filters)

            {
                // A filter with an empty name gets nothing from either pass.
                if (!string.IsNullOrEmpty(filter.Name))
                {
                    // This check ensures IProcessFilterValues implementation takes precedendce, which 
                    // was the case before
                    if (filter is IProcessFilterValues)
                    {
                        (filter as IProcessFilterValues).ProcessFilterValues(values);
                    }
                    else if (filterValues.ContainsKey(filter.Name))
                    {
                        // A part is first matched to a data member of that name on the filter. If
                        // none exists, the filter's own name is tried as the member name. If
                        // neither matches, the value is dropped without a message.
                        foreach (DataPair dp in filterValues[filter.Name])
                        {
                            string partName = dp.Name;
                            object value = dp.OutputValue;

                            DataMemberAccessor dma = filter.GetType().GetDataMemberAccessor(partName);
                            if (dma == null)
                            {
                                // "legacy" support - this was the case before the new Prefixing stuff was added
                                dma = filter.GetType().GetDataMemberAccessor(filter.Name);
                            }

                            if (dma != null)
                            {
                                log.Debug("setting property '{0}' on filter '{1}' to value '{2}'", dma.Name, filter.Name, value);
                                // An exception thrown here is not caught, so it ends the whole
                                // method. The page-data pass below catches and logs instead.
                                dma.SetValue(filter, value);
                            }
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(pageContextId))
                    {
                        if (filter is IPageContextAwareFilter)
                        {
                            (filter as IPageContextAwareFilter).PageContextId = pageContextId;
                        }

                        // Every data member of the filter is checked against page data, whether or
                        // not the first pass touched it. A null array from the accessor lookup is
                        // treated as no members.
                        DataMemberAccessor[] members = filter.GetType().GetDataMemberAccessorsForClass(true) ?? new DataMemberAccessor[0];
                        foreach (DataMemberAccessor dma in members)
                        {
                            // Page parameters are searched before additional folder data, so a
                            // page parameter wins when both hold the same key.
                            DataPair d = GetFilterDataByFilterKey(dma.Name, pageData, filter.Name);
                            if (d == null)
                            {
                                d = GetFilterDataByFilterKey(dma.Name, addData, filter.Name);
                            }

                            if (d != null)
                            {
                                log.Debug("setting property '{0}' on filter '{1}' to value '{2}'", d.Name, filter.Name, d.OutputValue);
                                try
                                {
                                    dma.SetValue(filter, d.OutputValue);
                                }
                                catch (Exception ex)
                                {
                                    // A failed assignment, for example from a type mismatch, is
                                    // logged and the loop moves on to the next member.
                                    log.Warn(ex, "Error applying filter values");
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the lookup keys in priority order. Member "Region" on filter "Sales" gives
        /// ["Sales.Region", "*.Region"]. A null or empty member name gives no keys, so the caller
        /// finds nothing.
        /// </summary>
        private static string[] GetFilterKey(string dataMemeberAccesorName, string filterName)
        {
            if (string.IsNullOrEmpty(dataMemeberAccesorName))
                return Array.Empty<string>();


            List<string> filterKeys = new() {
                            string.Format("{0}.{1}", filterName, dataMemeberAccesorName), //old filter key maintained for backward compatibility
                            string.Format("*.{0}", dataMemeberAccesorName)}; // generic filter key to be used when role specific filter key isnt available

            return filterKeys.ToArray();

        }

        /// <summary>
        /// Returns the first match from the keys of GetFilterKey. Each key is tried against the
        /// array and then against the client event session before the next key is tried. So
        /// "Sales.Region" found in the session beats "*.Region" found in the array.
        /// </summary>
        private static DataPair GetFilterDataByFilterKey(string dataMemeberAccesorName, DataPair[] pageData, string filterName)
        {
            DataPair dataPair = null;

            // When the array is null or empty, the session is not consulted at all and null is
            // returned.
            if (pageData != null && pageData.Length > 0)
            {
                string[] filterKeys = GetFilterKey(dataMemeberAccesorName, filterName);

                for (int i = 0; i < filterKeys.Length; i++)
                {
                    string filterKey = filterKeys[i];
                    dataPair = pageData.FirstOrDefault(t => t.Name == filterKey);

                    if (dataPair == null)
                        dataPair = PageService.GetPageParameterByClientEventSession(filterKey);

                    if (dataPair != null)
                        break;
                }
            }

            return dataPair;
        }

        /// <summary>
        /// Always throws a LoggedException, whatever the arguments.
        /// </summary>
        public static ViewReportContext BuildViewReportContext(this ReportDefinition report, string folderId, int? limitRows, bool withData = true)
        {
            throw new LoggedException("Obsolete, use xxx method instead ");
        }

        /// <summary>
        /// Builds the designer preview. It copies the report's settings and validation result, then
        /// fetches data without paging and attaches the SQL text and the edit contexts for each
        /// column.
        /// </summary>
        public static DesignReportResultData GetPreview(this ReportDefinition report, string reportContextId, int? limitRows, string folderId = null, bool isRefreshing = false, bool fetchData = true)
        {
            DesignReportResultData result = new DesignReportResultData();
            result.IsRefreshing = isRefreshing;

            result.GenerateRunApi = report.GenerateRunApi;
            result.GeneratedReportApiName = report.GeneratedReportApiName;
            result.GenerateRunStep = report.GenerateRunStep;
            result.GeneratedDataTypeName = report.GeneratedDataTypeName;
            result.TakeSnapshotOnSchedule = report.TakeSnapshotOnSchedule;
            result.SnapshotScheduleStartImmediately = report.SnapshotScheduleStartImmediately;
            result.SnapshotScheduleStartOn = report.SnapshotScheduleStartOn;
            result.SnapshotScheduleHours = report.SnapshotScheduleHours;
            result.SnapshotScheduleMinutes = report.SnapshotScheduleMinutes;
            result.SnapshotScheduleDays = report.SnapshotScheduleDays;
            result.Order = report.Order;
            result.OrderByField = report.OrderByField;
            result.Validation = report.ValidateData();
            result.Name = report.ReportName;
            result.Description = report.ReportDescription;
            result.MatrixDefinition = report.MatrixDefinition;
            result.CellTemplate = report.CellTemplate;
            result.GroupLevelInfo = report.GroupLevelInfo;
            result.UseMainGroupingInTextViews = report.UseMainGroupingInTextViews;
            result.UseAggregationsInTextViews = report.UseAggregationsInTextViews;

            // Returns early when filters are invalid or there are no columns. In that case only
            // the copied settings and validation are filled; general properties, columns, rows and
            // SQL text stay unset.
            if (!result.Validation.FiltersAreValid || !result.Validation.HasColumns)
            {
                return result;
            }

            // The folder is given to folder-aware filters before the SQL statement is built, so
            // the statement can depend on it.
            if (!String.IsNullOrEmpty(folderId))
            {
                foreach (IFolderAwareFilter filter in (report.Filters ?? new IReportFilter[0]).OfType<IFolderAwareFilter>())
                {
                    filter.FolderId = folderId;
                }
            }
            
            CompositeSelectStatement select = report.GetSqlStatement();

            FillGeneralProperties(reportContextId, report, result);
            result.UsePaging = false;

            List<Tuple<string, SortOrder>> sortBy = new List<Tuple<string, SortOrder>>();

            List<ReportFieldInfo> reportFields = new List<ReportFieldInfo>();
            // Columns that are not inline and have a sort order become "Table.Field" sort keys,
            // for example ("Orders.Amount", Descending). Inline columns are not sorted and are
            // listed in InlineFields instead.
            foreach (ReportColumn column in report.Columns)
            {
                if (column.InlineField == null)
                {
                    if (column.SortingOrder != SortOrder.None)
                    {
                        sortBy.Add(new Tuple<string, SortOrder>(String.Format("{0}.{1}", column.FieldData.TableName, column.FieldData.Name), column.SortingOrder));
                    }
                }
                else
                {
                    reportFields.Add(new ReportFieldInfo()
                    {
                        FieldName = column.FieldData.Name,
                        DisplayName = column.Title,
                        DecisionsType = new QuameVex(column.FieldData.DataType)
                    });
                }
            }
            result.InlineFields = reportFields.ToArray();

            try
            {
                // The sort keys go to FetchResultData with page index 0. Passing fetchData false
                // lets the caller skip the data fetch.
                FetchResultData(report, result, limitRows, false, null, sortBy, 0, true, fetchData);
            }
            catch (Exception ex)
            {
                // On failure the message is kept in the result. The columns are rebuilt from the
                // report definition, so the preview can still show headers.
                log.Warn(ex, "");
                result.ErrorMessage = ex.Message;
                List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();
                foreach (var column in report.Columns)
                {
                    var columnInfo = new ReportColumnInfo(column);
                    reportColumns.Add(columnInfo);
                }
                result.Columns = reportColumns.ToArray();
            }

            // When there is no driver, no statement, or a custom data source, the SQL text comes
            // from the first SQL custom data source. If there is none, or it returns empty SQL, a
            // fixed placeholder text is shown.
            if (report.DatabaseDriver == null || select == null || report.UsesCustomDataSource())
            {
                string errMessage = string.Empty;
                var DataSources = report.GetCustomDataSources();
                if(!ArrayUtilities.IsEmpty(DataSources))
                {
                    var sqlDataSource = DataSources.Where(s => s is ISQLCustomReportDataSource).FirstOrDefault();
                    if (sqlDataSource != null)
                    {
                        errMessage = (sqlDataSource as ISQLCustomReportDataSource).GetSql();
                    }
                }
                result.SQLText = string.IsNullOrEmpty(errMessage) ? "No SQL Report - No Statement Available" : errMessage;
            }
            else
            {
                result.SQLText = select.GetSql(report.DatabaseDriver.Driver);
            }

            // Only columns marked as able to edit their source object get an edit context. The
            // context is found from the report context and the column id.
            foreach (ReportColumnInfo info in result.Columns)
            {
                if (info.CanEditSourceObject)
                {
                    info.ObjectContextID = GetEditContextForField(reportContextId, info.Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds viewer output with no grouping or sorting overrides, starting at page index 0.
        /// Any failure, including one in FillGeneralProperties, is wrapped in a LoggedException.
        /// </summary>
        public static ViewReportResultData GetViewResultReportData(this ReportDefinition report, string reportContextId, string folderId, int? limitRows, bool respectPaging = true)
        {
            try
            {
                ViewReportResultData result = new ViewReportResultData();

                if (!string.IsNullOrEmpty(folderId))
                {
                    foreach (IFolderAwareFilter filter in (report.Filters ?? new IReportFilter[0]).OfType<IFolderAwareFilter>())
                    {
                        filter.FolderId = folderId;
                    }
                }

                FillGeneralProperties(reportContextId, report, result);
                FetchResultData(report, result, limitRows, true, null, null, 0, true, true);

                return result;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error generating preview", ex);
            }
        }
        /// <summary>
        /// Fetches one page of data inside a "PagedData" transaction on the report's database
        /// server.
        /// </summary>
        public static PagedResultData GetPagedReportData(this ReportDefinition report, int? limitRows, int pageIndex, bool? usePaging, int rowsperPage, List<string> groupBy, List<Tuple<string, SortOrder>> sortBy)
        {
            IDatabaseServer databaseServer = GetDatabaseServerForReport(report);
            // The transaction starts before the try block. The finally block commits it on both
            // success and failure.
            databaseServer.StartTransaction(IsolationLevel.Chaos, "PagedData");
            try
            {
                ViewReportResultData result = new ViewReportResultData();
                // A null usePaging falls back to the report's own paging setting.
                result.UsePaging = usePaging ?? report.UsePaging;
                result.RowsPerPage = rowsperPage;
                result.ClientGroupBy = report.ClientGroupBy;
                // The page index returned by FetchResultData replaces the requested one, and that
                // returned value is the one reported back.
                pageIndex = FetchResultData(report, result, limitRows, true, groupBy, sortBy, pageIndex, true, true);

                return new PagedResultData
                {
                    Rows = result.Rows,
                    PageIndex = pageIndex,
                    RowsPerPage = result.RowsPerPage,
                    TotalRows = result.TotalRows,
                    PageCount = result.PagesCount
                };
                
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error generating preview", ex);
            }
            finally
            {
                databaseServer.Commit("PagedData");
            }
        }

        /// <summary>
        /// General properties are filled before the rows are processed, so the row step works on a
        /// result that already holds them.
        /// </summary>
        internal static ViewReportResultData BuildReportResultData(string reportContextId, ReportDefinition report, DataRow[] rows, int pageIndex = 0)
        {
            ViewReportResultData data = new ViewReportResultData();
            FillGeneralProperties(reportContextId, report, data);
            ProcessDataRowsIntoReportOutput(report, data, rows, pageIndex);

            return data;
        }
        /// <summary>
        /// Builds columns and then one page of rows from already fetched DataRows.
        /// </summary>
        internal static void ProcessDataRowsIntoReportOutput(ReportDefinition report, ViewReportResultData result, DataRow[] dataRows, int pageIndex = 0)
        {
            List<ReportRow> rows = new List<ReportRow>();
            List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();
            foreach (var column in report.Columns)
            {
                reportColumns.Add(new ReportColumnInfo(column));
            }

            // Subtotal fields that are not shown as columns are added as hidden columns. This
            // keeps their values in each row's data. Fields not found among the available fields
            // are skipped.
            foreach (var subTotalField in report.SubTotals)
            {
                if (report.GetColumnByField(subTotalField.FieldName) == null)
                {
                    var field = report.GetAvailableFields(true).FirstOrDefault(item => item.Name == subTotalField.FieldName);
                    if (field != null)
                    {
                        ReportColumnInfo reportColumnInfo = new ReportColumnInfo(new ReportColumn(field));
                        reportColumnInfo.IsVisible = false;
                        reportColumns.Add(reportColumnInfo);
                    }
                }
            }

            result.Columns = reportColumns.ToArray();

            IEnumerable<IReportFilterActionProvider> actionProviders = GetActionProviders(report);

            // The window is chosen by the report's UsePaging flag, not by the result's. For
            // example, with 25 rows, RowsPerPage 10 and pageIndex 2, start is 20 and end is 30,
            // clamped to 25, so 5 rows are output. If start is past the end, no rows are output.
            int start = pageIndex * result.RowsPerPage;
            int end = report.UsePaging ? (start + result.RowsPerPage) : dataRows.Length;

            if (end > dataRows.Length)
                end = dataRows.Length;

            //Now Load the Data:
            for (int i = start; i < end; i++)
            {
                DataRow row = dataRows[i];
                List<DataPair> data = new List<DataPair>();
                foreach (var column in result.Columns)
                {
                    // Every column, including hidden subtotal columns, adds one DataPair to the
                    // row. The field name is used as both the source name and the output name, and
                    // the type is looked up from the column's full type name.
                    data.Add(report.BuildDataPairFromObject(row, column.FieldName, column.FieldName, TypeUtilities.FindTypeByFullName(column.FullTypeName)));
                }

                ReportRow reportRow = new ReportRow()
                {
                    Data = data.ToArray()
                };

                // When there are action providers, each row collects the entities from all
                // providers, and duplicates are removed with Distinct. When the providers value is
                // null, EntityActions is left unset.
                if (actionProviders != null)
                {
                    reportRow.EntityActions = new EntityReportAction[] { };
                    foreach (IReportFilterActionProvider actionProvider in actionProviders)
                    {
                        reportRow.EntityActions = reportRow.EntityActions.Concat(actionProvider.GetEntities(row)).ToArray();
                    }
                    var distinctEntities = reportRow.EntityActions.Distinct();
                    reportRow.EntityActions = distinctEntities.ToArray();
                }
                rows.Add(reportRow);
            }

            result.Rows = rows.ToArray();

            // TotalRows is set to the number of rows output only when nothing set it earlier.
            if (result.TotalRows == 0)
            {
                result.TotalRows = rows.Count;
            }

            // Summary text is merged only when the template is not empty and not empty HTML.
            if (!String.IsNullOrEmpty(report.ReportDefaultSummary) && !StringUtils.IsHTMLEmpty(report.ReportDefaultSummary) && result.Rows != null)
            {
                // we want to see real datatype information at the code level, so 
                // we're bypassing the string forro readable, using the MergeDataUtility 
                // directly
                foreach (var row in result.Rows)
                    row.PreviewText = MergeDataUtility.GetRawMergedString(report.ReportDefaultSummary, row.Data.ToDictionary(dp => dp.Name, dp => dp.OutputValue));
                
            }

        }

        /// <summary>
        /// Counts rows for a report. A null report, or a report with neither SQL nor custom data
        /// sources, gets a summary with default values.
        /// </summary>
        public static ReportSummary GetSummary(ReportDefinition report, ReportDefinition historicalSource)
        {
            ReportSummary summary = new ReportSummary();
            if (report == null)
                return summary;
            if (report.UsesSqlDataSources())
            {
                IDatabaseServer dbServer = GetDatabaseServerForReport(report);
                // Both counts run on the read connection of one "Summary" transaction, which is
                // committed in the finally block even when a count fails.
                ConnectionInfo connInfo = dbServer.StartTransaction(IsolationLevel.Chaos, "Summary");
                try
                {
                    // Casting to int assumes the count fits in an int. The historical count uses
                    // the historical report's own driver.
                    summary.TotalRows = (int)report.GetSqlStatement().GetQueryCount(connInfo.ReadConnection, report.DatabaseDriver.Driver);
                    if (historicalSource != null)
                    {
                        summary.HistoricalValue = (int)historicalSource.GetSqlStatement().GetQueryCount(connInfo.ReadConnection, historicalSource.DatabaseDriver.Driver);
                    }
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Error generating preview.", ex);
                }
                finally
                {
                    dbServer.Commit("Summary");
                }
            }
            else if (report.UsesCustomDataSource())
            {
                DataTable dt = null;
                // Custom data sources are chained: the first receives null, and each later one
                // receives the table returned by the one before it. Custom filters then run on the
                // final table. This path sets no historical value.
                foreach (ICustomReportDataSource dataSource in report.GetCustomDataSources())
                {
                    dt = dataSource.GetData(dt, report.Filters, report.RowsPerPage, 0);
                }
                dt = RunCustomFilters(report.Filters, dt, true);

                summary.TotalRows = dt.Rows.Count;
            }

            return summary;
        }

        /// <summary>
        /// Takes the live count from GetSummary. When both a snapshot type and a name are given,
        /// HistoricalValue is replaced by the number of stored snapshot rows whose snapshot_name
        /// equals that name.
        /// </summary>
        public static ReportSummary GetReportSummaryBySnapshot(ReportDefinition report, Type snapshotType, string snapshotName)
        {
            ReportSummary summary = GetSummary(report, null);

            if (snapshotType != null && snapshotName != null)
            {
                DynamicORM orm = new DynamicORM();
                SimpleSelectStatement statement = orm.GetSelectStatement(snapshotType, false, false);
                statement.WhereSets.Add(new AndWhereSet(
                    new FieldWhereCondition("snapshot_name", QueryMatchType.Equals, snapshotName)
                ));
                summary.HistoricalValue = (int)orm.RunQueryForCount(statement);
            }

            return summary;
        }


    }
}
