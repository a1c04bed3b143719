using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;



namespace TorveNor.Design.Report.Service.Utils {
    public static partial class ReportHelper {
        /// <summary>
        /// Shared across all callers because the field is static; this file only writes to it.
        /// </summary>
        private static Log log = new Log("ReportHelper");
        private static TimeBoundCache<string, ElementRegistration[]> elementsCache = 
            new TimeBoundCache<string, ElementRegistration[]>(new TimeSpan(0, 10, 0), new TimeSpan(0, 5, 0), "ReportElementsCache");
        internal static readonly List<Type> editableTypesForClientNotification = new List<Type>() {
            typeof(ChartInfo),
            typeof(ReportColumn),
        };

        internal static readonly Dictionary<string,Tuple<string, string>> reportRegistrationByContextId = 
            new Dictionary<string, Tuple<string,string>>();

        private static TimeBoundCache<string, byte[]> reportImagesCache =
            new TimeBoundCache<string, byte[]>(new TimeSpan(0, 10, 0), new TimeSpan(0, 5, 0), "ReportImagesCache");

        private static ConcurrentDictionary<string, TimeZoneInfo> timezones = new ConcurrentDictionary<string, TimeZoneInfo>();

        private static UpdatableCache<bool> includeDateField = new UpdatableCache<bool>();

        /// <summary>
        /// This is a local cached for the values of the current portal settings.
        /// 
        /// Reason for this is because the portal will only update and reload portal settings when those change,
        /// however at certain moments (serializeData) they need to be used but no context is available.
        /// 
        /// It will be backed by per-thread so that server settings are not mixed between threads.
        /// </summary>
        [ThreadStatic]
        private static PortalSettings portalSettings = null;


        #region DataSource methods
        /// <summary>
        /// The in-memory row filter of the custom filters that apply to the report: a row is kept
        /// only when every one of them includes it. Null when none applies, so no in-memory
        /// filtering is needed.
        /// </summary>
        private static Func<DataRow, bool> BuildRowFilterHandler(ReportViewContext context, IEnumerable<ICustomFilter> filters)
        {
            ICustomFilter[] applying = (filters ?? Enumerable.Empty<ICustomFilter>())
                .Where(filter => filter.Applies(context.ReportDefinition))
                .ToArray();
            if (applying.Length == 0)
                return null;
            return row => applying.All(filter => filter.IncludeRow(row));
        }

        /// <summary>
        /// This method fetches the data from the datasource provided. It makes sure the datasource has a proper schema and that only
        /// requested rows are imported.
        /// If the data generation fails it will raise an exception.
        /// </summary>
        internal static DataTable FetchFromDataSource(ReportViewContext context, int pageIndex = 0)
        {
            ReportDefinition reportDefinition = context.ReportDefinition;
            CompositeSelectStatement stmt = reportDefinition.GetSqlStatement(
                context.Filters.OfType<ISqlReportFilter>()
            );

            // Keeps custom filters that cannot run in SQL. Plain SQL filters are dropped because
            // the statement already applies them, but calculated SQL filters stay so they can be
            // evaluated per row in memory.
            var parsedFilters = context.Filters
                                .OfType<ICustomFilter>()
                                .Where(item => !((item is ISqlReportFilter) && !(item is ICalculatedFilter)))
                                .ToList();

            // Filters handled by the grouping where clause are removed here so they are not
            // applied a second time in memory.
            parsedFilters = parsedFilters
                .Where(f => !GroupingReportFilter.InWhereGroup(reportDefinition, f))
                .ToList();

            // A null handler means no in-memory filtering is needed. The paging and
            // unknown-page-count logic below depends on that null check.
            Func<DataRow, bool> handler =
                    BuildRowFilterHandler(context, parsedFilters);

            string[] groups = context.Configuration.Groups;

            List<Tuple<string, SortOrder>> sorting = GetSortingInfo(context, true) ?? new List<Tuple<string, SortOrder>>();

            List<string> sortFieldsList = new List<string>();
            foreach (var sortBy in BuildSortByList(context.ReportDefinition, groups, sorting))
            {
                ReportFieldData fieldData = sortBy.Item1;
                CompositeSelectStatement.FieldDefinition fd = null;
                CompositeSelectStatement.TableDefinition td = stmt.GetTableDefinition(fieldData.TableName);
                if (td != null)
                {
                    fd = td.GetField(fieldData.Name);
                }

                string actualFieldName;
                bool actualFieldIsQuoted, actualTableIsQuoted;
                if (fd != null)
                {
                    actualFieldName = fd.FieldName;
                    actualFieldIsQuoted = fd.IsQuoted;
                    actualTableIsQuoted = fd.TableDef.IsQuoted;
                }
                else
                {
                    actualFieldName = fieldData.Name;
                    actualFieldIsQuoted = fieldData.IsQuoted;
                    actualTableIsQuoted = fieldData.IsTableQuoted;
                }

                string actualTableName = fieldData.TableName;
                string safeFieldNameWithTable = reportDefinition.DatabaseDriver.Driver.GetSafeFieldName(actualTableName, actualFieldName, actualTableIsQuoted, actualFieldIsQuoted);
                string safeFieldName = reportDefinition.DatabaseDriver.Driver.GetSafeFieldName(fieldData.Name, fieldData.IsQuoted);

                var order = sortBy.Item2;

                // The statement may already order by this field under a different spelling. The
                // matching entry is removed and added back under the driver-safe name with table,
                // so the field is never ordered twice. If the sort gives no direction, the
                // existing direction is kept.
                string foundKey = null;
                // look at variations
                foreach (var key in new[] { safeFieldNameWithTable, safeFieldName, actualFieldName, actualTableName + "." + actualFieldName })
                {
                    if (stmt.OrderBy.ContainsKey(key))
                    {
                        foundKey = key;
                        break;
                    }
                }

                if (foundKey != null)
                {
                    if (order == null)
                    {
                        order = stmt.OrderBy[foundKey];
                    }
                    stmt.OrderBy.Remove(foundKey);
                }

                // Only fields present in the result set may be ordered by. Any other field is
                // dropped from the sort, though any earlier entry for it was still removed above.
                if (VerifyFieldInResultSet(stmt, actualTableName, actualFieldName))
                {
                    sortFieldsList.Add(safeFieldNameWithTable);
                    stmt.OrderBy[safeFieldNameWithTable] = (order == null) ? ORMResultOrder.Ascending : order.Value;
                }
            }

            // The order of this array decides the sort priority, following BuildSortByList.
            stmt.OrderByFields = sortFieldsList.ToArray();

            // Reset so a count from an earlier call cannot leak in. Zero falls back to the
            // in-memory count at the end.
            context.DataViewRowCount = 0;

            bool hasCalendarFilter = context.Filters.Any(t => t is CalendarProvidersFilter);
            bool shouldLoadAllDataInMemory = context.ShouldLoadAllDataInMemory || hasCalendarFilter;
            // Null means no page size, so every row is loaded. Calendar filters force this.
            int? limitRows = shouldLoadAllDataInMemory ? (int?)null : context.Configuration.RowsPerPage;

            // Only attempt to do paging if the filters support paging (not calendar only)
            if (context.HasPaging && !shouldLoadAllDataInMemory && handler == null)
            {
                //Get Total count:
                IDbConnection countConnection = reportDefinition.DatabaseDriver.Driver.CreateConnection(reportDefinition.DatabaseDriver.ConnectionString);
                try
                {
                    countConnection.Open();
                    context.DataViewRowCount = stmt.GetQueryCount(countConnection, reportDefinition.DatabaseDriver.Driver);
                    context.UnknownPageCount = false;
                }
                catch (Exception ex)
                {
                    log.Debug(ex, "Could not fetch count for report");
                    // A failed count is not fatal. Zero makes the in-memory row count be used
                    // instead.
                    context.DataViewRowCount = 0;
                }
                finally
                {
                    countConnection.Close();
                }
                
                // Page Index Validation + Setting
                if (limitRows.HasValue && limitRows.Value > 0 && stmt.MaxResultSetSize == -1)
                {
                    // Rows from the start up to the end of the requested page. For example, page
                    // index 2 with 10 rows per page needs 30 rows.
                    int rowCountNeeded = (pageIndex + 1) * limitRows.Value;

                    // If the page index is larger than the page count then lower the page index.
                    // Example PageSize is 10 there are 60 Rows: PageCount is 6. If you try to request 7 then it should go back to the 6th by lowering the page index by 2 
                    int pageCount = Math.Max(1, (int)Math.Ceiling(context.DataViewRowCount / (double)limitRows.Value));
                    if (Math.Max(1, (int)Math.Ceiling(rowCountNeeded / (double)limitRows.Value)) > pageCount)
                    {
                        // For example, 60 rows at 10 per page give 6 pages, so a request for page
                        // index 7 is lowered to index 5.
                        pageIndex = Math.Max(0, pageCount - 1);
                    }

                    // Request only enough rows to limit the results to only what is needed
                    stmt.Top = rowCountNeeded;
                    // Limits the query so rows past the requested page are never fetched.
                    stmt.MaxResultSetSize = rowCountNeeded;
                }
            }

            // Offset of the first row of the page, or 0 without a page size. For example, page
            // index 3 at 10 rows per page starts at 30.
            int requestedRows = (pageIndex * (limitRows.GetValueOrDefault() > 0 ? limitRows.Value : 0));
            // Group and sort fields together, without duplicates. BuildDataRow uses them to decide
            // which inline fields must be calculated at once.
            HashSet<string> sort_group_names = new HashSet<string>();

            foreach(var group in context.Configuration.Groups)
            {
                sort_group_names.Add(group);
            }
            foreach(var sort in context.Configuration.Sorts)
            {
                sort_group_names.Add(sort);
            }

            string[] filteredColumnNames = GetFilteredColumnNames(context);
            DataTable result = FetchDataFromDataSource(reportDefinition, stmt, handler, limitRows, requestedRows, sort_group_names.ToArray(), filteredColumnNames);

            // Null when there is no statement or the statement has no tables. The context then
            // keeps its reset values.
            if (result != null)
            {
                // Both keys are always set by FetchDataFromDataSource on success.
                if (result.ExtendedProperties.ContainsKey(IsLastPageKey))
                {
                    context.IsLastPage = (bool)result.ExtendedProperties[IsLastPageKey];
                }

                if (result.ExtendedProperties.ContainsKey(LastLoadedPageIndexKey))
                {
                    context.LastLoadedPageIndex = (int)result.ExtendedProperties[LastLoadedPageIndexKey];
                }

                context.InMemoryRowCount = result.DefaultView.Count;

                // We need to tell the grid when a page has unknown rows in a filtered page model
                if (handler != null && !shouldLoadAllDataInMemory)
                {
                    // With in-memory filtering the total is not known, so the grid cannot show a
                    // page count.
                    context.UnknownPageCount = true;
                }
            }

            // Covers an unpaged load, a failed count and handler-filtered loads.
            if (context.DataViewRowCount == 0)
            {
                context.DataViewRowCount = context.InMemoryRowCount;
            }

            return result;
        }
        

        /// <summary>
		/// Extracts DataRows in order and with no regard to paging
		/// </summary>
		/// <param name="context">Fetch rows for the specified ReportViewContext</param>
		internal static IEnumerable<DataRow> GetAllRowsOfDataSource(ReportViewContext context)
        {
            ReportDefinition reportDefinition = context.ReportDefinition;
            if (reportDefinition.UsesCustomDataSource())
            {
                DataTable result = null;
                // Custom sources form a chain. Each one receives the table built by the previous
                // one, and the last result is the one enumerated.
                foreach (var customDataSource in (context.Filters ?? new IReportFilter[0]).OfType<ICustomReportDataSource>())
                {
                    result = customDataSource.GetData(result, context.Filters.ToArray(), context?.Configuration?.RowsPerPage, 0);
                }

                foreach (DataRow row in result.Rows)
                {
                    yield return row;
                }
            }
            else if (reportDefinition.UsesSqlDataSources())
            {
                // Calculated filters are left out so that only filters SQL can apply shape the
                // statement.
                CompositeSelectStatement statement = reportDefinition.GetSqlStatement(
                    context.Filters.OfType<ISqlReportFilter>()
                    .Where(t => !(t is ICalculatedFilter))
                );

                if (reportDefinition == null || statement == null)
                {
                    // Yields a single null element instead of an empty sequence, so callers must
                    // handle a null row.
                    yield return null;
                    yield break;
                }

                if (statement.AllTables.IsEmpty())
                {
                    yield return null;
                    yield break;
                }

                IDbConnection c = reportDefinition.DatabaseDriver.Driver.CreateConnection(reportDefinition.DatabaseDriver.ConnectionString);
                try
                {
                    c.Open();
                    using (IDataReader reader = statement.GetReader(c, reportDefinition.DatabaseDriver.Driver))
                    {
                        // now we need to go over the resulting query and fill it in into our pre-created data table
                        DataTable result = FillDataTableSchema(reader.GetSchemaTable());
                        result.BeginLoadData();
                        while (reader.Read())
                        {
                            // build our own array to avoid unnecessary casting.
                            object[] itemArray = new object[reader.FieldCount];
                            for (int propNum = 0; propNum < reader.FieldCount; propNum++)
                            {
                                itemArray[propNum] = reader[propNum];
                            }
                            // Rows are created from the table schema but never added to it.
                            // Callers get detached rows.
                            DataRow newRow = result.NewRow();
                            newRow.ItemArray = itemArray;
                            yield return newRow;
                        }
                        result.EndLoadData();
                    }
                }
                finally
                {
                    c.Close();
                }
            }
        }

        /// <summary>
        /// This method actually connects to the database and fetches data into a data table.
        /// </summary>
        internal static DataTable FetchDataFromDataSource(ReportDefinition reportDefinition, CompositeSelectStatement statement, Func<DataRow, bool> rowHandler, int? limitRows, int startIndex = 0, string[] sorts = null, string[] filterColumns = null)
        {
            DataTable result = null;
            if (reportDefinition == null || statement == null)
            {
                return result;
            }

            if (statement.AllTables.IsEmpty())
            {
                return result;
            }

            string[] skippedDateFields = reportDefinition.GetDoNotTranslateDateFields();

            bool isLastPage = false;
            int lastLoadedStart = 0;
            IDictionary<string, InlineField> inlineColumnMapping = null;
            IDbConnection c = reportDefinition.DatabaseDriver.Driver.CreateConnection(reportDefinition.DatabaseDriver.ConnectionString);
            try
            {
                c.Open();
                DataSet table = statement.FillResult(c, reportDefinition.DatabaseDriver.Driver);
                using (table)
                using (DataTableReader resultReader = table.CreateDataReader())
                using (DataTable schemaTable = statement.GetSchemaTable(c, reportDefinition.DatabaseDriver.Driver))
                {
                    result = FillDataTableSchema(schemaTable, reportDefinition.InlineCalcFields, out inlineColumnMapping);
                    result.BeginLoadData();

                    // Zero means no limit. GetRange then never reaches its count and reads to the
                    // end.
                    if (limitRows == 0)
                    {
                        limitRows = null;
                    }
                    int numRows = limitRows.HasValue ? limitRows.Value : 0;
                    int startModifier = 1;

                    if (limitRows.HasValue)
                    {
                        // One-based number of the page to reach. For example, a start index of 30
                        // at 10 per page gives 4.
                        startModifier = Math.Max(0, startIndex / limitRows.Value) + 1;
                    }

                    bool allRead = false;
                    bool hasRows = true;
                    // Without a handler every row is visible, so the reader can skip straight to
                    // startIndex. With a handler, row positions are unknown, so rows are read from
                    // the current position and pages are built from the rows that pass.
                    bool importedRow = rowHandler == null;
                    while (lastLoadedStart < startModifier)
                    {
                        // Once the requested page is complete we only need to find out if more rows follow
                        if (allRead)
                        {
                            break;
                        }

                        List<Object[]> records = GetRange(resultReader, numRows, importedRow ? startIndex : 0);
                        // If we couldn't load any records
                        if (records.Count == 0)
                        {
                            isLastPage = true;
                            // Done looping
                            hasRows = false;
                            break;
                        }

                        int i = 0;
                        while (i < records.Count)
                        {
                            DataRow row = BuildDataRow(result, records[i], reportDefinition, skippedDateFields, inlineColumnMapping, sorts, rowHandler, filterColumns);

                            if (row != null)
                            {
                                result.Rows.Add(row);
                            }

                            // Increment our row position
                            i++;

                            // If we've hit our limit we are done
                            // This index uses 1-based reference so the len should be the number of rows we need
                            if (limitRows.HasValue && ((startModifier) * limitRows) == result.Rows.Count)
                            {
                                allRead = true;
                                break;
                            }
                        }

                        // Without a row handler the requested page was read in one go
                        if (importedRow)
                        {
                            // Without a handler the one skip-and-read already covered the
                            // requested page.
                            allRead = true;
                        }
                        if (allRead)
                        {
                            // Scans the rest of this batch for one more visible row. Finding one
                            // proves another page follows, and reading stops.
                            for (; i < records.Count; i++)
                            {
                                DataRow row = BuildDataRow(result, records[i], reportDefinition, skippedDateFields, inlineColumnMapping, sorts, rowHandler, filterColumns);

                                if (row != null)
                                {
                                    isLastPage = false;
                                    hasRows = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Number of full pages loaded so far. This drives the outer loop.
                            lastLoadedStart = limitRows.HasValue ? (int)Math.Floor(result.Rows.Count / (double)limitRows.Value) : 0;
                        }
                    }

                    //Loop through and read remaining if exists to determine isLastPage
                    while (hasRows)
                    {
                        List<Object[]> records = GetRange(resultReader, numRows, 0);
                        if (records.Count == 0)
                        {
                            isLastPage = true;
                            // Done looping
                            hasRows = false;
                            break;
                        }

                        for(int i = 0; i < records.Count; i++)
                        {
                            DataRow row = BuildDataRow(result, records[i], reportDefinition, skippedDateFields, inlineColumnMapping, sorts, rowHandler, filterColumns);

                            if (row != null)
                            {
                                isLastPage = false;
                                hasRows = false;
                                break;
                            }
                        }
                    }

                    result.EndLoadData();
                    // if we imported a page calculate based on last page and number of records
                    if (limitRows.HasValue && result.Rows.Count > limitRows.Value)
                    {
                        DataTable dataView = result.Clone();
                        dataView.BeginLoadData();

                        // If fewer pages existed than were requested, the last loaded page is
                        // shown instead. For example, with 2 full pages of 10, a request at 50
                        // starts at 20.
                        startIndex = Math.Min(startIndex, lastLoadedStart * limitRows.Value);

                        int end = Math.Min(startIndex + limitRows.Value, result.Rows.Count);

                        // If our last page is empty then actually reduce by 1 for the last page
                        if(startIndex == end)
                        {
                            // An empty slice means the last page was exactly full, so the page
                            // before it is shown.
                            lastLoadedStart = Math.Max(0, lastLoadedStart - 1);
                            startIndex = Math.Max(0, lastLoadedStart * limitRows.Value);
                        }

                        for (int i = startIndex; i < end; i++)
                        {
                            dataView.ImportRow(result.Rows[i]);
                        }
                        dataView.EndLoadData();

                        // Remove all old
                        result.Clear();

                        // Switch to the new
                        result = dataView;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a failure while opening the connection, reaches the
                // caller wrapped. The finally block still closes the connection.
                throw new LoggedException("Error fetching data", e);
            }
            finally
            {
                c.Close();
            }

            // FetchFromDataSource reads these keys to update the context.
            result.ExtendedProperties.Add(IsLastPageKey, isLastPage);
            result.ExtendedProperties.Add(LastLoadedPageIndexKey, lastLoadedStart);

            return result;
        }

        /// <summary>
        /// Returns a detached row, or null when the handler rejects it. The caller must add the row
        /// to the table. Inline columns follow the reader columns, so the item array fills the
        /// leading columns by position.
        /// </summary>
        private static DataRow BuildDataRow(DataTable table, object[] itemArray, ReportDefinition definition, string[] skippedFields, IDictionary<string, InlineField> inlineColumnMapping, string[] sorts, Func<DataRow, bool> rowHandler, string[] filterColumns) { 
            //Start a new row
            DataRow row = table.NewRow();
            row.ItemArray = itemArray;

            HashSet<string> sortFields = new HashSet<string>(sorts ?? new string[0]);
            HashSet<string> filteredFields = new HashSet<string>(filterColumns ?? new string[0]);
            HashSet<string> sortAndFilter = new HashSet<string>(sortFields.Concat(filteredFields));

            foreach (var inlineColumnMap in inlineColumnMapping)
            {
                // On ReportDataRow, inline fields can be deferred. They are only calculated now
                // when a custom filter exists or the column is sorted or filtered, because those
                // values are needed before the row is kept.
                if (row is ReportDataRow)
                {
                    // We don't care about the handler because we need the values for sorting and filtering later
                    bool isRegularFilter = definition.Filters
                                                     .OfType<ICustomFilter>()
                                                     .Where(custFilter => !(custFilter is IReportDataSource))
                                                     .Any();

                    // Need to calculate the inline fields used by sorting now
                    // These are specifically only filter columns because we don't want to force all inline calc fields not used in the filtering to calc when filtering.
                    bool inSortAndFilter = sortAndFilter.Contains(inlineColumnMap.Key);

                    if (!isRegularFilter && !inSortAndFilter)
                    {
                        ((ReportDataRow)row).SetInlineField(inlineColumnMap.Key, inlineColumnMap.Value);
                        continue;
                    }
                }

                // If went through other paths or isSortAndFilter then we need to calc the values now
                object value = inlineColumnMap.Value.Calc(row);

                // DataRow does not accept null, so a missing value becomes DBNull.
                row[inlineColumnMap.Key] = value ?? DBNull.Value;
            }


            // Filter results or not.
            // if we have a row handler; we need to decide if add or not
            // if we do not have a row handler; add the row
            bool addRow = rowHandler == null || (rowHandler != null && rowHandler.Invoke(row));
            if (addRow)
            {
                // Dates are processed only for rows that are kept, which saves work on rejected
                // rows.
                ProcessRowForDates(definition, row, skippedFields);
            }

            if (!addRow)
            {
                return null;
            }

            return row;
        }

        /// <summary>
        /// Reads onward from the reader's current position. skipToIndex counts rows read in this
        /// call, not from the start of the result. A count of 0 never matches after an add, so
        /// everything that remains is read.
        /// </summary>
        private static List<Object[]> GetRange(IDataReader reader, int count, int skipToIndex = 0)
        {
            List<Object[]> items = new List<Object[]>();
            int currIndex = -1;

            // Go until we reach the max count
            while (reader.Read())
            {
                currIndex++;
                if (currIndex >= skipToIndex)
                {
                    // build our own array to avoid unnecessary casting.
                    Object[] itemArray = new object[reader.FieldCount];
                    for (int propNum = 0; propNum < reader.FieldCount; propNum++)
                    {
                        itemArray[propNum] = reader[propNum];
                    }
                    items.Add(itemArray);

                    if (items.Count == count)
                    {
                        break;
                    }
                }
            }
            
            return items;
        }
        #endregion

        #region CustomSource methods

        /// <summary>
        /// This method fetches the data from an external source and stores it into a DataTable.
        /// </summary>
        internal static DataTable FetchFromCustomSource(ReportViewContext context, int pageIndex = 0)
        {
            ReportDefinition reportDefinition = context.ReportDefinition;
            IReportFilter[] filters = context.Filters.ToArray();
            string[] filteredColumnNames = GetFilteredColumnNames(context);
            int? limitRows = context.Configuration?.RowsPerPage;

            List<Tuple<string, SortOrder>> sorting = GetSortingInfo(context, true) ?? new List<Tuple<string, SortOrder>>();
            DataPair[] sortingInfo = BuildSortByList(reportDefinition, context.Configuration.Groups, sorting)
                                     .Where(pair => pair.Item2 != null)
                                     .Select((Tuple<ReportFieldData, ORMResultOrder?> pair) => new DataPair(pair.Item1.FieldName, pair.Item2)).ToArray();

            Func<DataRow, bool> rowHandler =
                    BuildRowFilterHandler(context, context.Filters
                        .OfType<ICustomFilter>()
                        .Where(t => !(t is ICustomReportDataSource))
                        .ToList());


            DataTable result = FetchFromCustomSource(reportDefinition, filters, rowHandler: rowHandler, limitRows: limitRows, pageIndex: pageIndex, filterColumns: filteredColumnNames, sortingInfo: sortingInfo);
            // A handler filters rows, so a later page count cannot come from the source.
            bool hasKnownCount = rowHandler != null;
            int inMemoryRowCount = 0;
            bool hasAllDataInMemory = false;
            foreach (var customDataSource in (filters ?? new IReportFilter[0]).OfType<ICustomReportDataSource>())
            {
                if (customDataSource is ICustomReportDataSourceWithPaging customWithPaging)
                {
                    int? totalNumberOfRows = customWithPaging.GetTotalNumberOfRows(filters);
                    if (!totalNumberOfRows.HasValue)
                    {
                        // A source without a total is taken to have returned all its data. This
                        // ends paged counting.
                        hasAllDataInMemory = true;
                        break;
                    }
                    inMemoryRowCount += totalNumberOfRows.Value;
                }
                else
                {
                    hasAllDataInMemory = true;
                    break;
                }
            }
            if (hasAllDataInMemory)
            {
                //no paging was done, therefore the sizes must be equal, "InMemoryRowCount" and "DataViewRowCount"
                hasKnownCount = false;
                // Without paging, the table holds every row, so the two counts must be equal.
                inMemoryRowCount = result.Rows.Count;
            }

            //If the count is known we will calculate the number of rows as if there was no paging
            if (hasKnownCount)
            {
                // Comparing with a null page size is false, so IsLastPage is never set true
                // without one.
                context.IsLastPage = result.Rows.Count < limitRows;
                context.LastLoadedPageIndex = pageIndex;
                // Counts rows up to the end of this page. For example, page index 2 at 10 per page
                // with 7 rows gives 27.
                context.DataViewRowCount = limitRows.HasValue ? limitRows.Value * pageIndex + result.Rows.Count : result.Rows.Count;
            }
            else
            {
                context.DataViewRowCount = inMemoryRowCount;
            }
            context.InMemoryRowCount = result.Rows.Count;
            context.HasAllDataInMemory = hasAllDataInMemory;
            context.UnknownPageCount = hasKnownCount;

            return result;
        }
	    
        /// <summary>
        /// Runs the custom sources as a chain, then rebuilds the result with inline columns and
        /// handler filtering. Trimming to one page happens only when useLimitRows is set.
        /// </summary>
        internal static DataTable FetchFromCustomSource(ReportDefinition reportDefinition, IReportFilter[] filters, DataTable result = null, Func<DataRow, bool> rowHandler = null, int? limitRows = null, int pageIndex = 0, string[] filterColumns = null, bool useLimitRows = false, DataPair[] sortingInfo = null)
        {
            foreach (var customDataSource in (filters ?? new IReportFilter[0]).OfType<ICustomReportDataSource>())
            {
                if (customDataSource is ICustomReportDataSourceWithPaging customWithPaging)
                {
                    result = customWithPaging.GetDataForPage(result, filters, limitRows, pageIndex, sortingInfo, rowHandler);
                }
                else
                {
                    result = customDataSource.GetData(result, filters, limitRows, pageIndex);
                }
            }

            if (result != null)
            {
                string[] skippedDateFields = reportDefinition.GetDoNotTranslateDateFields();

                DataTable dataView = null;

                IDictionary<string, InlineField> inlineColumnMapping = null;
                using (IDataReader resultReader = result.CreateDataReader())
                using (DataTable schemaTable = resultReader.GetSchemaTable())
                {
                    dataView = FillDataTableSchema(schemaTable, reportDefinition.InlineCalcFields, out inlineColumnMapping);
                    dataView.BeginLoadData();

                    for (int i = 0; i < result.Rows.Count; i++)
                    {
                        // Sorting uses the definition's client sort fields, not the caller's sort
                        // info.
                        DataRow row = BuildDataRow(dataView, result.Rows[i].ItemArray, reportDefinition, skippedDateFields, inlineColumnMapping, reportDefinition.ClientSortBy, rowHandler, filterColumns);

                        if (row != null)
                        {
                            dataView.Rows.Add(row);
                        }
                    }
                    dataView.EndLoadData();
                }

                //When we have limit rows we have to chop the size down to the number of rows requested.
                if (useLimitRows && limitRows.HasValue && limitRows.GetValueOrDefault() > 0 && dataView.Rows.Count > limitRows.Value)
                {
                    DataTable dataView2 = dataView.Clone();
                    dataView2.BeginLoadData();

                    int startIndex = Math.Max(0, pageIndex * limitRows.Value);
                    int endIndex = Math.Min(startIndex + limitRows.Value, dataView.Rows.Count);
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        dataView2.ImportRow(dataView.Rows[i]);
                    }
                    dataView2.EndLoadData();
                    dataView.Clear();
                    dataView = dataView2;
                }
                result = dataView;
            }
            return result;
        }
        #endregion

        #region Common functionality methods
        /// <summary>
        /// Fills a DataTable with all the inline calc fields as well as all the fields from the schemaTable.
        /// </summary>
        internal static DataTable FillDataTableSchema(DataTable schemaTable, IEnumerable<InlineField> inlineFields, out IDictionary<string, InlineField> inlineColumnMapping)
        {
            // Schema columns come first and inline columns follow. BuildDataRow fills the leading
            // columns by position.
            DataTable result = FillDataTableSchema(schemaTable);

            inlineColumnMapping = new Dictionary<string, InlineField>();
            foreach (InlineField inlineField in inlineFields)
            {
                string fieldName = inlineField.Name;

                fieldName = FixColumnName(fieldName, result.Columns);
                if (fieldName != null)
                {
                    // Keyed by the final, possibly suffixed name, so lookups must use the column
                    // name, not the field name.
                    inlineColumnMapping.Add(fieldName, inlineField);
                    result.Columns.Add(fieldName, inlineField.DataType);
                }
            }
            return result;
        }

        /// <summary>
        /// Converts the schemaTable from a IDataReader into a DataSource. This schema contains only the most basic information.
        /// It helps to save on performance.
        /// </summary>
        internal static DataTable FillDataTableSchema(DataTable schemaTable)
        {
            // ReportDataTable is used so that BuildDataRow can defer inline fields on its rows.
            DataTable result = new ReportDataTable();
            foreach (DataRow row in schemaTable.Rows)
            {
                string fieldName = Convert.ToString(row[SchemaTableColumn.ColumnName]);

                // A name left without a column is skipped. Later columns then move up one
                // position.
                fieldName = FixColumnName(fieldName, result.Columns);
                if (fieldName != null)
                {
                    DataColumn column = new DataColumn(fieldName, (Type)row[SchemaTableColumn.DataType]);
                    column.AllowDBNull = true; // it is safe to assume this.
                    result.Columns.Add(column);
                }
            }
            return result;
        }

        /// <summary>
        /// Fix column name, if there are more columns with the same name.
        /// </summary>
        /// <returns>If a column name cannot be generated after 10 attempts it will return null.</returns>
        private static string FixColumnName(string columnName, DataColumnCollection columns)
        {
            string result = columnName;
            int attempt = 0;
            while (columns.Contains(result))
            {
                attempt++;
                // Suffixes build on the previous attempt rather than the base name. For example, a
                // clash on "A" tries "A" + splitter + "1", then that name + splitter + "2".
                result = string.Format("{0}{1}{2}", result, COLUMN_NAME_SPLITTER, attempt);
                if (attempt > 10) //at this stage API users will see the different suffix the number plus the COLUMN_NAME_SPLITTER 
                { //we don't have the information to log this info as the columns aren't created at this stage, there are only created once the name is validated
                    // After the eleventh clash the column is dropped and null is returned.
                    result = null;
                    break;
                }
            }
            if (result == null)
            {
                log.Warn("Cannot add a column {0}. There is another column with the same name.", columnName);
            }
            return result;
        }

        /// <summary>
        /// Using the ViewContext data, this will get the distinct list of column names that have filter text. This is what we wany to use for ReportDataRow filter support
        /// </summary>
        internal static string[] GetFilteredColumnNames(ReportViewContext viewContext)
        {
            // Columns with empty filter text are not included. A missing context or configuration
            // gives an empty array.
            return (viewContext?.Configuration?.Columns ?? new ReportColumnInfo[]{})
                .Where(col => !string.IsNullOrEmpty(col.FilterText))
                .Select(col => col.FieldName)
                .ToArray();            
        }

        #endregion
    }

    /// <summary>
    /// Holds one aggregated value together with its series and label.
    /// </summary>
    internal class AggregatedValueStorage
    {
        internal string Series { get; set; }
        internal string Label { get; set; }
        internal decimal Value { get; set; }
        internal string ValueFormat {get; set;}

        internal DynamicDataRow BuildDynamicDataRow()
        {
            // These fixed names become the column names of the dynamic row.
            DataPair[] data = new DataPair[] {
                new DataPair() { Name = "Series", OutputValue = this.Series },
                new DataPair() { Name = "Label", OutputValue = this.Label },
                new DataPair() { Name = "Value", OutputValue = this.Value },
                new DataPair() { Name = "ValueFormat", OutputValue = this.ValueFormat },
            };
            return new DynamicDataRow(data);
        }
    }
}
