using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.DrillDown;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.AOP.Impl;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer.Services.ClientEvents;
using Decisions.Models;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// Service used by client screen to support on demand report views.
    /// </summary>
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        /// <summary>
        /// Fetches the context and data table.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="intersection">The intersection.</param>
        /// <returns></returns>
        public static (ReportViewContext, DataTable) GetContextAndDataTableForIntersection(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
        {
            // A blank or unknown context id yields (null, null) rather than an exception, so
            // callers must check the context before using it.
            if (String.IsNullOrWhiteSpace(reportViewContextId))
                return (null, null);

            ReportViewContext sourceReportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (sourceReportViewContext == null)
                return (null, null);

            ReportViewContext reportViewContext = new ReportViewContext(sourceReportViewContext, userContext);
            DataTable newTable = ReportHelper.GetReportDataTable(sourceReportViewContext, pageIndex);

            // Clone copies only the schema; rows are imported below between BeginLoadData and
            // EndLoadData so notifications, index maintenance and constraint checks are deferred
            // until the whole batch is in.
            var dataView = newTable.Clone();
            dataView.BeginLoadData();

            List<IntersectionData> intersections = new List<IntersectionData>();
            // Matrix intersections are used only when a target intersection is given and the
            // caller asks for the matrix; every other case reads the aggregation intersections,
            // and either list stays empty if its source is null.
            if (intersection != null && useMatrix)
            {
                if (sourceReportViewContext.MatrixOutput != null)
                {
                    intersections = sourceReportViewContext.MatrixOutput.IntersectionData;
                }
            }
            else
            {
                if (sourceReportViewContext.ReportAggregationData != null)
                {
                    intersections = sourceReportViewContext.ReportAggregationData.IntersectionData;
                }
            }

            // The target table is a clone of the page table, so its type decides which ImportRow
            // overload is used; the ReportDataTable overload also receives the row's position.
            bool IsReportDataTable = dataView is ReportDataTable;

            if (intersection != null)
            {
                var rows = ReportMatrixHelper.GetIntersectionData(intersections, intersection);
                for (var rowIndex = 0; rowIndex < rows.Length; rowIndex++)
                {
                    if (IsReportDataTable)
                    {
                        ((ReportDataTable)dataView).ImportRow(rows[rowIndex], rowIndex);
                    }
                    else
                    {
                        dataView.ImportRow(rows[rowIndex]);
                    }
                }
            }
            else
            {
                // With no intersection every row of the requested page is copied, so the result
                // holds the full page.
                for(var i = 0; i < newTable.Rows.Count; i++)
                {
                    if (IsReportDataTable)
                    {
                        ((ReportDataTable)dataView).ImportRow(newTable.Rows[i], i);
                    }
                    else
                    {
                        dataView.ImportRow(newTable.Rows[i]);
                    }
                }
            }

            dataView.EndLoadData();

            // The source view's filter and sort are carried over so the drilled rows are shown in
            // the same order and with the same filter as the report they came from.
            dataView.DefaultView.RowFilter = newTable.DefaultView.RowFilter;
            dataView.DefaultView.Sort = newTable.DefaultView.Sort;

            // Both counts come from the imported rows, and HasAllDataInMemory tells the result
            // builder not to fetch data again; with no matching rows both counts are zero.
            reportViewContext.DataViewRowCount = reportViewContext.InMemoryRowCount = dataView.Rows.Count;
            reportViewContext.HasAllDataInMemory = true;

            ReportHelper.BuildReportViewResult(reportViewContext, pageIndex, textOutputType, true, dataView, true);

            return (reportViewContext, dataView);
        }

        /// <summary>
        /// Loads the report tile data.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext object of the current user, a null user context implies internal execution of the report with no user permission checking.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="tileId">The tile id.</param>
        /// <param name="tileName">The tile name.</param>
        /// <returns>Resulting context ( contains output ) based on inputs.</returns>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportViewContext LoadReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        {

            // The new context is stored under its own id and the drill-down info records the
            // source context, tile id and tile name, so the tile view can be rebuilt later from
            // the same inputs.
            var (reportViewContext, newDataView) = GetReportTileDataContext(userContext, reportViewContextId, pageIndex, textOutputType, tileId, tileName);
            if (reportViewContext == null)
                return null;

            ReportViewContextStorage.Store(reportViewContext);
            ReportDataTable.AddOrUpdate(reportViewContext.ContextId, newDataView);
            ReportDrillDownData.AddOrUpdate(reportViewContext.ContextId, new TilesViewDrillDownInfo
            {
                SourceReportContextId = reportViewContextId,
                TextOutputType = textOutputType,
                TileId = tileId,
                TileName = tileName,
                ReportContextId = reportViewContext.ContextId
            });

            // The built rows are released only after the context and its table are stored;
            // releasing them earlier would drop output before it is persisted.
            ReportHelper.ReleaseReportViewResultRows(reportViewContext.ContextId);

            return reportViewContext;
        }

		public static (ReportViewContext, DataTable) GetReportTileDataContext(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        {
            if (String.IsNullOrWhiteSpace(reportViewContextId))
                return (null, null);

            ReportViewContext sourceReportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (sourceReportViewContext == null)
                return (null, null);

            ReportViewContext reportViewContext = new ReportViewContext(sourceReportViewContext, userContext);
            DataTable newTable = ReportHelper.GetReportDataTable(sourceReportViewContext, pageIndex);

            var dataView = newTable.Clone();
            dataView.BeginLoadData();

            // When the report has no tiles, or no tile matches tileId, no rows are imported and
            // the result is built from an empty table with the source schema.
            if (sourceReportViewContext.HasTiles)
            {
                var tile = sourceReportViewContext.Tiles.FirstOrDefault(item => item.Id == tileId);
                if (tile != null)
                {
                    // RowsInTile receives every row of the page table as returned by Select with
                    // no filter expression.
                    var rowsInTile = tile.TileProvider.RowsInTile(tileName, newTable.Select());

                    bool IsReportDataTable= dataView is ReportDataTable;

                    for(var i = 0; i < rowsInTile.Length; i++)
                    {
                        if (IsReportDataTable)
                        {
                            ((ReportDataTable)dataView).ImportRow(rowsInTile[i], i);
                        }
                        else
                        {
                            dataView.ImportRow(rowsInTile[i]);
                        }
                    }
                }
            }

            dataView.EndLoadData();

            dataView.DefaultView.RowFilter = newTable.DefaultView.RowFilter;
            dataView.DefaultView.Sort = newTable.DefaultView.Sort;

            // Unlike the intersection path, the row counts are not set here; only the in-memory
            // flag is.
            reportViewContext.HasAllDataInMemory = true;

            ReportHelper.BuildReportViewResult(reportViewContext, pageIndex, textOutputType, true, dataView, true);

            return (reportViewContext, dataView);
        }

        /// <summary>
        /// Loads the intersection's data for the aggregation.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext object of the current user, a null user context implies internal execution of the report with no user permission checking.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="intersection">The intersection for data loading.</param>
        /// <returns>Resulting context ( contains output ) based on inputs.</returns>
        [UserCheck]
        [DoNotTranslateDate]
        public string LoadJsonReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
        {
            // LoadReportIntersectionData is not shown checking for a null result, so an unknown or
            // blank context id will fail at the ReportViewResult access below.
            ReportViewContext reportViewContext = LoadReportIntersectionData(userContext, reportViewContextId, pageIndex, textOutputType, intersection, useMatrix);

            if (reportViewContext.ReportViewResult != null && reportViewContext.ReportViewResult.Rows != null)
            {
                // Rows are converted to JsonReportRow and Rows is replaced with an empty array, so
                // each row appears once in the JSON, under JsonRows.
                foreach(ReportRow row in reportViewContext.ReportViewResult.Rows)
                {
                    reportViewContext.ReportViewResult.JsonRows.Add(new JsonReportRow(row));
                }
                reportViewContext.ReportViewResult.Rows = new ReportRow[] { };
            }

            // Null members are left out of the JSON to keep the payload small; the client must
            // treat a missing property as null.
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(reportViewContext, Formatting.None, settings);
        }

        /// <summary>
        /// Loads the report tile data.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext object of the current user, a null user context implies internal execution of the report with no user permission checking.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="tileId">The tile id.</param>
        /// <param name="tileName">The tile name.</param>
        /// <returns>Resulting context ( contains output ) based on inputs.</returns>
        [UserCheck]
        [DoNotTranslateDate]
        public string LoadJsonReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        {   
            ReportViewContext reportViewContext = LoadReportTileData(userContext, reportViewContextId, pageIndex, textOutputType, tileId, tileName);

            if (reportViewContext != null && reportViewContext.ReportViewResult != null && reportViewContext.ReportViewResult.Rows != null)
            {
                foreach (ReportRow row in reportViewContext.ReportViewResult.Rows)
                {
                    reportViewContext.ReportViewResult.JsonRows.Add(new JsonReportRow(row));
                }
                reportViewContext.ReportViewResult.Rows = new ReportRow[] { };
            }

            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(reportViewContext, Formatting.None, settings);
        }
        
        /// <summary>
        /// Gets the calendar for calendar summary.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="limitItems">The limit items.</param>
        /// <returns></returns>
        [UserCheck]
        [DoNotTranslateDate]
        public CalendarItem[] GetCalendarForCalendarSummary(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems)
        {
            if (reportViewContextId == null)
                return null;

            ReportViewContext reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if(reportViewContext == null)
                return null;

            ReportDefinition reportDef = reportViewContext.ReportDefinition;
            if (reportDef == null)
                return null;

            // The calendar is anchored to the first day of the start date's month, e.g. a start of
            // 17 March gives 1 March.
            reportDef.CurrentCalendar = new DateTime(startDate.Year, startDate.Month, 1);
            var reportAction = ReportHelper.GetActionProviders(reportDef);

            List<CalendarItem> calendarItems = new List<CalendarItem>();
            Dictionary<DateTime, Dictionary<string, CalendarItem>> dictCache = new Dictionary<DateTime, Dictionary<string, CalendarItem>>();

            // Only providers whose FieldName the report lists are used; the others on the
            // definition are ignored.
            string[] calProvidersByReport = ReportHelper.GetCalendarProvidersByReport(reportDef);
            List<ICalendarProvider> thisReportCalProviders = new List<ICalendarProvider>();

            foreach (ICalendarProvider calProv in reportDef.CalendarProviders ?? new ICalendarProvider[0])
            {
                if (calProvidersByReport.Contains(calProv.FieldName))
                {
                    thisReportCalProviders.Add(calProv);
                }
            }
            // A report without calendar providers has no calendar items (an empty provider filter
            // is no valid condition).
            if (thisReportCalProviders.Count == 0)
                return calendarItems.ToArray();
            // A new GUID keeps this temporary filter distinct from any filter already on the
            // context, so the Remove below takes out exactly this one.
            string calendarFilterId = Guid.NewGuid().ToString();
            ContextReportFilter filter = new ContextReportFilter()
            {
                Filter = new CalendarProvidersFilter() { CalendarProviders = thisReportCalProviders.ToArray(), StartDate = startDate, EndDate = endDate },
                ContextFilterId = calendarFilterId
            };
            // The filter must be added before the data is loaded and removed right after, so it
            // limits only this fetch and does not stay on the stored context.
            reportViewContext.ContextFilters?.Add(filter);//add this filter so it's applied to get data
            var newDataTable = ReportHelper.SetupReportViewContextData(reportViewContext, 0);
            reportViewContext.ContextFilters?.Remove(filter);

            DataView calendarDataView = new DataView(newDataTable);

            foreach (ICalendarProvider calProv in thisReportCalProviders)
            {
                calendarDataView.RowFilter = calProv.GetRowFilter(startDate, endDate);

                foreach (DataRowView itemView in calendarDataView)
                {
                    var dataPairs = reportDef.BuildDataPairsRootObjects(itemView.Row, reportDef.Columns);
                    var calendarItem = calProv.ProcessRow(itemView.Row, startDate, endDate, reportDef.CalendarSummary, dataPairs, reportAction.ToArray());

                    // With a timeline, each row becomes one item spanning its dates; otherwise the
                    // item is repeated once for every calendar day it covers.
                    if (reportDef.SpecifyCalendarTimeline)
                    {
                        calendarItems.Add(calendarItem);
                    }
                    else
                    {
                        // Days are compared by date only and the end date is included, e.g. an
                        // item from 3 May 22:00 to 5 May 01:00 is added for 3, 4 and 5 May.
                        for (DateTime dateItem = new DateTime(calendarItem.StartDate.Year, calendarItem.StartDate.Month, calendarItem.StartDate.Day);
                            dateItem < new DateTime(calendarItem.EndDate.Year, calendarItem.EndDate.Month, calendarItem.EndDate.Day).AddDays(1);
                            dateItem = dateItem.AddDays(1))
                        {
                            if (!dictCache.ContainsKey(dateItem))
                                dictCache.Add(dateItem, new Dictionary<string, CalendarItem>());

                            // A day is skipped once it holds more than MaxNumberOfEventsInCell
                            // items; because the check uses less-than, a day can take one item
                            // past that limit before it stops.
                            if (reportViewContext.MaxNumberOfEventsInCell < dictCache[dateItem].Count)
                                continue;

                            //Adding the colors to the calendar data
                            if (reportDef.UseRowColoring)
                            {
                                // A rule is tried only if it is non-null and either names an
                                // existing rule or an existing colour flow; the first rule that
                                // returns colours wins.
                                foreach (ReportRuleColor rule in (reportDef.RowColorRules ?? new ReportRuleColor[0]).Where(rule => rule != null && ((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) || (rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId))))
                                )
                                {
                                    calendarItem.Colors = ReportHelper.RunReportColorRule(rule, itemView.Row);

                                    if (calendarItem.Colors != null)
                                        break; //done processing colors
                                }
                            }
                            // The key is a fresh GUID, so this dictionary is used only to count
                            // items per day and duplicate items never collide.
                            dictCache[dateItem].Add(Guid.NewGuid().ToString(), calendarItem);
                            calendarItems.Add(calendarItem);
                        }
                    }
                }
            }

            // The table loaded with the calendar filter replaces the table stored for the source
            // context, so later drills such as DrillCalendar read this filtered data.
            ReportDataTable.AddOrUpdate(reportViewContextId, newDataTable);//update the data to the newest version

            return calendarItems.ToArray();
        }

        /// <summary>
        /// Gets the calendar.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="limitItems">The limit items.</param>
        /// <returns></returns>
        [UserCheck]
        public CalendarItem[] GetCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems)
        {
            return GetCalendarForCalendarSummary(userContext, reportViewContextId, startDate, endDate, limitItems);
        }

        /// <summary>
        /// Drills the matrix.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="cellId">The cell id.</param>
        /// <returns></returns>
        [UserCheck]
        public ReportViewContext DrillMatrix(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string cellId)
        {
            // The intersection is resolved from the source context and cell before loading, and
            // the drill-down info records the cell id so the view can be rebuilt.
            var intersection = ReportDrillDownHelper.GetIntersectionDataForMatrix(reportViewContextId, cellId);

            ReportViewContext reportViewContext = LoadReportIntersectionData(userContext, reportViewContextId, pageIndex, textOutputType, intersection, true);

            ReportDrillDownData.AddOrUpdate(reportViewContext.ContextId, new MatrixViewDrillDownInfo
            {
                SourceReportContextId = reportViewContextId,
                TextOutputType = textOutputType,
                ReportContextId = reportViewContext.ContextId,
                CellId = cellId
            });

            return reportViewContext;
        }

        /// <summary>
        /// Drills the chart.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <param name="chartId">The chart id.</param>
        /// <param name="chartArrayModel">The chart array model.</param>
        /// <returns></returns>
        [UserCheck]
        public ReportViewContext DrillChart(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, bool useMatrixAsSource, string chartId, ChartArrayModel chartArrayModel)
        {
            var intersection = ReportDrillDownHelper.GetIntersectionDataForChart(reportViewContextId, chartId, chartArrayModel);

            // Chart drills always load page 0, whatever pageIndex the caller passes.
            ReportViewContext reportViewContext = LoadReportIntersectionData(userContext, reportViewContextId, 0, textOutputType, intersection, useMatrixAsSource);

            ReportDrillDownData.AddOrUpdate(reportViewContext.ContextId, new ChartsViewDrillDownInfo
            {
                SourceReportContextId = reportViewContextId,
                TextOutputType = textOutputType,
                ReportContextId = reportViewContext.ContextId,
                UseMatrixAsSource = useMatrixAsSource,
                ChartArrayModel = chartArrayModel,
                ChartId = chartId,
            });

            return reportViewContext;
        }

        /// <summary>
        /// Drills the calendar.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="textOutputType">Type of the text output.</param>
        /// <returns></returns>
        [UserCheck]
        public ReportViewContext DrillCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, ReportTextOutputType textOutputType)
        {
            // The drilled context and its table are stored under the new context id before the
            // result rows are released.
            var (reportViewContext, dataView) = GetDrillCalendarData(userContext, reportViewContextId, startDate, endDate, textOutputType);
            if (reportViewContext == null)
                return null;

            ReportViewContextStorage.Store(reportViewContext);
            ReportDataTable.AddOrUpdate(reportViewContext.ContextId, dataView);
            ReportDrillDownData.AddOrUpdate(reportViewContext.ContextId, new CalendarViewDrillDownInfo
            {
                EndDate = endDate,
                StartDate = startDate,
                SourceReportContextId = reportViewContextId,
                TextOutputType = textOutputType,
                ReportContextId = reportViewContext.ContextId
            });

            ReportHelper.ReleaseReportViewResultRows(reportViewContext.ContextId);
            

            return reportViewContext;
        }

        public static (ReportViewContext, DataTable) GetDrillCalendarData(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, ReportTextOutputType textOutputType)
        {
            if (reportViewContextId == null)
                return (null, null);

            ReportViewContext sourceReportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (sourceReportViewContext == null)
                return (null, null);

            ReportDefinition reportDef = sourceReportViewContext.ReportDefinition;
            // The calendar drill works on the table last stored for the source context, which
            // GetCalendarForCalendarSummary replaces with its filtered data.
            DataTable sourceTable = ReportDataTable.GetByContextId(reportViewContextId);
            ReportViewContext reportViewContext = new ReportViewContext(sourceReportViewContext, userContext);


            DataView dataView = new DataView(sourceTable);
            StringBuilder rowFilter = new StringBuilder();

            string[] calProvidersByReport = ReportHelper.GetCalendarProvidersByReport(reportDef);
            foreach (ICalendarProvider calProv in sourceReportViewContext.ReportDefinition.CalendarProviders)
            {
                if (calProvidersByReport.Contains(calProv.FieldName))
                {
                    string row = calProv.GetRowFilter(startDate, endDate);
                    // Filters from several providers are joined with OR, so a row is kept if any
                    // provider's date range matches it.
                    rowFilter.AppendFormat("{0}{1}", rowFilter.Length > 0 ? " OR " : string.Empty, row);
                }
            }

            DataTable newDataView;

            // With no matching providers the result is an empty table with the source schema
            // rather than every row.
            if (rowFilter.Length > 0)
            {
                dataView.RowFilter = rowFilter.ToString();
                newDataView = dataView.ToTable();
            }
            else
                newDataView = sourceTable.Clone();

            newDataView.DefaultView.RowFilter = sourceTable.DefaultView.RowFilter;
            newDataView.DefaultView.Sort = sourceTable.DefaultView.Sort;

            reportViewContext.HasAllDataInMemory = true;
            
            ReportHelper.BuildReportViewResult(reportViewContext, 0, textOutputType, true, newDataView, true);

            return (reportViewContext, newDataView);
        }

        /// <summary>
        /// Gets the tiles.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <returns></returns>
        [UserCheck]
        [DoNotTranslateDate]
        public Tile[] GetTiles(AbstractUserContext userContext, string reportViewContextId)
        {
            if (reportViewContextId == null)
                return null;

            ReportViewContext reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (reportViewContext == null)
                return null;
            DataTable reportData = ReportHelper.SetupReportViewContextData(reportViewContext, 0);

            return ReportHelper.GetTiles(reportViewContext, reportData);
        }

        /// <summary>
        /// Gets the intersection's data for a specific tile.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="tileId">Id of the tile.</param>
        /// <param name="tileName">Name of the tile.</param>
        /// <returns></returns>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportViewResult GetTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName)
        {
            if (reportViewContextId == null)
                return null;

            ReportViewContext reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if(reportViewContext == null)
                return null;
            if (reportViewContext.ReportDefinition == null)
                return null;
            
            DataRow[] rows = new DataRow[] { };
            ReportViewResult reportViewResult = new ReportViewResult();

            // Tile rows come from the page the context currently shows, not from a page the caller
            // picks.
            DataTable reportData = ReportHelper.GetReportDataTable(reportViewContext, reportViewContext.PageIndex);
            if (reportViewContext.HasTiles && reportData != null)
            {
                var tile = reportViewContext.Tiles.FirstOrDefault(item => item.Id == tileId);
                if (tile != null)
                {
                    rows = tile.TileProvider.RowsInTile(tileName, reportData.Select());
                }

                // This call runs only when the report has tiles and data; otherwise an empty
                // ReportViewResult is returned. An unknown tile id also gives a result built from
                // no rows.
                reportViewResult = ReportHelper.BuildReportViewResultForRows(reportViewContext, rows);
            }

            return reportViewResult;
        }

        /// <summary>
        /// Gets the json tile data.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="tileId">The tile id.</param>
        /// <param name="tileName">The tile name.</param>
        /// <returns></returns>
        [UserCheck]
        [DoNotTranslateDate]
        public string GetJsonTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName)
        {
            ReportViewResult reportViewResult = GetTileData(userContext, reportViewContextId, tileId, tileName);

            if (reportViewResult != null && reportViewResult.Rows != null)
            {
                foreach (ReportRow row in reportViewResult.Rows)
                {
                    reportViewResult.JsonRows.Add(new JsonReportRow(row));
                }
                reportViewResult.Rows = new ReportRow[] { };
            }

            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(reportViewResult, Formatting.None, settings);
        }


        /// <summary>
        /// Loads the raw data report.  Needed to honor tiles for expression arguments
        /// Does not take the report from the cache.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext referring to whom to execute the event as.</param>
        /// <param name="elementRegistrationId">The path to the report to open.</param>
        /// <param name="folderId">The folder id, if different than the report view context folder.  This allows
        /// supporting report copies and sending the original folder to limit permissions checks</param>
        /// <returns>A ReportViewResult class that shows the result of executing the Report.</returns>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportViewResult LoadReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId)
        {
            ReportDefinition reportDef = ReportHelper.LoadReport(userContext, elementRegistrationId);

            if (reportDef == null)
            {
                return null;
            }

            // The null third argument creates the context without a user, and the context is
            // released right after its result is read so it does not stay in storage.
            ReportViewContext reportViewContext = new ReportViewContext(reportDef, folderId, null);

            ReportHelper.FillReportViewContext(reportViewContext, 0, ReportTextOutputType.Default, false);

            ReportViewResult result = reportViewContext.ReportViewResult;
            
            ReleaseReportContext(userContext, reportViewContext.ContextId);
            return result;
        }

        /// <summary>
        /// Called to get the export of the Report.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext referring to whom to execute the event as.</param>
        /// <param name="elementRegistrationId">The path to the report to open.</param>
        /// <param name="folderId">The folder id, if different than the report view context folder.  This allows
        /// supporting report copies and sending the original folder to limit permissions checks</param>
        /// <param name="queryString">Semi-colon seperated items from the url for export override/identification.</param>
        /// <returns>A ReportViewResult class that shows the result of executing the Report.</returns>
        [DoNotTranslateDate]
        public ReportViewResult LoadReportRawDataWithQueryString(AbstractUserContext userContext, string elementRegistrationId, string folderId, string queryString)
        {
            // CanUse is checked with a bitwise test, so it must be set among the effective flags
            // on this folder; without it a BusinessRuleException is thrown before the report is
            // loaded.
            var folderPermission = FolderService.GetAccountEffectivePermissionInternal(
                userContext,
                folderId,
                userContext.GetAccount().AccountID);

            if ((folderPermission & FolderPermission.CanUse) != FolderPermission.CanUse)
                throw new BusinessRuleException("Must have 'Can Use' permission to execute this Report");

            ReportDefinition reportDef = ReportHelper.LoadReport(userContext, elementRegistrationId);

            if (reportDef == null)
            {
                return null;
            }

            ReportViewContext reportViewContext = new ReportViewContext(reportDef, folderId, null);
            // The query string must be set before FillReportViewContext so it takes part in that
            // run.
            reportViewContext.SetQueryString(queryString);

            ReportHelper.FillReportViewContext(reportViewContext, 0, ReportTextOutputType.Default, false);

            ReportViewResult result = reportViewContext.ReportViewResult;

            ReleaseReportContext(userContext, reportViewContext.ContextId);
            return result;
        }
    }
}
