/*
 * Builds a flat, export-ready snapshot of a report view from a ReportViewContext.
 * BuildReportOutputData loads the report data, aggregates it into a cube, and then fills a
 * ReportOutputData with printable columns, filter settings and each requested view: charts, text,
 * hierarchical, blurb, cells and calendar. Most view builds read their result back from
 * context.ReportViewResult. Rows are then collected either as a recursive tree of ReportGroup
 * objects or as one flat list. GetDynamicDataRow turns each DataRow into named pairs, formatting
 * values and attaching colour rule results.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.AOP;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Matrix;
using System.Globalization;
using TorveNor.Utilities.Data;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Chart;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        #region Service Methods

        /// <summary>
        /// Returns null instead of throwing when there is no context, no report definition, no
        /// columns, or no aggregation cube. Otherwise it returns an output whose optional views are
        /// filled only when they appear in views and the context supports them.
        /// </summary>
        public static ReportOutputData BuildReportOutputData(ReportViewContext context, ReportView[] views)
        {
            if (context == null)
            {
                return null;
            }
            
            var report = context.ReportDefinition;
            DataTable data = null;
            if (report == null)
            {
                return null;
            }
            var hasColumns = context.HasColumns;
            if (hasColumns == false)
            {
                return null;
            }
            // When the context does not already hold all rows, RequiresAllDataInMemory is raised
            // only around this one load and then set back to false, so the full table comes back
            // here without changing the flag for later callers; both branches load the same way
            // from index 0.
            var hasAllDataInMemory = context.HasAllDataInMemory;
            if (hasAllDataInMemory == false)
            {
                context.RequiresAllDataInMemory = true;
                data = ReportHelper.SetupReportViewContextData(context, 0);
                context.RequiresAllDataInMemory = false;
            }
            else
            {
                data = ReportHelper.SetupReportViewContextData(context, 0);
            }

            // The cube groups and aggregates the loaded table; group output and the flat AllData
            // list are both read from it further down.
            var cube = ReportMatrixHelper.GetAggregationOutput(context, data);
            if (cube == null)
            {
                return null;
            }

            ReportOutputData output = new ReportOutputData();
            output.Report = context.ReportDefinition;


            // Only columns marked IncludeInPrint are kept, and this same array is reused for group
            // titles and row values, so a non-printed column never appears in any output row.
            var columns = context.Configuration.Columns.Where(c => c.IncludeInPrint).ToArray();
            output.Columns = columns.Select(item => new ColumnData()
            {
                Name = item.Title,
                Width = Convert.ToInt32(item.Width),
                Filter = item.FilterText,
                ValueFormat = item.FormatOptions == NumberFormatOptions.None ? null : ReportHelper.GetExcelFormat(item, ReportHelper.GetReportColumnInfoCulture(item, context.Culture)),
                Alignment = item.Alignment,
                Wrapping = item.Wrapping
            }).ToArray();

            List<FilterData> filters = new List<FilterData>();
            foreach (var filter in context.Filters)
            {
                // Reflection picks the filter's public properties that carry
                // PropertyClassificationAttribute and lack NoRuntimeEditableAttribute; each
                // becomes a pair named after the property, so the set of exported values depends
                // on the filter's concrete type.
                var properties = filter.GetType().GetProperties().Where(p=>PropertyClassificationAttribute.Of(p)!=null && NoRuntimeEditableAttribute.Of(p) == null).ToArray();
                List<DataPair> values = new List<DataPair>();
                foreach (var prop in properties)
                {
                    values.Add(new DataPair(prop.Name, prop.GetValue(filter)));
                }
                filters.Add(new FilterData()
                {
                    Name = filter.Name,
                    Values =new DynamicDataRow(values.ToArray()),
                    IsRuntimeFilter = filter.IsRuntimeEditable,
                    IsSharingValue = filter.IsSharingValue,
                });
            }
            output.Filters = filters.ToArray();
            // Charts are built only when requested and the report defines some; otherwise
            // output.Charts stays unset.
            if (views.Contains(ReportView.Charts) && report.Charts.IsNotEmpty())
            {
                List<ChartOutputData> charts = new List<ChartOutputData>();
                foreach (var chart in context.ReportDefinition.Charts)
                {
                    var chartOutput =  ReportHelper.BuildChartOutputData(context, chart);
                    charts.Add(chartOutput);
                }

                output.Charts = charts.ToArray();
            }

            // Each view below sits in its own try/catch, so a failure only logs a warning and
            // leaves that one view null while the others and the row data are still produced.
            if (views.Contains(ReportView.Text))
            {
                try
                {
                    ReportHelper.BuildReportViewResultByView(context, data, 0, ReportTextOutputType.Text, false);
                    var textViewData = new List<TextOutputData>();
                    // If the build produced no result, TextData becomes an empty array rather than
                    // null; null here means the build threw.
                    if ( context.ReportViewResult != null)
                    {
                        foreach (var item in context.ReportViewResult.TextOutput)
                        {
                            // Each text item is turned from HTML into plain text and wrapped in a
                            // one-pair row named "Text".
                            var pair = new DataPair()
                            {
                                Name = "Text",
                                OutputValue = StringUtils.HtmlToAscii(item.ItemText, true)
                            };
                            textViewData.Add(new TextOutputData() { Values = new DynamicDataRow(new[] {pair}) });
                        }
                    }
                    output.TextData = textViewData.ToArray();
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error building text view");
                    output.TextData = null;
                }
            }

            if (views.Contains(ReportView.HierarchicalView))
            {
                try
                {
                    ReportHelper.BuildReportViewResultByView(context, data, 0, ReportTextOutputType.Hierarchical);
                    // GetHierarchicalViewOutputDataRows starts from the top-level parents at level
                    // 0 and flattens the tree; nothing is set when the build gives no data
                    // provider.
                    var dataProvider = context.ReportViewResult?.HierarchicalViewDataProvider;
                    if (dataProvider != null)
                    {
                        var parents = dataProvider.GetAllTopLevelParents();
                        output.HierarchicalViewOutputData = new HierarchicalViewOutputData()
                        {
                            Rows = GetHierarchicalViewOutputDataRows(dataProvider, parents, 0, context.Configuration.Columns),
                        };
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error building hierarchical view");
                }
            }

            if (views.Contains(ReportView.Blurb))
            {
                try
                {
                    ReportHelper.BuildReportViewResultByView(context, data, 0, ReportTextOutputType.Blurb);
                    var blurbViewData = new List<TextOutputData>();
                    if (context.ReportViewResult != null)
                    {
                        // Same handling as the text view: each blurb item becomes a one-pair
                        // "Text" row of plain text, and an absent result gives an empty array.
                        foreach (var item in context.ReportViewResult.BlurbOutput)
                        {
                            var pair = new DataPair()
                            {
                                Name = "Text",
                                OutputValue = StringUtils.HtmlToAscii(item.ItemText, true)
                            };
                            blurbViewData.Add(new TextOutputData() { Values = new DynamicDataRow(new[] { pair }) });
                        }
                    }
                    output.BlurbData = blurbViewData.ToArray();
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error building blurb view");
                    output.BlurbData = null;
                }
            }

            // Cells are exported only when requested and the context shows the cells template;
            // output.Cells may still be null if the build stored no result.
            if (views.Contains(ReportView.Cells) && context.ShowCellsTemplate)
            {
                try
                {
                    ReportHelper.BuildReportViewResultByView(context, data, 0, ReportTextOutputType.Cells);
                    output.Cells = context.ReportViewResult?.ReportCells;
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error building cell view");
                    output.Cells = null;
                }
            }

            if (views.Contains(ReportView.Calendar) && context.HasCalendar)
            {
                try
                {
                    // The calendar covers exactly the displayed month: for a 30-day month minDate
                    // is day 1 at 00:00:00 and maxDate is day 30 at 23:59:59, and both go to every
                    // provider's row filter.
                    DateTime displayedMonth = context.CurrentCalendar;
                    int numberOfDays = DateTime.DaysInMonth(displayedMonth.Year, displayedMonth.Month);

                    DateTime minDate = new DateTime(displayedMonth.Year, displayedMonth.Month, 1, 0, 0, 0);
                    DateTime maxDate = new DateTime(displayedMonth.Year, displayedMonth.Month, numberOfDays, 23, 59, 59);

                    // This view is used instead of data.Select because the view implements the ISupportInitialize interface,
                    // so setting the RowFilter is faster when they are called in bulk then referencing the rows repeatedly
                    DataView rowFilterView = new DataView(data);

                    // The returned collection is checked against each provider's FieldName, so
                    // only providers of report.CalendarProviders whose field it lists are
                    // processed.
                    var calendarProviders = ReportHelper.GetCalendarProvidersByReport(report);
                    List<CalendarOutputData> calendarOutput = new List<CalendarOutputData>();


                    // Maps each calendar day to the entity names already placed on it, so one
                    // entity name appears at most once per day, whichever provider or row reaches
                    // it first.
                    var daysProcessed = new Dictionary<DateTime, Dictionary<string, CalendarItem>>();
                    foreach (ICalendarProvider provider in report.CalendarProviders)
                    {
                        if (calendarProviders.Contains(provider.FieldName))
                        {
                            // The one DataView is reused, and its RowFilter is replaced for each
                            // provider before that provider's rows are enumerated.
                            rowFilterView.RowFilter = provider.GetRowFilter(minDate, maxDate);
                            foreach (DataRowView rowView in rowFilterView)
                            {
                                // BuildDataPairsRootObjects runs on each row before ProcessRow
                                // turns that row into a calendar item.
                                report.BuildDataPairsRootObjects(rowView.Row, report.Columns);
                                var calItem = provider.ProcessRow(rowView.Row, minDate, maxDate, report.CalendarSummary);

                                // Start and end are cut to midnight so the loop steps over whole
                                // days: an item from day 3 at 10:00 to day 5 at 09:00 gives
                                // currentDay day 3 and maxDay day 5, and the bound maxDay plus one
                                // day makes the loop visit days 3, 4 and 5.
                                DateTime currentDay = new DateTime(calItem.StartDate.Year, calItem.StartDate.Month, calItem.StartDate.Day);
                                DateTime maxDay = new DateTime(calItem.EndDate.Year, calItem.EndDate.Month, calItem.EndDate.Day);
                                for (; currentDay < maxDay.AddDays(1); currentDay = currentDay.AddDays(1))
                                {

                                    if (!daysProcessed.ContainsKey(currentDay))
                                    {
                                        daysProcessed.Add(currentDay, new Dictionary<string, CalendarItem>());
                                    }

                                    if (!daysProcessed[currentDay].ContainsKey(calItem.EntityName))
                                    {
                                        daysProcessed[currentDay].Add(calItem.EntityName, calItem);
                                        // A new entry is added for every day the item covers. With
                                        // SpecifyCalendarTimeline each entry starts and ends on
                                        // that single day; without it each entry repeats the
                                        // item's full start and end.
                                        calendarOutput.Add(new CalendarOutputData()
                                        {
                                            StartDate = report.SpecifyCalendarTimeline ? currentDay : calItem.StartDate,
                                            EndDate = report.SpecifyCalendarTimeline ? currentDay : calItem.EndDate,
                                            Text = StringUtils.HtmlToAscii(calItem.EntityName, true)
                                        });
                                    }

                                }
                            }
                        }
                    }
                    output.Calendar = calendarOutput.ToArray();
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error building calendar view");
                    output.Calendar = null;
                }
            }

            
            List< DynamicDataRow> allData = new List<DynamicDataRow>();
            // With grouping configured, every non-summary top-level cube row becomes a ReportGroup
            // tree, and GetReportGroup appends each leaf's rows to allData along the way, so
            // AllData follows group order.
            if (ArrayUtilities.IsNotEmpty(context.Configuration.Groups))
            {
                output.GroupBy = context.Configuration.Groups;
                var rowData = new List<ReportGroup>();
                foreach (var row in cube.Rows)
                {
                    if (row.DimensionType != DataDimensionType.Summary)
                    {
                        var group = GetReportGroup(context, columns, cube, row, allData);
                        rowData.Add(group);
                    }
                }

                output.ReportGroups = rowData.ToArray();
            }
            else
            {
                // Without grouping, all rows come from the intersection of the cube's first row
                // and first column, which relies on the cube having at least one of each.
                allData.AddRange(GetDynamicDataRows(context, columns, cube.GetIntersection(cube.Rows[0], cube.Columns[0]).Rows));
            }

            if (views.Contains(ReportView.Matrix) && context.HasMatrix)
            {
                PopulateMatrixOutput(context, output);
            }

            output.AllData = allData.ToArray();
            return output;
        }

        private static void PopulateMatrixOutput(ReportViewContext context, ReportOutputData outputData)
        {
        }

        /// <summary>
        /// Flattens the tree depth-first, each row followed at once by all its descendants. A
        /// parent A with children A1 and A2 gives A at level 0, then A1 and A2 at level 1.
        /// </summary>
        public static HierarchicalViewOutputDataRow[] GetHierarchicalViewOutputDataRows(HierarchicalViewDataProvider dataProvider,
            HierarchicalViewRow[] hierarchicalViewRows, int level, ReportColumnInfo[] columns)
        {
            List<HierarchicalViewOutputDataRow> output = new List<HierarchicalViewOutputDataRow>();
            foreach (var hierarchicalViewRow in hierarchicalViewRows)
            {
                output.Add(new HierarchicalViewOutputDataRow()
                {
                    Value = new DynamicDataRow(hierarchicalViewRow.Data.Select(t => new DataPair(columns.FirstOrDefault(col=>col.FieldName == t.Name)?.Title, t.OutputValue)).ToArray()),
                    Level = level
                });
                if (!hierarchicalViewRow.IsLeaf)
                {
                    // Children of a non-leaf row are looked up by its child field value with an
                    // empty string array, and are then flattened recursively at level + 1.
                    var children =dataProvider.GetChildrenReportRows(dataProvider.GetChildFieldValue(hierarchicalViewRow), new string[0]);
                    output.AddRange(GetHierarchicalViewOutputDataRows(dataProvider, children, level + 1, columns));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Builds one group from a cube row and recurses into its DataSelection children. Leaf
        /// groups get their data rows, which are also appended to allRows, the shared list that
        /// becomes AllData. With a null context only Name and GroupLevel are set.
        /// </summary>
        private static ReportGroup GetReportGroup(ReportViewContext context, ReportColumnInfo[] columns, Output data, DataDimension row, List<DynamicDataRow> allRows)
        {
            var level = row.GetLevel();
            ReportGroup group = new ReportGroup()
            {
                Name = row.Name,
                GroupLevel = level,
            };
            if (context != null)
            {
                // The group level indexes the configured group fields, and a title is set only
                // when that field is also a printed column; otherwise ColumnTitle stays unset.
                if (level < context.Configuration.Groups.Length)
                {
                    var col = columns.FirstOrDefault(item => item.FieldName == context.Configuration.Groups[level]);
                    if (col != null)
                    {
                        group.ColumnTitle = col.Title;
                    }
                }

                if (context.HasSubTotals)
                {
                    List<DynamicDataRow> subTotalRows = new List<DynamicDataRow>();
                    // The row's dimension path, as a string, is matched against the PathInfo of
                    // the precomputed group aggregations to find this group's totals.
                    ChartSource.PathInfo pathInfo = ChartSource.BuildDataDimensionPath(row);
                    if (pathInfo != null)
                    {
                        var groupAggregation =
                            context.AggregationData?.GroupAggregations?.FirstOrDefault(t =>
                                t.PathInfo == pathInfo.ToString());
                        if (groupAggregation != null)
                        {
                            // Each subtotal definition is matched by OutputName to an aggregation
                            // group, and its first item's value is taken. The row holds Label,
                            // Value and ValueFormat, and ValueFormat falls back to "{0:G}" when
                            // the definition has no format.
                            for (int i = 0; i < context.SubTotals.Length; i++)
                            {
                                SubCalcFieldDefinition subtotal = context.SubTotals[i];
                                var aggregationDataGroup =
                                    groupAggregation.AggregationDataGroup?.FirstOrDefault(t =>
                                        t.Name == subtotal.OutputName);
                                if (aggregationDataGroup != null)
                                {
                                    var item = aggregationDataGroup.AggregationDataItem[0];
                                    if (item != null)
                                    {
                                        var dynamicRow = new DynamicDataRow(new DataPair("Label",subtotal.OutputName) , new DataPair("Value",item.Value), new DataPair("ValueFormat",subtotal.Format??"{0:G}"));
                                        subTotalRows.Add(dynamicRow);
                                    }
                                }
                            }

                            // SubTotals is left unset, not set to an empty array, when no subtotal
                            // value was found.
                            if (subTotalRows.Count > 0)
                            {
                                group.SubTotals = subTotalRows.ToArray();
                            }
                        }
                    }
                }

                // A row with children becomes a branch, even when none of its children are
                // DataSelection; such a group ends up with empty SubGroups and no DataRows.
                if (row.Children != null && row.Children.Count > 0)
                {
                    var groups = new List<ReportGroup>();
                    foreach (var child in row.Children)
                    {
                        // Only DataSelection children become sub-groups; summary children
                        // are skipped.
                        if (child.DimensionType == DataDimensionType.DataSelection)
                        {
                            var subGroup = GetReportGroup(context, columns, data, child, allRows);
                            groups.Add(subGroup);
                        }
                    }

                    group.SubGroups = groups.ToArray();
                }
                else
                {
                    // A leaf takes its rows from the intersection of its own dimension with the
                    // cube's first column.
                    group.DataRows = GetDynamicDataRows(context, columns, data.GetIntersection(row, data.Columns[0]).Rows).ToArray();
                    if(ArrayUtilities.IsNotEmpty(group.DataRows))
                    {
                        allRows.AddRange(group.DataRows);
                    }
                }
            }
            return group;
        }

        
        /// <summary>
        /// Builds one output row with a pair per printed column, named by column title, followed by
        /// optional per-column colour pairs and an optional whole-row colour pair.
        /// </summary>
        private static DynamicDataRow GetDynamicDataRow(ReportViewContext context, ReportColumnInfo[] columns, DataRow row)
        {
            
            List<DataPair> values = new List<DataPair>();
            for (int i = 0; i < columns.Length; i++)
            {
                var value = ReportHelper.GetDataRowValue(row,columns[i].FieldName);
                
                // DBNull is treated the same as null, so missing database values use the report's
                // display value for null instead of being formatted.
                var objectValue = (value == DBNull.Value ? null : value);
                if (objectValue != null)
                {
                    // Value types such as numbers and dates are passed through unformatted; only
                    // reference values such as strings get culture-based formatting.
                    if (objectValue.GetType().IsValueType)
                    {
                        values.Add(new DataPair(columns[i].Title, objectValue));
                    } else
                    {
                        CultureInfo cultureInfo = ReportHelper.GetReportColumnInfoCulture(columns[i], context.Culture, objectValue);
                        var format = ReportHelper.GetFormat(columns[i], cultureInfo);
                        
                        objectValue = CultureHelper.ApplyFormat(objectValue, cultureInfo, format);
                        values.Add(new DataPair(columns[i].Title, objectValue));
                    }
                }
                else
                {
                    objectValue = context.ReportDefinition.GetDisplayValue(null);
                    values.Add(new DataPair(columns[i].Title,objectValue)); 
                }
                
                if (columns[i].ReportColumn != null && columns[i].ReportColumn.UseRowColoring)
                {
                    // A colour rule counts only if it is non-null and either has a RuleId that
                    // exists, or a flow that exists with a ColorFlowId. The first counted rule
                    // that returns a result wins, and the loop then stops.
                    foreach (var colorRule in (columns[i].ReportColumn.ColorRules ?? new ReportRuleColor[0]).Where(rule => rule != null && ((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) || (rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId)))))
                    {
                        var result = ReportHelper.RunReportColorRule(colorRule, row);
                        if (result != null)
                        {
                            // The colour pair is named from the column title, so a column titled
                            // "Amount" adds "Amount_Colors" right after its value.
                            values.Add(new DataPair() { Name = $"{columns[i].Title}_Colors", OutputValue = result });
                            break;
                        }
                    }
                }
            }

            // Row-level colouring works like the per-column rules but runs once per row and adds a
            // single "RowColors" pair, or none when no rule returns a result.
            if (context.ReportDefinition.UseRowColoring)
            {
                foreach (var colorRule in (context.ReportDefinition.RowColorRules ?? new ReportRuleColor[0]).Where(rule => rule != null && ((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) || (rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId)))))
                {
                    var result = ReportHelper.RunReportColorRule(colorRule, row);
                    if (result != null)
                    {
                        values.Add(new DataPair() { Name = $"RowColors", OutputValue = result });
                        break;
                    }
                }
            }
            return new DynamicDataRow(values.ToArray());
        }

        /// <summary>
        /// A lazy iterator: nothing is converted until the caller enumerates, which here is through
        /// ToArray or AddRange. A null array yields no rows.
        /// </summary>
        private static IEnumerable<DynamicDataRow> GetDynamicDataRows(ReportViewContext context, ReportColumnInfo[] columns, DataRow[] dataRows)
        {
            foreach (var row in dataRows ?? new DataRow[0])
            {
                yield return GetDynamicDataRow(context, columns, row);
            }
        }
        #endregion
    }
}
