/*
 * Collects the fields that a report's data sources offer, builds and parses the colon-separated
 * edit-context ids used to address a report's filters, fields and charts, and turns a report
 * definition into a DesignReportContext that the client can use. That context is keyed by the id
 * from InMemoryRegistration; ReleaseDesignReportContext uses the same id to dispose of the report
 * and unregister it. The rest of the class turns DataView rows into ReportCellOutput records
 * carrying formatted cell data, selection parameters, actions, group data, row colours and row
 * ids. It also produces the sort and row-filter expression strings applied to those views. Ids
 * made by the GetEditContextFor* methods are meant to be split again by the matching
 * Get*IdByContextId method.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using System.Text;
using System.Data;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Globalization;
using System.Xml.Linq;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// GetReportContextId strips this prefix, so "ReportContext:abc" yields "abc".
        /// </summary>
        public const string REPORT_PREFIX = "ReportContext:";
        /// <summary>
        /// Each of these three prefixes is joined with a report context id and an element id by
        /// colons, giving three colon-separated parts, e.g. "ReportFilter:ctx:f1".
        /// </summary>
        public const string FILTER_PREFIX = "ReportFilter:";
        public const string CHART_PREFIX = "ReportChart:";
        public const string FIELD_PREFIX = "ReportField:";
        public const string NAME_INDEX_SPLITTER = "_SPLITTER_";
        public const string URL_TEXT_SEPARATOR = "|^|";
        private const string IsLastPageKey = "IsLastPage";
        private const string LastLoadedPageIndexKey = "LastLoadedPageIndex";
        public const string COLUMN_NAME_SPLITTER = "_-_";

        /// <summary>
        /// Merges the fields of every filter that is also an IReportDataSource; other filters are
        /// skipped. Fields are de-duplicated on the pair Name and TableName, and the first data
        /// source that supplies a pair wins. Fields whose converter is EncryptedConverter are left
        /// out unless excludeEncryptedColumns is false. A null ReportFields array skips that
        /// source, and an exception from one source is logged so the remaining sources still
        /// contribute.
        /// </summary>
        public static IEnumerable<ReportFieldDataInfo> GetAvailableFields(IEnumerable<IReportFilter> filters, bool excludeEncryptedColumns = true)
        {
            if (filters == null)
            {
                throw new ArgumentNullException("filters");
            }

            List<ReportFieldDataInfo> fields = new List<ReportFieldDataInfo>();

            foreach (IReportFilter filter in filters)
            {
                IReportDataSource dataSource = filter as IReportDataSource;
                if (dataSource != null)
                {
                    try
                    {
                        // Reading ReportFields inside the try means an exception thrown by the
                        // getter is caught below, not passed to the caller.
                        var dataSourceFields = dataSource.ReportFields;
                        if (dataSourceFields == null)
                        {
                            continue;
                        }

                        if (excludeEncryptedColumns)
                        {
                            // Proactively removes encrypted data columns from being available for use in the report
                            dataSourceFields = dataSourceFields.Where(t => t.TypeOfFieldConverter != typeof(EncryptedConverter)).ToArray();                            
                        }

                        foreach (ReportFieldData fieldData in dataSourceFields)
                        {
                            // Null entries are ignored. A field with the same Name but a different
                            // TableName counts as distinct and is kept.
                            if (fieldData != null && !fields.Exists(fs => fs.Name == fieldData.Name && fs.TableName == fieldData.TableName))
                            {
                                // When the data source has no Name, its ToString() value labels
                                // the field instead.
                                fields.Add(new ReportFieldDataInfo(fieldData) { DataSourceName = dataSource.Name ?? dataSource.ToString() });
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // The exception is swallowed here. Fields already added from this source
                        // before the failure stay in the result.
                        log.Warn(exc, string.Format("An error occured getting the available fields for datasource '{0}'", dataSource.Name));
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// Gathers the sortable fields from each data-source filter's OrderByUniqueFields. Unlike
        /// GetAvailableFields, fields are de-duplicated on Name alone, and those marked
        /// NeverSortAndGroup are dropped. There is no try/catch, so an exception from a data source
        /// reaches the caller.
        /// </summary>
        public static IEnumerable<ReportFieldDataInfo> GetFieldsToOrderBy(IEnumerable<IReportFilter> filters)
        {
            if (filters == null)
            {
                throw new ArgumentNullException("filters");
            }

            List<ReportFieldDataInfo> uniqueFields = new List<ReportFieldDataInfo>();

            foreach (IReportFilter filter in filters)
            {
                IReportDataSource dataSource = filter as IReportDataSource;
                ReportFieldData[] dataSourceFields = dataSource != null
                    ? dataSource.OrderByUniqueFields
                    : null;
                if (dataSourceFields != null)
                {
                    foreach (ReportFieldData fieldData in dataSourceFields)
                    {
                        // Because only Name is compared, two tables that both offer a field called
                        // "Id" contribute just the first one.
                        if (fieldData != null &&
                            !uniqueFields.Exists(fs => fs.Name == fieldData.Name) &&
                            !fieldData.NeverSortAndGroup)
                        {
                            uniqueFields.Add(new ReportFieldDataInfo(fieldData)
                            {
                                DataSourceName = dataSource.Name ?? dataSource.ToString()
                            });
                        }
                    }
                }
            }

            return uniqueFields;
        }

        /// <summary>
        /// With OverrideActionContext set and both ActionContextType and ActionContextIDField
        /// non-empty, the result is a single OverrideActionContextProvider bound to the report, and
        /// the filters are not consulted. Otherwise every filter implementing
        /// IReportFilterActionProvider is returned, in filter order.
        /// </summary>
        public static IEnumerable<IReportFilterActionProvider> GetActionProviders(this ReportDefinition report)
        {
            List<IReportFilterActionProvider> allProviders = new List<IReportFilterActionProvider>();

            if (report.OverrideActionContext && 
                !string.IsNullOrEmpty(report.ActionContextType) && 
                !string.IsNullOrEmpty(report.ActionContextIDField))
            {
                var overrideContext = new OverrideActionContextProvider();
                overrideContext.Report = report;
                allProviders.Add(overrideContext);
            }
            else
            {
                allProviders.AddRange(report.Filters.OfType<IReportFilterActionProvider>());
            }
            
            return allProviders.AsEnumerable();
        }

        /// <summary>
        /// Returns a deferred query, so report.Filters is re-read every time the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<IKeyedReport> GetKeyedReportProviders(this ReportDefinition report)
        {
            return report.Filters
                .Where(f => f is IKeyedReport)
                .Select(f => f as IKeyedReport);
        }

        /// <summary>
        /// With context id "7" and filter id "f2" this returns "ReportFilter:7:f2", which
        /// GetFilterIdByContextId splits back to "f2". If either id contains a colon, the string no
        /// longer has exactly three parts and the parser returns it unchanged.
        /// </summary>
        public static string GetEditContextForFilter(string reportContextId, string filterId)
        {
            return FILTER_PREFIX + reportContextId + ":" + filterId;
        }

        public static string GetEditContextForField(string reportContextId, string fieldId)
        {
            return FIELD_PREFIX + reportContextId + ":" + fieldId;
        }

        public static string GetEditContextForChart(string reportContextId, string chartId)
        {
            return CHART_PREFIX + reportContextId + ":" + chartId;
        }

        /// <summary>
        /// Returns the segment after the first colon when id starts with REPORT_PREFIX, so both
        /// "ReportContext:9" and "ReportContext:9:x" give "9". Any other string is returned
        /// unchanged. A null id throws at Split.
        /// </summary>
        internal static string GetReportContextId(string id)
        {
            string[] parts = id.Split(':');
            if (id.StartsWith(REPORT_PREFIX) && parts.Length > 1)
            {
                return parts[1];
            }
            return id;
        }

        /// <summary>
        /// The id is extracted only when it has exactly three colon-separated parts and the filter
        /// prefix; otherwise the input is returned as it is. The field and chart variants below
        /// follow the same rule.
        /// </summary>
        internal static string GetFilterIdByContextId(string id)
        {
            string[] parts = id.Split(':');
            if (parts.Length == 3 && id.StartsWith(FILTER_PREFIX))
            {
                return parts[2];
            }
            return id;
        }

        internal static string GetFieldIdByContextId(string id)
        {
            string[] parts = id.Split(':');
            if (parts.Length == 3 && id.StartsWith(FIELD_PREFIX))
            {
                return parts[2];
            }
            return id;
        }

        internal static string GetChartIdByContextId(string id)
        {
            string[] parts = id.Split(':');
            if (parts.Length == 3 && id.StartsWith(CHART_PREFIX))
            {
                return parts[2];
            }
            return id;
        }

        /// <summary>
        /// Looks up the report registered under reportContextId, disposes of it only if it is a
        /// ReportDesignDefinition, and then removes the registration. When the lookup returns null,
        /// nothing is disposed of or removed.
        /// </summary>
        public static void ReleaseDesignReportContext(string reportContextId)
        {
            ReportDefinition rdef = GetReport(reportContextId);
            if (rdef != null)
            {
                ReportDesignDefinition design = rdef as ReportDesignDefinition;
                if (design != null)
                {
                    design.Dispose();
                }
                InMemoryRegistration.Remove(reportContextId);
            }
        }
        
        /// <summary>
        /// Registers the report in memory and copies its view and permission flags into a new
        /// context. When definitionOnly is true it returns right after the flags, so the report's
        /// filters are neither pruned nor listed and no fields or summaries are filled in.
        /// Otherwise it also reports unavailable data sources, builds filter infos with
        /// edit-context ids, and lists the available fields and summaries.
        /// </summary>
        public static DesignReportContext BuildDesignReportContext(this ReportDefinition report, AbstractUserContext user, string folderId, int? limitRows, bool definitionOnly)
        {
            DesignReportContext rc = new DesignReportContext();
	        // The registration id becomes ReportContextID. It is the prefix for every filter edit
	        // context built below, and it is the key ReleaseDesignReportContext later frees.
	        rc.ReportContextID = InMemoryRegistration.AddObjectToRegistration(report);
			rc.FolderId = folderId;
	        rc.ShowDataView = report.ShowDataView;
            rc.ShowMatrixView = report.ShowMatrixView;
			rc.ShowRowSummaryView = report.ShowRowSummaryView;
			rc.ShowBlurbSummaryView = report.ShowBlurbSummaryView;
			rc.ShowTextSummaryView = report.ShowTextSummaryView;
            rc.ShowCellSummaryView = report.ShowCellSummaryView;
            rc.ShowCalendarSummaryView = report.ShowCalendarSummaryView;
            rc.ShowTileView = report.ShowTileView;
			rc.CanAddMatrixView = report.CanAddMatrixView;
			rc.CanAddRowSummaryView = report.CanAddRowSummaryView;
			rc.CanAddBlurbSummaryView = report.CanAddBlurbSummaryView;
			rc.CanAddTextSummaryView = report.CanAddTextSummaryView;
            rc.CanAddCellSummaryView = report.CanAddCellSummaryView;
            rc.CanAddCalendarSummaryView = report.CanAddCalendarSummaryView;
            rc.CanAddTileView = report.CanAddTileView;
			rc.CanAddChartView = report.CanAddChartView;

		    rc.CanUseTiles = report.TileProviders.IsNotEmpty();
		    rc.CanUseCalendar = report.CalendarProviders.IsNotEmpty();

			rc.CanAddDataSource = report.CanAddDataSource;
			rc.CanRemoveDataSource = report.CanRemoveDataSource;
			rc.ShowHierarchicalView = report.ShowHierarchicalView;
			rc.ShowColumnsView = report.ShowColumnsView;
			rc.AutoRefreshPreview = report.AutoRefreshPreview;

            if (definitionOnly)
                return rc;

			// removes filter whose datasources are no more available
			rc.NotLoadedFilters = report
				.GetNotAvailableDataSources()
				.Select(rf => rf.Name)
				.ToArray();

			// The unavailable data-source names are read into NotLoadedFilters before this call,
			// so the client still receives them.
			report.RemoveNotAvailableFilters();

            List<ReportElementInfo> filterInfos = new List<ReportElementInfo>();
            foreach (IReportFilter filter in report.Filters)
            {
                ReportElementInfo info = new ReportElementInfo(filter);

                // A generated filter gets an edit context only if the user may edit generated
                // filters. Otherwise FilterContextID stays unset, but the filter is still listed.
                if (!report.IsFilterGenerated(filter) || CanUserEditGeneratedReportFilters(user, filter))
                {
                    string filterId = report.ReportFilters.GetFilterID(filter);
                    info.FilterContextID = ReportHelper.GetEditContextForFilter(rc.ReportContextID, filterId);
                }

                filterInfos.Add(info);
            }

            rc.Filters = filterInfos.ToArray();
		    
		    rc.AvailableFields = report.GetAvailableFieldInfos(true)
		        .Select(f => new ReportFieldInfo(f))
                .ToArray();
            rc.BlurbSummary = report.ReportBlurbSummary;
            rc.Summary = report.ReportDefaultSummary;
            rc.TextSummary = report.ReportTextSummary;
            rc.CalendarSummary = report.CalendarSummary;

			return rc;
        }
        
        /// <summary>
        /// Scans the public types found under InlineField and returns the first one whose short
        /// Name matches exactly (case-sensitive). If none matches, it returns null. Namespaces are
        /// ignored, so with two same-named types the result depends on enumeration order.
        /// </summary>
        public static Type GetInlineFieldType(string shortTypeName)
        {
            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(InlineField), true, false))
            {
                if (type.Name == shortTypeName)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Builds the cells for a paged view. StringFormat values are written into the template
        /// returned by TableTemplate.CloneTemplate, and that template is what the result carries.
        /// Action providers are looked up only when exposeActions is true; otherwise rows get
        /// actions built from a null provider set.
        /// </summary>
        internal static ReportCells CreateReportCells(ReportViewContext context, DataView view, bool exposeActions, int startIndex, int count, ReportTextOutputType textOutputType)
        {
            ReportCells result = new ReportCells();
            ReportDefinition report = context.ReportDefinition;
            result.Template = TableTemplate.CloneTemplate(report.CellTemplate);
            IEnumerable<IReportFilterActionProvider> providers = exposeActions ? report.GetActionProviders() : null;
            result.Cells = CreateCellsOuput(context.FolderId, context, result.Template, view, providers, startIndex ,count);
            return result;
        }

        /// <summary>
        /// Whole-view variant: no folder id, no action providers, and rows 0 up to view.Count.
        /// </summary>
        internal static ReportCells CreateReportCells(ReportDefinition report, DataView view)
        {
            ReportCells result = new ReportCells();
            ReportViewContext context = new ReportViewContext(report);
            result.Template = TableTemplate.CloneTemplate(report.CellTemplate);
            result.Cells = CreateCellsOuput(null, context, result.Template, view, null, 0, view.Count);
            return result;
        }
        
        /// <summary>
        /// Variant for a caller-supplied template. It wraps the report in a fresh ReportViewContext
        /// and passes no folder id and no actions.
        /// </summary>
        internal static ReportCellOutput[] CreateCellsOuput(ReportDefinition report, TableTemplate template, DataView view, int startIndex, int count)
        {
            ReportViewContext context = new ReportViewContext(report);
            return CreateCellsOuput(null, context, template, view, null, startIndex, count);
        }

        /// <summary>
        /// Returns null if context, template or view is null. It first writes column formats into
        /// the template, then builds one ReportCellOutput per row. Rows run from startIndex up to,
        /// but not including, count, after count is clamped to view.Count. For example, startIndex
        /// 5 and count 10 on an 8-row view yield rows 5, 6 and 7.
        /// </summary>
        internal static ReportCellOutput[] CreateCellsOuput(string folderId, ReportViewContext context, TableTemplate template, DataView view, IEnumerable<IReportFilterActionProvider> actionProviders, int startIndex, int count)
        {
            if (context == null)
                return null;
            if (template == null)
                return null;
            if (view == null)
                return null;

            IEnumerable<IKeyedReport> keyedReports = context.ReportDefinition.GetKeyedReportProviders();
            List<ReportCellOutput> result = new List<ReportCellOutput>();
            ReportDefinition report = context.ReportDefinition;

            //Add formatting to each column field object
            foreach (CellTemplate ct in template.Cells ?? new CellTemplate[0])
            {
                // Only CellFieldTemplate items whose field maps to a report column get a
                // StringFormat, taken from GetFormat with the current culture. The template is
                // changed in place.
                foreach (CellFieldTemplate cft in (ct.Items ?? new CellDataTemplate[0]).OfType<CellFieldTemplate>())
                {
                    ReportColumn col = report.GetColumnByField(cft.FieldName);
                    if(col != null)
                    {
                        cft.StringFormat = GetFormat(col, CultureInfo.CurrentCulture);
                    }
                }
            }
            
            string[] dataFields = TableTemplate.GetDataFields(template);
            if(count > view.Count)
                count = view.Count;
            for (int i = startIndex; i < count; i++)
            {
                DataRowView rowView = view[i];
                // All values of the row. They are used below for template fields that are not
                // columns of the view's table.
                DataPair[] allData = GetDataPair(rowView);
                List<DataPair> data = new List<DataPair>();
                ReportCellOutput r = new ReportCellOutput() { RowId = i, FolderId = folderId };
                // Add underlying data
                foreach (string fieldName in dataFields)
                {
                    // if the DataView has the field as a column then just pull that cell
                    if (view.Table.Columns.Contains(fieldName))
                    {
                        DataColumn column = view.Table.Columns[fieldName];
                        // A field that is a real column is always added through
                        // BuildDataPairFromObject, even when its value is null.
                        AddWithDuplicateCheck(context.ReportDefinition.BuildDataPairFromObject(rowView.Row, column.ColumnName, fieldName, column.DataType, true), data);
                    }
                    else // otherwise try to find it in the data
                    {
                        // In this fallback path a missing or null value adds no pair at all, so
                        // the row's CellData simply lacks that field.
                        object o = allData.FirstOrDefault(p => p.Name == fieldName)?.OutputValue;
                        if (o != null)
                            AddWithDuplicateCheck(new DataPair(fieldName, FormService.ConvertToClientData(o)), data);
                    }
                }
                r.CellData = data.ToArray();

                // Add any data for change selection
                List<DataPair> changeSelectionData = new List<DataPair>();
                // Each column flagged SendDataAsFilterChangeSource adds a pair. The value is read
                // from the row by FieldName and typed by the column's FullTypeName, and the pair
                // is named FilterChangeSourceName when that is set, otherwise FieldName.
                ReportColumn[] sendingColumns = report.Columns.Where(item => item.SendDataAsFilterChangeSource).ToArray();
                foreach (ReportColumn column in sendingColumns)
                {
                    var info = new ReportColumnInfo(column);
                    string name = column.FilterChangeSourceName ?? column.FieldName;
                    changeSelectionData.Add(report.BuildDataPairFromObject(rowView.Row, info.FieldName, name, TypeUtilities.FindTypeByFullName(info.FullTypeName, true), false));
                }
                r.SelectionParameters = changeSelectionData.ToArray();

                // Actions are built before the row id because BuildReportRowId below takes them as
                // input.
                r.Actions = ReportHelper.BuildEntityActions(rowView.Row, actionProviders);

                List<DataPair> group = new List<DataPair>();
                // Group values are collected only when the context uses main grouping in text
                // views. A group name with no matching configured column is skipped.
                if (context.UseMainGroupingInTextViews)
                {
                    foreach (string g in context.Configuration.Groups ?? new string[0])
                    {
                        ReportColumnInfo colInfo = context.Configuration.Columns
                            .FirstOrDefault(col => col.FieldName == g);
                        if (colInfo != null)
                            group.Add(report.BuildDataPairFromObject(rowView.Row, colInfo.FieldName, colInfo.FieldName, TypeUtilities.FindTypeByFullName(colInfo.FullTypeName, true), true));
                    }
                }
                // GroupData stays unset, not an empty array, when no group value was found.
                if (group.Count > 0)
                    r.GroupData = group.ToArray();

                if (report.UseRowColoring)
                {
                    // A rule is eligible if it has a non-blank RuleId and RuleExists, or if
                    // FlowExists and it has a non-blank ColorFlowId. Rules run in order, and the
                    // first one that returns non-null colours decides the row; rules that return
                    // null let the next one run.
                    foreach (ReportRuleColor coloring in (report.RowColorRules ?? new ReportRuleColor[0])
                                                                    .Where(rule => rule != null &&
                                                                        (!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists ||
                                                                         rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId))))
                    {
                        r.RowColors = ReportHelper.RunReportColorRule(coloring, rowView.Row, null, null, null);
                        //There will only be one color rule per row
                        if(r.RowColors != null)
                            break;
                    }
                }
                
                // The row id is built from the row's keys, its actions and its index. When it is
                // non-empty it is mapped through context.GetRowId with -1; otherwise RowId keeps
                // the view index i.
                string rowId = ReportHelper.BuildReportRowId(rowView.Row, keyedReports, r.Actions, i);
                if (!string.IsNullOrEmpty(rowId))
                    r.RowId = context.GetRowId(rowId, -1);

                //Assign the expected row id ASAP, if we are keeping track of these
                if (context.ReportViewResult != null)
                    context.ReportViewResult.SetViewRowId(r.RowId, i);
                result.Add(r);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Applies the same column-format pass as CreateCellsOuput to the template of an existing
        /// ReportCells. It does nothing when the cells, their template or the report is null.
        /// </summary>
        private static void FinalizeReportCellsBuilding(ReportCells reportCells, ReportDefinition report)
        {
            if (reportCells == null)
                return;
            if (reportCells.Template == null)
                return;
            if (report == null)
                return;

            //Add formatting to each column field object
            foreach (CellTemplate ct in reportCells.Template.Cells ?? new CellTemplate[0])
            {
                foreach (CellFieldTemplate cft in (ct.Items ?? new CellDataTemplate[0]).OfType<CellFieldTemplate>())
                {
                    ReportColumn col = report.GetColumnByField(cft.FieldName);
                    if (col != null)
                    {
                        cft.StringFormat = GetFormat(col, CultureInfo.CurrentCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Renders one text block per row in one of two modes. With a non-empty summary, each row's
        /// data is merged into the summary. Otherwise it writes a minimal HTML block listing each
        /// column's title and value.
        /// </summary>
        [Obsolete("Method will be removed in the next release")]
        internal static ReportTextOutput[] CreateTextOutput(string summary, ReportRow[] reportRows, ReportColumnInfo[] reportCols, string folderId)
        {
            List<ReportTextOutput> output = new List<ReportTextOutput>();
            if (!string.IsNullOrEmpty(summary) && !MergeDataUtility.IsEmpty(summary))
            {
                foreach (ReportRow row in reportRows)
                {
                    // Row data becomes a case-insensitive dictionary for the merge, so two pairs
                    // whose names differ only in case make ToDictionary throw.
                    string content = MergeDataUtility.GetRawMergedString(summary, row.Data.ToDictionary(pair => pair.Name, pair => pair.OutputValue, StringComparer.OrdinalIgnoreCase), false, null, true);
                    output.Add(new ReportTextOutput(content, folderId, row.EntityActions));
                }
            }
            else
            {
                // Fallback HTML mode. Columns are matched to row data by case-insensitive name,
                // and columns without a pair are left out of the block.
                foreach (ReportRow row in reportRows)
                {
                    StringBuilder buildingText = new StringBuilder();
                    int foundColumn = 0;
                    buildingText.Append("<html><body><p>");
                    foreach (ReportColumnInfo column in reportCols)
                    {
                        // foundColumn counts the configured columns, not the matches. A row is
                        // therefore emitted whenever reportCols is non-empty, even if none of its
                        // pairs matched.
                        foundColumn++;
                        DataPair pair = (row.Data ?? new DataPair[0]).FirstOrDefault(dp => dp.Name.Equals(column.FieldName, StringComparison.OrdinalIgnoreCase));
                        if (pair != null)
                        {
                            buildingText.AppendFormat("<span style=\"font-weight:bold\">{0}: </span>", System.Net.WebUtility.HtmlEncode(column.Title));
                            object value = pair.OutputValue;
                            if (value != null)
                            {
                                // DateTime values are shifted to the user's time zone before being
                                // written as text.
                                if (value.GetType().Equals(typeof(DateTime)) ||
                                    value.GetType().Equals(typeof(DateTime?)))
                                {
                                    value = DateUtilities.ToUserTime((DateTime)value);
                                }
                            }

                            // Convert.ToString turns a null value into an empty string, and the
                            // text is HTML-encoded like the title.
                            buildingText.AppendFormat("<span>{0}</span>", System.Net.WebUtility.HtmlEncode(Convert.ToString(value)));

                            buildingText.Append("<br />");
                        }
                    }
                    buildingText.Append("</p></body></html>");
                    if (foundColumn > 0)
                        output.Add(new ReportTextOutput(buildingText.ToString(), folderId, row.EntityActions));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Builds a DataView sort string. Groups and sorts are merged into one de-duplicated set,
        /// and that set is written back to Configuration.Sorts. Each entry with a matching column
        /// adds its SortingOrder, and names with no column are skipped. With group "Region"
        /// (descending) and sort "City" (ascending), the result is "Region DESC, City ".
        /// </summary>
        internal static string ApplySortingFromContext(this ReportViewContext context)
        {
            HashSet<string> distinctSorts = new HashSet<string>();
            foreach (var group in context.Configuration.Groups)
            {
                distinctSorts.Add(group);
            }

            foreach (var sort in context.Configuration.Sorts)
            {
                distinctSorts.Add(sort);
            }

            context.Configuration.Sorts = distinctSorts.ToArray();

            List<DataPair> sorting = new List<DataPair>();
            foreach(string sort in context.Configuration.Sorts)
            {
                ReportColumnInfo columnInfo = context.Configuration.Columns.FirstOrDefault(item => item.FieldName == sort);
                if (columnInfo != null)
                {
                    DataPair existingPair = sorting.FirstOrDefault(item => item.Name == columnInfo.FieldName);
                    if (existingPair == null)
                        sorting.Add(new DataPair(columnInfo.FieldName, columnInfo.SortingOrder));
                    else
                        existingPair.OutputValue = columnInfo.SortingOrder;
                }
            }

            StringBuilder builtSorting = new StringBuilder();
            for (int i = 0; i < sorting.Count; i++)
            {
                // Only SortOrder.Descending writes "DESC". Any other order leaves a trailing
                // space, which sorts ascending.
                builtSorting.AppendFormat("{0} {1}", sorting[i].Name, (SortOrder)sorting[i].OutputValue == SortOrder.Descending ? "DESC" : string.Empty);
                if (i < sorting.Count - 1)
                    builtSorting.Append(", ");
            }

            return builtSorting.ToString();
        }

        /// <summary>
        /// Builds a sort string from the report's ClientSortBy. Each field is resolved to its
        /// column, and the column's FieldData.Name, not the requested field string, is used as the
        /// sort key. Fields with no column or no FieldData are skipped, and a repeated key keeps
        /// its first position but takes the last SortingOrder seen.
        /// </summary>
        internal static string ApplySortingFromDefinition(this ReportDefinition report)
        {
            List<DataPair> sorting = new List<DataPair>();
            foreach (string field in report.ClientSortBy)
            {
                ReportColumn column = report.GetColumnByField(field);
                if (column != null && column.FieldData != null)
                {
                    DataPair existingPair = sorting.FirstOrDefault(item => item.Name == column.FieldData.Name);
                    if (existingPair == null)
                        sorting.Add(new DataPair(column.FieldData.Name, column.SortingOrder));
                    else
                        existingPair.OutputValue = column.SortingOrder;
                }
            }

            StringBuilder builtSorting = new StringBuilder();
            for (int i = 0; i < sorting.Count; i++)
            {
                builtSorting.AppendFormat("{0} {1}", sorting[i].Name, (SortOrder)sorting[i].OutputValue == SortOrder.Descending ? "DESC" : string.Empty);
                if (i < sorting.Count - 1)
                    builtSorting.Append(", ");
            }

            return builtSorting.ToString();
        }

        /// <summary>
        /// Builds a DataView row filter. Each column's FilterText becomes a contains-match, and
        /// these are joined with AND. A global TextFilter is matched against every configured
        /// column, joined with OR and ANDed on in parentheses. Example: column Name filtered by
        /// "ab" plus text "x" over Name and City gives "CONVERT(Name, System.String) LIKE '*ab*'
        /// AND (CONVERT(Name, System.String) LIKE '*x*' OR CONVERT(City, System.String) LIKE
        /// '*x*')". The result is null when there are no filters.
        /// </summary>
        internal static string ApplyFilterFromContext(this ReportViewContext context)
        {
            StringBuilder filter = new StringBuilder();
            foreach (ReportColumnInfo column in context.Configuration.Columns)
            {
                if (!string.IsNullOrEmpty(column.FilterText))
                {
                    // The text is URL-decoded before it is escaped, so quotes or wildcards that
                    // arrive URL-encoded are escaped too. Field names are inserted as they are.
                    string filterString = EscapeLikeValue(HttpUtilities.UrlDecode(column.FilterText));
                    filter.AppendFormat("{0}CONVERT({1}, System.String) LIKE '*{2}*'",
                        filter.Length > 0 ? " AND " : string.Empty, column.FieldName, filterString);
                }
            }

            if (!string.IsNullOrEmpty(context.Configuration.TextFilter))
            {
                StringBuilder textFilter = new StringBuilder();
                string textFilterString = EscapeLikeValue(HttpUtilities.UrlDecode(context.Configuration.TextFilter));
                foreach (ReportColumnInfo column in context.Configuration.Columns)
                {
                    textFilter.AppendFormat("{0}CONVERT({1}, System.String) LIKE '*{2}*'",
                        textFilter.Length > 0 ? " OR " : string.Empty, column.FieldName, textFilterString);
                }

                if (filter.Length > 0)
                {
                    filter.AppendFormat(" AND ({0})", textFilter);
                }
                else
                {
                    filter.Append(textFilter);
                }
            }

            return filter.Length > 0
                ? filter.ToString()
                : null;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted LIKE literal of a DataColumn expression: quotes
        /// are doubled, and the wildcard and bracket characters are wrapped in brackets so they
        /// match themselves.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            // Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        // "50%" becomes "50[%]" and "a*b" becomes "a[*]b", so each is matched
                        // literally.
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        // "it's" becomes "it''s", which keeps the quoted literal closed where
                        // intended.
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
