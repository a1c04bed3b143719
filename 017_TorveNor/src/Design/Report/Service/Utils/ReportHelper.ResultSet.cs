/*
 * Turns report definitions into row sets for the designer and for text output. FetchResultData
 * loads a table through LoadDesignerDataTable and, for custom sources, re-sorts its view in memory
 * from BuildSortByList. It computes the aggregation matrix when grouping or subtotals exist, maps
 * report columns onto table columns, then builds one ReportRow per visible row with values,
 * colors, calculated fields, entity actions and preview text. The text path runs the SQL statement
 * through FillTextOutputTable and converts every row in GetTextOutputReportRows. RunCustomFilters
 * removes rows in place, and the result-set helpers toggle InResultSet on a statement's field
 * definitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using Newtonsoft.Json;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Properties;
using Newtonsoft.Json.Converters;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// ReportHelper is a utility class for working with reports  
    /// </summary>
    public static partial class ReportHelper
    {
        /// <summary>
        /// Fills result with columns, rows, aggregation data and TotalRows for one page, and always
        /// returns pageIndex unchanged; the early exits below leave result untouched.
        /// </summary>
        private static int FetchResultData(ReportDefinition report, 
            ViewReportResultData result, int? limitRows, bool exposeActions, List<string> groupBy, List<Tuple<string, SortOrder>> sortBy,
            int pageIndex = 0, bool respectPaging = true, bool fetchData = true)
        {
            if (result == null)
            {
                return pageIndex;
            }
            if (!report.HasDataSourcesOrFilters())
            {
                return pageIndex;
            }

            // Null lists become empty ones because BuildSortByList calls groupBy.ToArray() and
            // enumerates sortBy.
            if (groupBy == null)
            {
                groupBy = new List<string>();
            }
            if (sortBy == null)
            {
                sortBy = new List<Tuple<string, SortOrder>>();
            }

            DataTable dataTable = null;
            // With fetchData false the table has no columns and no rows, so no column mapping
            // happens and the row loop runs zero times.
            if (fetchData)
            {
                if (respectPaging)
                {
                    // Under paging, limitRows is passed as the rows-per-page value together with
                    // pageIndex; otherwise the whole source is loaded from page zero.
                    dataTable = LoadDesignerDataTable(report, limitRows, pageIndex);
                }
                else
                {
                    dataTable = LoadDesignerDataTable(report, null);
                }
            }
            else
            {
                dataTable = new DataTable();
            }

            if (report.UsesCustomDataSource())
            {
                // Builds a DataView sort expression that replaces the one LoadDesignerDataTable
                // set; a null order counts as ascending. Example: (Name, Ascending) and (Amount,
                // Descending) give "Name, Amount DESC, ", trimmed below to "Name, Amount DESC".
                var dvSortSb = new StringBuilder();
                foreach (var pair in BuildSortByList(report, groupBy, sortBy))
                {
                    // The second can be null, is present in grouping for some reason, we don't know why
                    if (!pair.Item2.HasValue || pair.Item2.Value == ORMResultOrder.Ascending)
                    {
                        dvSortSb.AppendFormat("{0}, ", pair.Item1.Name);
                    }
                    else
                    {
                        dvSortSb.AppendFormat("{0} DESC, ", pair.Item1.Name);
                    }
                }
                if(dvSortSb.Length > 0)
                {
                    dvSortSb.Remove(dvSortSb.Length - 2, 2); // Remove comma and empty space after the last sort query part
                    dataTable.DefaultView.Sort = dvSortSb.ToString();
                }
            }

            // The matrix is computed over the whole loaded table, before the page slice below is
            // taken.
            if(report.HasGrouping || !(report.SubTotals.IsEmpty()))
            {
                MatrixDefinition reportMatrixDefinition = ReportMatrixHelper.GetAggregationMatrixDefinition(report);
                result.ReportAggregationData = ReportMatrixHelper.ComputeMatrix(reportMatrixDefinition, dataTable);
            }

            List<ReportRow> reportRows = new List<ReportRow>();
            List<ReportColumnInfo> reportColumnInfo = new List<ReportColumnInfo>();

            // A field used by several report columns appears in the table with numeric suffixes;
            // the n-th such column claims the column named FieldName plus n. Example: two "Amount"
            // columns with table columns Amount and Amount1: the first finds no suffix 0 and keeps
            // "Amount", the second counts one earlier match and becomes "Amount1". Suffixes that
            // don't parse as integers, such as "AmountTotal", are skipped.
            foreach (ReportColumn reportColumn in report.Columns)
            {
                ReportColumnInfo rci = new ReportColumnInfo(reportColumn);
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    if (dataTable.Columns[i].ColumnName.StartsWith(rci.FieldName))
                    {
                        string rest = dataTable.Columns[i].ColumnName.Remove(0, rci.FieldName.Length);
                        if (!string.IsNullOrEmpty(rest))
                        {
                            int index = 0;
                            if (int.TryParse(rest, out index))
                            {
                                // Counts earlier entries by their original report field name, not
                                // by the suffixed name they may have been given.
                                if (reportColumnInfo.Count(item => item.ReportColumn?.FieldName == reportColumn.FieldName) == index)
                                {
                                    rci.FieldName = dataTable.Columns[i].ColumnName;
                                    break;
                                }
                            }
                        }
                    }
                }
                reportColumnInfo.Add(rci);
            }

            result.Columns = reportColumnInfo.ToArray();

            IEnumerable<IReportFilterActionProvider> actionProviders = null;

            if (exposeActions)
            {
                actionProviders = GetActionProviders(report);
            }

            // Without paging the page size is 1, so start equals pageIndex. Example: pageIndex 2
            // with 25 rows per page gives start 50 and end 75.
            int start = pageIndex * ((respectPaging && result.UsePaging ? result.RowsPerPage : 1));
            // A total already set by the caller is kept; otherwise it counts all rows of the
            // underlying table, not just this page.
            if (result.TotalRows == 0)
            {
                result.TotalRows = dataTable.DefaultView.Table.Rows.Count;
            }
            int end = (respectPaging && result.UsePaging ? start + result.RowsPerPage : dataTable.DefaultView.Table.Rows.Count);
            // limitRows sets end directly rather than relative to start, and the clamp below keeps
            // it within the row count. Example: 500 rows with limitRows 1000 ends at 500.
            if (limitRows.HasValue)
            {
                end = limitRows.Value;
            }
            if (end > dataTable.DefaultView.Table.Rows.Count)
            {
                end = dataTable.DefaultView.Table.Rows.Count;
            }

            // Preview text is built only when the default summary is non-empty and
            // MergeDataUtility does not treat it as empty.
            bool usePreview = !String.IsNullOrEmpty(report.ReportDefaultSummary) && !MergeDataUtility.IsEmpty(report.ReportDefaultSummary);

            for (int i = start; i < end; i++)
            {
                // Rows are read through the DefaultView, so index i follows the view's sort order,
                // not the table's insertion order.
                DataRowView drv = dataTable.DefaultView[i];
                ReportRow row = new ReportRow();

                List<DataPair> dataPairList = new List<DataPair>();
                HashSet<string> knownFieldSet = new HashSet<string>();

                List<DataPair> cellDataPairList = new List<DataPair>();
                // Only rules with an existing rule id or an existing flow id are run; the first
                // one returning colors wins. If none does, RowColors stays null, and a null rule
                // list is treated as empty.
                if (report.UseRowColoring)
                {
                    foreach (var rule in report.RowColorRules?.Where(rule => rule != null && 
                                                                     ((!String.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) || 
                                                                      (rule.FlowExists && !String.IsNullOrWhiteSpace(rule.ColorFlowId)))) ?? new ReportRuleColor[0])
                    {
                        row.RowColors = RunReportColorRule(rule, drv.Row);
                        if (row.RowColors != null)
                        {
                            break;
                        }
                    }
                }

                // The set holds the mapped names, including any numeric suffix chosen above, and
                // is rebuilt for every row.
                foreach (ReportColumnInfo colInfo in reportColumnInfo)
                {
                    knownFieldSet.Add(colInfo.FieldName);
                }
                // Table columns are matched case-insensitively, but each pair is named with the
                // report's spelling. For columns with coloring, the first rule returning colors
                // adds one cell-color pair under that name.
                foreach (DataColumn col in dataTable.DefaultView.Table.Columns)
                {
                    if (knownFieldSet.Contains(col.ColumnName, StringComparer.OrdinalIgnoreCase))
                    {
                        string colName = knownFieldSet.First(f => f.Equals(col.ColumnName,  StringComparison.OrdinalIgnoreCase));
                        ReportColumnInfo colInfo = result.Columns.FirstOrDefault(c => string.Equals(c.FieldName, colName, StringComparison.OrdinalIgnoreCase));
                        if (colInfo != null && colInfo.ReportColumn != null)
                        {
                            dataPairList.Add(report.BuildDataPairFromObject(drv.Row, col.ColumnName, colName, colInfo.ReportColumn.FieldData.DataType));
                            if (colInfo.ReportColumn.UseRowColoring)
                            {
                                foreach (var rule in colInfo.ReportColumn.ColorRules?.Where(rule => rule != null && 
                                                                                              ((!String.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) || 
                                                                                               (rule.FlowExists && !String.IsNullOrWhiteSpace(rule.ColorFlowId)))) ?? new ReportRuleColor[0])
                                {
                                    var colors = RunReportColorRule(rule, drv.Row);
                                    if (colors != null)
                                    {
                                        cellDataPairList.Add(new DataPair
                                        {
                                            Name = colName,
                                            OutputValue = colors,
                                        });
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Calculated inline fields apply only to custom sources. A field that throws is
                // logged and skipped, and one whose name matches an existing pair is dropped, so
                // column values win over calculated ones.
                if (report.UsesCustomDataSource() && report.InlineCalcFields != null && report.InlineCalcFields.Length > 0)
                {
                    foreach (InlineField calcField in report.InlineCalcFields)
                    {
                        try
                        {
                            AddWithDuplicateCheck(report.BuildDataPairFromObject(calcField.Calc(drv.Row), calcField.Name, calcField.DataType), dataPairList);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, "could not add field data");
                        }
                    }
                }

                row.Data = dataPairList.ToArray();
                row.CellColors = cellDataPairList.ToArray();

                // Entities from every provider are concatenated, then duplicates are removed using
                // EntityReportAction's equality.
                if (actionProviders != null)
                {
                    row.EntityActions = new EntityReportAction[0];
                    foreach (IReportFilterActionProvider p in actionProviders)
                    {
                        row.EntityActions = row.EntityActions.Concat(p.GetEntities(drv.Row)).ToArray();
                    }
                    var entities = row.EntityActions.Distinct();
                    row.EntityActions = entities.ToArray();
                }

                if (usePreview)
                {
                    // Preview text merges the summary template with this row's output values,
                    // text values sanitized of HTML; ToDictionary throws if two pairs share a name.
                    row.PreviewText = MergeDataUtility.GetRawMergedString(
                        report.ReportDefaultSummary,
                        row.Data.ToDictionary(dp => dp.Name, dp => dp.OutputValue is string text ? StringUtils.SanitizeHtml(text) : dp.OutputValue));
                }

                // RowId is set before the custom sort below, so each row keeps its original view
                // position after being reordered.
                row.RowId = i;

                reportRows.Add(row);
            }
            // Only the first column with a non-empty specific-value list drives the reorder. Empty
            // values compare equal to anything, listed values come before unlisted ones, and
            // listed values follow list order. Example: with list [High, Low], Low precedes
            // Medium, and High precedes Low (index 0 against 1). List.Sort is unstable, so rows
            // comparing equal can change relative order.
            ReportColumn colWithCustomSortOrder = report.Columns.FirstOrDefault(c => c.SpecificValueSort.IsNotEmpty());
            if (colWithCustomSortOrder != null)
            {
                reportRows.Sort((row, row2) =>
                {
                    string r1 = row.Data.FirstOrDefault(r => r.Name == colWithCustomSortOrder.FieldName)?.OutputValue?.ToString();
                    string r2 = row2.Data.FirstOrDefault(r => r.Name == colWithCustomSortOrder.FieldName)?.OutputValue?.ToString();
                    if (String.IsNullOrEmpty(r1) || String.IsNullOrEmpty(r2))
                    {
                        return 0;
                    }
                    if (colWithCustomSortOrder.SpecificValueSort.Contains(r1) && !colWithCustomSortOrder.SpecificValueSort.Contains(r2))
                    {
                        return -1;
                    }
                    if (!colWithCustomSortOrder.SpecificValueSort.Contains(r1) && colWithCustomSortOrder.SpecificValueSort.Contains(r2))
                    {
                        return 1;
                    }
                    int r1RowInSortOrder = colWithCustomSortOrder.SpecificValueSort.ToList().IndexOf(r1);
                    int r2RowInSortOrder = colWithCustomSortOrder.SpecificValueSort.ToList().IndexOf(r2);
                    return r1RowInSortOrder.CompareTo(r2RowInSortOrder);
                });
            }
            result.Rows = reportRows.ToArray();
            // Falls back to the number of rows built when neither the caller nor the table gave a
            // non-zero total.
            if (result.TotalRows == 0)
            {
                result.TotalRows = reportRows.Count;
            }

            return pageIndex;
        }

        /// <summary>
        /// Builds a design-time context whose rows-per-page is limitRows. SQL sources are checked
        /// before custom ones, and null comes back when the report uses neither. The definition's
        /// sort is then applied to the table's default view.
        /// </summary>
        internal static DataTable LoadDesignerDataTable(ReportDefinition report, int? limitRows, int pageIndex = 0)
        {
            DataTable dataTable = null;
            var reportViewContext = new ReportViewContext(report);
            reportViewContext.DesignTime = true;
            reportViewContext.Configuration.RowsPerPage = limitRows;

            if (report.UsesSqlDataSources())
            {
                dataTable = FetchFromDataSource(reportViewContext, pageIndex);
            }
            else if (report.UsesCustomDataSource())
            {
                dataTable = FetchFromCustomSource(reportViewContext, pageIndex);
            }
            if (dataTable != null)
            {
                DataView dfView = dataTable.DefaultView;
                string sortExpression = ApplySortingFromDefinition(report);
                dfView.Sort = sortExpression;
            }
            return dataTable;
        }

        /// <summary>
        /// Names are compared case-sensitively, and the first pair with a given name is kept.
        /// </summary>
        private static void AddWithDuplicateCheck(DataPair calculatedPair, List<DataPair> listToAdd)
        {
            if (!listToAdd.Exists(item => item.Name.Equals(calculatedPair.Name)))
            {
                listToAdd.Add(calculatedPair);
            }
        }

        /// <summary>
        /// FillResult
        /// </summary>
        public static DataTable FillTextOutputTable(ReportDefinition report, int? limitRows)
        {
            // Runs the report's SQL statement on the read connection of a transaction named
            // "FillText" and returns the first result table. Any failure is rethrown as a
            // LoggedException.
            DataTable dataTable = null;
            CompositeSelectStatement jss = report.GetSqlStatement();
            var dbServer = GetDatabaseServerForReport(report);
            IDbConnection connection = dbServer.StartTransaction(IsolationLevel.Chaos, "FillText").ReadConnection;
            
            // Top caps the number of rows the statement returns; without a limit every row is
            // fetched.
            if (limitRows.HasValue)
            {
                jss.Top = limitRows.Value;
            }
            
            try
            {
                dataTable = jss.FillResult(connection, report.DatabaseDriver.Driver).Tables[0];
            }
            catch (Exception e)
            {
                throw new LoggedException("Error generating matrix.", e);
            }
            finally
            {
                // Commit runs in finally, so the transaction opened above is ended whether the
                // fill succeeds or throws.
                dbServer.Commit("FillText");
            }
            return dataTable;
        }

        /// <summary>
        /// This method will no longer be supporting text output.  Use GetViewResultReportData, which is the method that
        /// is called in order to retrieve the DataTable representation of the report
        /// </summary>
        [Obsolete("Method will be removed in the next release")]
        internal static ReportTextOutput[] GetReportTextOutput(string reportContextId, ReportDefinition rep, ReportTextOutputType type,
            string folderId)
        {
            using (ProfilerService.StartProfile(ProfilerType.Service, rep.ReportName))
            {
                if (rep == null)
                {
                    throw new ArgumentNullException(nameof(rep));
                }

                // Column info comes from the view result, while the rows come from a separate
                // query below with no row limit.
                ViewReportResultData datatableData = GetViewResultReportData(rep, reportContextId, folderId, null);

                ReportRow[] rows = GetTextOutputReportRows(rep, null);

                // Blurb and Text choose their own summary templates, and any other type falls
                // through to the default summary.
                switch (type)
                {
                    case ReportTextOutputType.Blurb:
                        return CreateTextOutput(rep.ReportBlurbSummary, rows, datatableData.Columns, folderId);
                    case ReportTextOutputType.Text:
                        return CreateTextOutput(rep.ReportTextSummary, rows, datatableData.Columns, folderId);
                }
                return CreateTextOutput(rep.ReportDefaultSummary, rows, datatableData.Columns, folderId);
            }
        }

        // This method is specifically designed for emails, scheduled or printing and output.
        // It cannot be used as the "normal" data retrieval method, the number of rows
        // can be limited via the top attribute.
        // The return object is also a very limited object which severely limits the styling capabilities,
        // field-level control, etc.
        [Obsolete("Method will be removed in the next release")]
        internal static ReportRow[] GetTextOutputReportRows(ReportDefinition rep, int? limitRows)
        {
            DataTable dataTable = null;
            List<ReportRow> result = new List<ReportRow>();

            // Rows come straight from the SQL statement, with no paging, sorting or custom
            // filtering applied here.
            dataTable = FillTextOutputTable(rep, limitRows);
            
            IEnumerable<IReportFilterActionProvider> actionProviders = GetActionProviders(rep);
            
            for (int i = 0, end = dataTable.Rows.Count; i < end; i++)
            {
                DataRow dr = dataTable.Rows[i];
                List<DataPair> outputDataCollection = new List<DataPair>();

                // Every table column becomes a pair under its own name, not only the report's
                // columns. The data type is null when no report column matches the field.
                foreach (DataColumn ds in dataTable.Columns)
                {
                    ReportColumn column = rep.GetColumnByField(ds.ColumnName);

                    Type colType = (column != null ? column.FieldData.DataType : null);
                    outputDataCollection.Add(rep.BuildDataPairFromObject(
                        dr,
                        ds.ColumnName,
                        ds.ColumnName,
                        colType));
                }

                ReportRow row = new ReportRow()
                {
                    Data = outputDataCollection.ToArray()
                };

                if (actionProviders != null)
                {
                    row.EntityActions = new EntityReportAction[0];
                    foreach (IReportFilterActionProvider p in actionProviders)
                    {
                        row.EntityActions = row.EntityActions.Concat(p.GetEntities(dr)).ToArray();
                    }
                    var entities = row.EntityActions.Distinct();
                    row.EntityActions = entities.ToArray();
                }

                result.Add(row);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Keeps filters that are ICustomFilter but not ICustomReportDataSource. Grouping filters
        /// always run, while other filters run only if includeSqlFilters is set, they are not SQL
        /// filters, or they are calculated. The same table is modified in place and returned.
        /// </summary>
        internal static DataTable RunCustomFilters(IEnumerable<IReportFilter> filters, DataTable result, bool includeSqlFilters)
        {
            List<ICustomFilter> customFilters = new List<ICustomFilter>();
            foreach (IReportFilter filter in filters)
            {
                if (!(filter is ICustomReportDataSource) && filter is ICustomFilter)
                {
                    // We need to run grouping filters in design time, even if they are SQL filters
                    // This is because at design time we will group custom data sources in memory
                    // But for other filter except grouping, it makes sense to not run them at design time if they are SQL filters
                    if (filter is GroupingReportFilter)
                    {
                        customFilters.Add(filter as ICustomFilter);
                    }
                    else
                    {
                        if (includeSqlFilters || !(filter is ISqlReportFilter) || filter is ICalculatedFilter)
                        {
                            customFilters.Add(filter as ICustomFilter);
                        }
                    }
                }
            }
            if (customFilters.Count == 0)
            {
                return result; // no filters to run...
            }

            // BeginLoadData suspends notifications, index upkeep and constraints during the bulk
            // removal, and the finally block restores them even when a filter throws.
            result.BeginLoadData();
            try
            {
                // Select() with no arguments returns all rows as an array, so removing rows does
                // not disturb this iteration.
                List<DataRow> rows = new List<DataRow>(result.Select());
                List<IReportFilter> filtersToExclude = GetFiltersToExcludeForCustomFiltering(customFilters);

                foreach (DataRow row in rows)
                {
                    bool shouldExclude = false;
                    // A row is dropped if any non-excluded filter rejects it; every filter is
                    // still asked for each row.
                    foreach (ICustomFilter filter in customFilters)
                    {
                        if (!(filtersToExclude.Contains((IReportFilter)filter)))
                        {
                            if (!(filter.IncludeRow(row)))
                            {
                                shouldExclude = true;
                            }
                        }
                    }
                    if (shouldExclude)
                    {
                        result.Rows.Remove(row);
                    }
                }
            }
            finally
            {
                result.EndLoadData();
            }

            return result;
        }

        /// <summary>
        /// Invalidates the cached output of the report registered for the editing context. An
        /// unknown context, null registration id or missing report does nothing.
        /// </summary>
        private static void reportRTEFilterProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (!ReportViewService.reportRegistrationByContextId.ContainsKey(sender.ContextID))
            {
                return;
            }
            string reportRegId = ReportViewService.reportRegistrationByContextId[sender.ContextID];
            if (reportRegId == null)
            {
                return;
            }
            ReportDefinition report = GetReport(reportRegId);

            if (report == null)
            {
                return;
            }
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
        }

        /// <summary>
        /// Marks the field as part of the result set and returns true. It returns false, with a
        /// debug log, when the table or the field is not found.
        /// </summary>
        internal static bool VerifyFieldInResultSet(CompositeSelectStatement select, string table, string field)
        {
            CompositeSelectStatement.TableDefinition tableObj = select.GetTableDefinition(table);
            
            if (tableObj == null)
            {
                log.Debug("could not find table named " + table);
                return false;
            }

            CompositeSelectStatement.FieldDefinition f = tableObj.GetField(field);

            if (f == null)
            {
                log.Debug("could not find field named " + field);
                return false;
            }
            
            f.InResultSet = true;
            
            return f.InResultSet;
        }

        /// <summary>
        /// Marks the field in the first table that contains it, and does nothing when no table has
        /// it.
        /// </summary>
        internal static void VerifyFieldInResultSet(CompositeSelectStatement jss, string field)
        {
            CompositeSelectStatement.TableDefinition table = jss.GetTablesWithField(field).FirstOrDefault();

            if (table != null)
            {
                table.GetField(field).InResultSet = true;
            }
        }

        /// <summary>
        /// Mirrors the table-qualified VerifyFieldInResultSet, clearing the flag instead; missing
        /// tables or fields are logged and ignored.
        /// </summary>
        internal static void RemoveFieldInResultSet(CompositeSelectStatement select, string table, string field)
        {
            CompositeSelectStatement.TableDefinition tableObj = select.GetTableDefinition(table);

            if (tableObj == null)
            {
                log.Debug("could not find table named " + table);
                return;
            }

            CompositeSelectStatement.FieldDefinition f = tableObj.GetField(field);

            if (f == null)
            {
                log.Debug("could not find field named " + field);
                return;
            }

            f.InResultSet = false;
        }

        /// <summary>
        /// Clears the flag in the first table containing the field and does nothing when none does.
        /// </summary>
        internal static void RemoveFieldInResultSet(CompositeSelectStatement jss, string field)
        {
            CompositeSelectStatement.TableDefinition table = jss.GetTablesWithField(field).FirstOrDefault();

            if (table != null)
            {
                table.GetField(field).InResultSet = false;
            }
        }

        /// <summary>
        /// Produces the ordered sort list: available fields first (explicit order or ascending),
        /// then unmatched explicit sorts, then the report's own order-by fields with a null order.
        /// dictFields records names already placed, so later stages skip them.
        /// </summary>
        private static List<Tuple<ReportFieldData, ORMResultOrder?>> BuildSortByList(ReportDefinition report, IEnumerable<string> groupBy, List<Tuple<string, SortOrder>> sortBy)
        {
            List<Tuple<ReportFieldData, ORMResultOrder?>> resultData = new List<Tuple<ReportFieldData, ORMResultOrder?>>();
            Dictionary<string, ORMResultOrder> dictFields = new Dictionary<string, ORMResultOrder>();

            ReportFieldData[] reportSorts = report.GetAvailableFields(groupBy.ToArray());
            Dictionary<string, Tuple<string, ORMResultOrder>> orderBySortData = new Dictionary<string, Tuple<string, ORMResultOrder>>();
            foreach (var orderSort in sortBy) // Concat sort from order within result process step config
            {
                // Any order value other than Ascending maps to Descending, and a repeated field
                // keeps its last order.
                ORMResultOrder resultOrder = orderSort.Item2 == SortOrder.Ascending ? ORMResultOrder.Ascending : ORMResultOrder.Descending;
                dictFields[orderSort.Item1] = resultOrder;
                orderBySortData[orderSort.Item1] = new Tuple<string, ORMResultOrder>(orderSort.Item1, resultOrder);
            }

            if (!reportSorts.IsEmpty())
            {
                foreach (var reportSort in reportSorts)
                {
                    // Each available field is checked under four spellings: bare name, Table.Name,
                    // and the two driver-formatted names. A match takes the explicit order and
                    // removes it from both dictionaries. Example: sortBy ("Orders.Total",
                    // Descending) matches field Total of table Orders, giving (Total, Descending).
                    string safeFieldNameWithSchema = report.DatabaseDriver.Driver.GetSafeFieldName(reportSort.TableName, reportSort.Name, reportSort.IsTableQuoted, reportSort.IsQuoted);
                    string safeFieldName = report.DatabaseDriver.Driver.GetSafeFieldName(reportSort.Name, reportSort.IsQuoted);
                    ORMResultOrder order = ORMResultOrder.Ascending;
                    // Check if we have already set fields in the order by list at report editor
                    foreach (var field in new[] { reportSort.Name, reportSort.TableName + "." + reportSort.Name, safeFieldName, safeFieldNameWithSchema })
                    {
                        if (dictFields.ContainsKey(field))
                        {
                            order = dictFields[field];
                            dictFields.Remove(field);
                            orderBySortData.Remove(field);
                        }
                    }
                    resultData.Add(
                            new Tuple<ReportFieldData, ORMResultOrder?>(reportSort, order));
                    // Add throws if two available fields yield the same schema-qualified name.
                    dictFields.Add(safeFieldNameWithSchema, order);
                }
            }

            // Explicit sorts that matched no available field are kept, split on '.' into table and
            // field; only the first two parts are used.
            foreach (var nonReportSort in orderBySortData.Values)
            {
                var tableSplit = nonReportSort.Item1.Split('.');
                if (tableSplit.Length > 1)
                {
                    resultData.Add(new Tuple<ReportFieldData, ORMResultOrder?>(
                        new ReportFieldData(tableSplit[0], tableSplit[1], null), nonReportSort.Item2));
                }
                else
                {
                    resultData.Add(new Tuple<ReportFieldData, ORMResultOrder?>(
                        new ReportFieldData(null, tableSplit[0], null), nonReportSort.Item2));
                }
            }

            // Report order-by fields are appended only if none of their four spellings is already
            // recorded, including unmatched explicit sorts still in dictFields.
            foreach (ReportFieldData reportsOrderFields in report.GetFieldsToOrderBy())
            {
                string safeFieldNameWithSchema = report.DatabaseDriver.Driver.GetSafeFieldName(reportsOrderFields.TableName, reportsOrderFields.Name, reportsOrderFields.IsTableQuoted, reportsOrderFields.IsQuoted);
                string safeFieldName = report.DatabaseDriver.Driver.GetSafeFieldName(reportsOrderFields.Name, reportsOrderFields.IsQuoted);
                if (!dictFields.ContainsKey(reportsOrderFields.Name) && !dictFields.ContainsKey(reportsOrderFields.TableName + "." + reportsOrderFields.Name) && !dictFields.ContainsKey(safeFieldNameWithSchema) && !dictFields.ContainsKey(safeFieldName))
                {
                    resultData.Add(
                        new Tuple<ReportFieldData, ORMResultOrder?>(reportsOrderFields, null));
                    dictFields.Add(safeFieldNameWithSchema, ORMResultOrder.Ascending);
                }
            }

            return resultData;
        }

        /// <summary>
        /// Treats the given rows as a single page, setting the context to page 0 of 1. It passes
        /// the default summary as preview template only when MergeDataUtility does not consider it
        /// empty, and builds every row from the configured columns.
        /// </summary>
        internal static ReportViewResult BuildReportViewResultForRows(ReportViewContext reportViewContext, DataRow[] rows)
        {
            ReportViewResult result = new ReportViewResult() { RowCount = rows.Length };
            reportViewContext.PageIndex = 0;
            reportViewContext.PageCount = 1;

            ReportDefinition report = reportViewContext.ReportDefinition;
            IEnumerable<IReportFilterActionProvider> actionProviders = GetActionProviders(report);

            string reportPreview = MergeDataUtility.IsEmpty(report.ReportDefaultSummary) ? null : report.ReportDefaultSummary;

            result.Rows = BuildReportRows(reportViewContext.Configuration.Columns, rows, 0, rows.Length, actionProviders, reportPreview, report).ToArray();

            return result;
        }
    }
}
