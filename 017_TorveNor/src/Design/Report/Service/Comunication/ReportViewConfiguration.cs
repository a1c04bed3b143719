/*
 * Carries a report's adjustable view settings (columns, grouping, sorting, paging, filters, matrix
 * limits, user charts and preview sizes) as a data contract. The definition constructor seeds an
 * instance from a ReportDefinition and decides whether execution is audited. MergeWith then folds
 * in a received configuration, auditing first and using MergeColumns to reconcile the column
 * lists. ApplyToDefinition writes the merged state back onto a ReportDefinition. The report id,
 * name and audit flag are private fields with no DataMember, so only instances built from a
 * definition carry them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportViewConfiguration
    {
        /// <summary>
        /// Every array starts empty rather than null, so the merge code can enumerate them
        /// directly; a null RowsPerPage means no page size.
        /// </summary>
        public ReportViewConfiguration()
        {
            this.Columns = new ReportColumnInfo[0];
            this.Groups = new string[0];
            this.Sorts = new string[0];
            this.RowsPerPage = null;
            this.FilterValues = new DataPair[0];
            this.UserCharts = new ChartInfo[0];
        }


        /// <summary>
        /// A null reportDefinition throws on its first dereference. UsePaging is not set here, only
        /// RowsPerPage, which stays null unless the definition uses paging.
        /// </summary>
        public ReportViewConfiguration(ReportDefinition reportDefinition): this()
        {
            this.reportId = reportDefinition.RegistrationID;
            this.reportName = reportDefinition.ReportName;
            this.CultureName = CultureHelper.GetCurrentUserCulture()?.Name;

            this.Groups = reportDefinition.ClientGroupBy ?? new string[0];
            this.Sorts = reportDefinition.ClientSortBy ?? new string[0];

            // Only user-defined charts travel with the view; ApplyToDefinition later recombines
            // them with the definition's other charts.
            this.UserCharts = (reportDefinition.Charts ?? new ChartInfo[0]).Where(item => item.IsUserDefined).ToArray();

            this.PreviewWidth = reportDefinition.PreviewWidth;
            this.PreviewHeight = reportDefinition.PreviewHeight;
            this.ActionHeight = reportDefinition.ActionHeight;
            this.Timestamp = reportDefinition.Timestamp;

            if (reportDefinition.UsePaging)
            {
                this.RowsPerPage = reportDefinition.RowsPerPage;
            }

            // Matrix limits are copied only when enabled; otherwise LimitMatrixRowsAndColumns and
            // both maxima stay null.
            if (reportDefinition.LimitMatrixRowsAndColumns)
            {
                this.LimitMatrixRowsAndColumns = true;
                this.MatrixMaxRows = reportDefinition.MatrixMaximumRows;
                this.MatrixMaxColumns = reportDefinition.MatrixMaximumColumns;
            }

            // Each definition column is wrapped in a ReportColumnInfo in definition order.
            List<ReportColumnInfo> columnInfoList = new List<ReportColumnInfo>();
            foreach(ReportColumn c in reportDefinition.Columns)
            {
                columnInfoList.Add(new ReportColumnInfo(c));
            }
            this.Columns = columnInfoList.ToArray();

            // The three summaries have no DataMember, so only instances built here hold them.
            this.ReportBlurbSummary = reportDefinition.ReportBlurbSummary;
            this.ReportTextSummary = reportDefinition.ReportTextSummary;
            this.ReportDefaultSummary = reportDefinition.ReportDefaultSummary;

            this.CanAddColumns = reportDefinition.AddColumnsOption;
            this.CanAddMultipleColumns = reportDefinition.CanAddMultipleColumns;
            this.TextFilter = reportDefinition.TextFilter;
            this.UsePercentageForColumnWidth = reportDefinition.UsePercentageForColumnWidth;

            // Yes always audits, Default defers to the module's
            // DefaultAuditSettings.ReportExcecution flag, and any other setting leaves useAudit
            // false.
            if (reportDefinition.AuditExecution == ReportAuditSettings.Yes)
            {
                this.useAudit = true;
            }
            else if (reportDefinition.AuditExecution == ReportAuditSettings.Default)
            {
                var setting = ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings();
                if (setting.ReportExcecution)
                {
                    this.useAudit = true;
                }
            }

            this.ShowActionsOnRightClick = reportDefinition.ShowActionsOnRightClick;
            this.IsDraggable = reportDefinition.IsDraggable;

            this.ColumnFlow = reportDefinition.ColumnFlow;
        }

        private string reportName;
        [DataMember]
        public string CultureName { get; set; }
        private string reportId;
        private bool useAudit;
        [DataMember]
        public ReportColumnInfo[] Columns { get; set; }
        [DataMember]
        public string[] Groups { get; set; }
        [DataMember]
        public string[] Sorts { get; set; }
        [DataMember]
        public int? RowsPerPage { get; set; }
        [DataMember]
        public bool? UsePaging { get; set; }
        /// <summary>
        /// MergeWith compares this against an incoming configuration's Timestamp: a non-zero
        /// mismatch skips the column, group and sort merge, while zero skips the check.
        /// </summary>
        [DataMember]
        public long Timestamp;

        [DataMember]
        public DataPair[] FilterValues
        {
            // A null backing array reads as empty, and every read passes the pairs through
            // ToDictionary and ToDataPairArray.
            get { return (this.filterValues ?? new DataPair[0]).ToDictionary().ToDataPairArray(); }
            set { this.filterValues = value; }
        }
        private DataPair[] filterValues;

        // These will only be set in a Write operation
        [DataMember]
        public bool? CanAddColumns { get; set; }
        [DataMember]
        public bool CanAddMultipleColumns { get; set; }
        [DataMember]
        public bool? AddColumnsOption { get; set; }

        [DataMember]
        public string TextFilter { get; set; }
        [DataMember]
        public bool? UsePercentageForColumnWidth { get; set; }
        /// <summary>
        /// When true on an incoming configuration, MergeWith keeps the current TextFilter and
        /// ignores the incoming one.
        /// </summary>
        [DataMember]
        public bool ResetTextFilter { get; set; }
        [DataMember]
        public FilterMode FilterMode { get; set; }
        [DataMember]
        public bool? LimitMatrixRowsAndColumns { get; set; }
        [DataMember]
        public int? MatrixMaxRows { get; set; }
        [DataMember]
        public int? MatrixMaxColumns { get; set; }
        [DataMember]
        public int? MaxReportRows { get; set; }
        [DataMember]
        public bool SaveGridSettings { get; set; }
        [DataMember]
        public bool SaveGridSettingsForAnyFolder { get; set; }
        [DataMember]
        public string ComponentId { get; set; }
        [DataMember]
        public string PageId { get; set; }
        [DataMember]
        public ChartInfo[] UserCharts { get; set; }
        [DataMember]
        public double? PreviewWidth { get; set; }
        [DataMember]
        public double? PreviewHeight { get; set; }
        [DataMember]
        public double? ActionHeight { get; set; }
        [DataMember]
        public string PageContextId { get; set; }
        private bool clearContextBasedOnFolderVisiblity = true;
        [DataMember]
        public bool ClearContextBasedOnFolderVisiblity 
        {
            get { return clearContextBasedOnFolderVisiblity; }
            set { clearContextBasedOnFolderVisiblity = value; }
        }
        
        public bool HasReportDefinitionChanged { get; set; }

        public string ReportBlurbSummary { get; set; }
        public string ReportTextSummary { get; set; }
        public string ReportDefaultSummary { get; set; }

        [DataMember]
        public bool ShowActionsOnRightClick { get; set; }
        [DataMember]
        public string ColumnFlow { get; set; }
        [DataMember]
        public bool IsDraggable { get; set; }

        /// <summary>
        /// Wraps the given definition columns and merges them with addMissingColumns true, so new
        /// columns are added and existing columns absent from the list are kept at the end.
        /// </summary>
        public void RefreshColumns(IEnumerable<ReportColumn> reportColumns)
        {
            var columnsList = new List<ReportColumnInfo>();
            foreach (var column in reportColumns)
            {
                columnsList.Add(new ReportColumnInfo(column));
            }
            this.MergeColumns(columnsList, true);
        }

        /// <summary>
        /// Audit runs first. Then, for a non-null configuration, display settings, paging, matrix
        /// limits, filters and the folder-visibility flag are copied, and only after the timestamp
        /// check passes are columns, groups and sorts merged. A null configuration still audits,
        /// using this instance's own filters.
        /// </summary>
        public void MergeWith(ReportViewConfiguration configuration)
        {
            // The audit records the filter values that will be in force once the merge completes.
            if (this.useAudit)
            {
                var auditString = new StringBuilder();
                auditString.Append("Report Executed");
                var auditedFilters = configuration != null ? configuration.FilterValues : FilterValues;
                if (!ArrayUtilities.IsEmpty(auditedFilters))
                {
                    auditString.Append("Filters:");
                    foreach (var pair in auditedFilters)
                    {
                        // Each filter appends " Name = value;", with a null OutputValue written as
                        // the word null; "Filters:" follows "Report Executed" with no space, e.g.
                        // "Report ExecutedFilters: Region = North; Year = null;".
                        auditString.AppendFormat(" {0} = {1};", pair.Name, pair.OutputValue == null ? "null" : pair.OutputValue);
                    }
                }
                // Posted under the root user context as a Viewed change, using the id and name
                // captured by the definition constructor.
                AuditService.Instance.PostAuditById(UserContextHolder.GetRootUserContext(), this.reportId, "Report", this.reportName, TorveNor.ServiceLayer.Services.AuditService.ChangeType.Viewed, auditString.ToString());
            }
            if (configuration != null)
            {
                // ComponentId, the grid-save flags and MaxReportRows are always overwritten, even
                // with null or false; the nullable display settings below overwrite only when the
                // incoming value is set.
                ComponentId = configuration.ComponentId;
                this.SaveGridSettings = configuration.SaveGridSettings;
                this.SaveGridSettingsForAnyFolder = configuration.SaveGridSettingsForAnyFolder;

                if (configuration.UsePercentageForColumnWidth != null)
                {
                    this.UsePercentageForColumnWidth = configuration.UsePercentageForColumnWidth;
                }

                this.MaxReportRows = configuration.MaxReportRows;

                if (!configuration.ResetTextFilter)
                {
                    this.TextFilter = configuration.TextFilter;
                }

                if (configuration.UserCharts != null)
                {
                    this.UserCharts = configuration.UserCharts;
                }

                if (configuration.PreviewWidth != null)
                {
                    this.PreviewWidth = configuration.PreviewWidth;
                }

                if (configuration.PreviewHeight != null)
                {
                    this.PreviewHeight = configuration.PreviewHeight;
                }

                if (configuration.ActionHeight != null)
                {
                    this.ActionHeight = configuration.ActionHeight;
                }

                // Only a non-blank incoming id replaces PageContextId; an empty or whitespace one
                // keeps the current id.
                if (!String.IsNullOrWhiteSpace(configuration.PageContextId))
                {
                    this.PageContextId = configuration.PageContextId;
                }
            }

            if (configuration == null)
            {
                return;
            }

            // An explicit UsePaging wins: false clears the page size, and true replaces it only
            // when the incoming size is positive, so true with RowsPerPage null or 0 keeps the
            // current size. Without UsePaging, RowsPerPage alone decides: 0 turns paging off,
            // while 25 turns it on with 25 rows.
            if (configuration.UsePaging != null)
            {
                this.UsePaging = configuration.UsePaging;
                if (configuration.UsePaging == false)
                {
                    this.RowsPerPage = null;
                }
                else if (configuration.RowsPerPage > 0)
                {
                    this.RowsPerPage = configuration.RowsPerPage;
                }
            }
            else if (configuration.RowsPerPage != null)
            {
                if (configuration.RowsPerPage.Value == 0)
                {
                    this.UsePaging = false;
                    this.RowsPerPage = null;
                }
                else
                {
                    this.UsePaging = true;
                    this.RowsPerPage = configuration.RowsPerPage.Value;
                }
            }
            // Switching the limit on turns a missing maximum into 0 through GetValueOrDefault;
            // switching it off nulls both maxima.
            if (configuration.LimitMatrixRowsAndColumns != null)
            {
                this.LimitMatrixRowsAndColumns = configuration.LimitMatrixRowsAndColumns;
                this.MatrixMaxRows = configuration.LimitMatrixRowsAndColumns == false
                    ? null
                    : (int?)configuration.MatrixMaxRows.GetValueOrDefault();
                this.MatrixMaxColumns = configuration.LimitMatrixRowsAndColumns == false
                    ? null
                    : (int?)configuration.MatrixMaxColumns.GetValueOrDefault();
            }
             
            if (configuration.CanAddColumns != null)
            {
                this.CanAddColumns = configuration.CanAddColumns;
            }

            // Filters and the folder-visibility flag are applied before the timestamp check, so
            // they take effect even when the column merge below is skipped.
            this.FilterValues = configuration.FilterValues;
            this.ClearContextBasedOnFolderVisiblity = configuration.ClearContextBasedOnFolderVisiblity;
            if(configuration.Timestamp != 0 && this.Timestamp != configuration.Timestamp)
            {
                // Do not merge since the changes are not recent enough
                return;
            }
            // With addMissingColumns false, incoming columns only update ones already present;
            // unknown Ids are dropped.
            if (!ArrayUtilities.IsEmpty(configuration.Columns))
            {
                this.MergeColumns(configuration.Columns, false);
            }

            // Groups and sorts are checked against the merged Columns: a name survives only if a
            // column with that FieldName allows grouping (or sorting). For example, Sorts
            // ["Name","Hidden"] where Hidden has AllowSort false becomes ["Name"]. A null list
            // keeps the current one.
            if (configuration.Groups != null)
            {
                this.Groups = configuration.Groups.Where(item => Columns.FirstOrDefault(rci => rci.AllowGroup && rci.FieldName.Equals(item)) != null).ToArray();
            }
            if (configuration.Sorts != null)
            {
                this.Sorts = configuration.Sorts.Where(item => Columns.FirstOrDefault(rci => rci.AllowSort && rci.FieldName.Equals(item)) != null).ToArray();
            }

            // Any sorted column still at the default SortingOrder gets Ascending; sort names with
            // no matching column are ignored.
            foreach (var sort in this.Sorts)
            {
                var column = this.Columns.FirstOrDefault(item => item.FieldName == sort);
                if (column != null && column.SortingOrder == default)
                {
                    column.SortingOrder = SortOrder.Ascending;
                }
            }
        }

        /// <summary>
        /// A null configuration counts as default. Otherwise columns, sorts, groups and filters
        /// must all be empty and the listed nullable paging, column and matrix settings unset;
        /// members such as TextFilter or UserCharts do not affect the result.
        /// </summary>
        public static bool IsDefault(ReportViewConfiguration configuration)
        {
            bool result = true;
            if (configuration != null)
            {
                result = ArrayUtilities.IsEmpty(configuration.Columns)
                    && ArrayUtilities.IsEmpty(configuration.Sorts)
                        && ArrayUtilities.IsEmpty(configuration.Groups)
                            && ArrayUtilities.IsEmpty(configuration.FilterValues)
                                && configuration.UsePaging == null
                                    && configuration.RowsPerPage == null
                                        && configuration.CanAddColumns == null
                                            && configuration.MatrixMaxRows == null
                                                && configuration.MatrixMaxColumns == null
                                                    && configuration.MaxReportRows == null;
            }

            return result;
        }

        /// <summary>
        /// The result starts with the incoming columns in incoming order. A match by Id reuses the
        /// existing object, updated with the client's width, responsive and default-link values,
        /// plus sort order and filter text when the existing column allows them. An unmatched
        /// incoming column is kept only when addMissingColumns is true. Existing columns not
        /// mentioned are appended after, in their original order. A null list changes nothing, and
        /// a repeated incoming Id adds the same existing object twice.
        /// </summary>
        public void MergeColumns(IEnumerable<ReportColumnInfo> columns, bool addMissingColumns = true)
        {
            if (columns == null)
            {
                return;
            }
            List<ReportColumnInfo> mergedColumns = new List<ReportColumnInfo>();
            foreach (var rci in columns)
            {
                var c = this.Columns.FirstOrDefault(item => item.Id == rci.Id);
                if(c == null)
                {
                    if (addMissingColumns)
                    {
                        mergedColumns.Add(rci);
                    }
                    continue;
                }

                // These are to be set by the render 
                if(c.AllowSort)
                {
                    c.SortingOrder = rci.SortingOrder;
                }
                if(c.AllowFilter)
                {                        
                    c.FilterText = rci.FilterText;
                }
                c.Width = rci.Width;
                c.IsResponsive = rci.IsResponsive;
                c.IsDefaultActionLink = rci.IsDefaultActionLink;
                mergedColumns.Add(c);
            }

            foreach (var rci in (this.Columns ?? new ReportColumnInfo[0]))
            {
                var c = mergedColumns.FirstOrDefault(item => item.Id == rci.Id);
                if (c == null)
                {
                    // This needs to be done as it represents a Column that is defined server side, but
                    // is not defined in the received configuration.
                    mergedColumns.Add(rci);
                }
                else
                {
                    // Server side property overrides
                    c.AllowGroup = rci.AllowGroup;
                    c.AllowSort = rci.AllowSort;
                    c.AllowFilter = rci.AllowFilter;
                }
            }

            this.Columns = mergedColumns.ToArray();
        }

        /// <summary>
        /// A null definition is ignored. Text filter, width mode, groups, sorts and preview sizes
        /// are copied directly, then columns and charts are rebuilt.
        /// </summary>
        public void ApplyToDefinition(ReportDefinition reportDefinition)
        {
            if (reportDefinition == null)
            {
                return;
            }

            reportDefinition.TextFilter = this.TextFilter;
            reportDefinition.UsePercentageForColumnWidth = this.UsePercentageForColumnWidth;

            reportDefinition.ClientGroupBy = this.Groups ?? new string[0];
            reportDefinition.ClientSortBy = this.Sorts ?? new string[0];

            reportDefinition.PreviewWidth = this.PreviewWidth;
            reportDefinition.PreviewHeight = this.PreviewHeight;
            reportDefinition.ActionHeight = this.ActionHeight;

            // Columns follow this view's order. Each view column the definition knows by Id gets
            // the view's display, permission and format settings. View columns the definition
            // lacks are dropped. Definition columns the view lacks are appended in definition
            // order.
            List<ReportColumn> mergedColumns = new();
            foreach (ReportColumnInfo rci in this.Columns ?? new ReportColumnInfo[0])
            {
                ReportColumn col = reportDefinition.GetColumnById(rci.Id);
                if (col != null)
                {
                    col.Id = rci.Id;
                    col.SortingOrder = rci.SortingOrder;
                    col.Width = rci.Width;
                    col.FilterText = rci.FilterText;
                    col.Alignment = rci.Alignment;
                    col.OverrideFont = rci.OverrideFont;
                    col.CssClassName = rci.CssClassName;
                    col.FontAttributes = rci.FontAttributes;
                    col.CanGroup = rci.AllowGroup;
                    col.CanFilter = rci.AllowFilter;
                    col.CanSort = rci.AllowSort;
                    col.Title = rci.Title;
                    col.Visible = rci.IsVisible;
                    col.Wrapping = rci.Wrapping;
                    col.FormatOptions = rci.FormatOptions;
                    col.IsLink = rci.IsLink;
                    col.IncludeInPrint = rci.IncludeInPrint;
                    col.SendDataAsFilterChangeSource = rci.SendDataAsFilterChangeSource;
                    col.NumericFormat = rci.NumberFormat;
                    col.IsResponsive = rci.IsResponsive;
                    mergedColumns.Add(col);
                }

            }

            foreach (var reportColumn in reportDefinition.Columns ?? new ReportColumn[0])
            {
                // This second pass matches by Id, so only definition columns already merged are skipped.
                if (mergedColumns.FirstOrDefault(item => Equals(item.Id, reportColumn.Id)) != null)
                {
                    // Column already in the definition via the configuration
                    continue;
                }
                else
                {
                    mergedColumns.Add(reportColumn);
                }
            }


            reportDefinition.Columns = mergedColumns.ToArray();

            // Charts become the definition's non-user-defined charts followed by this view's user
            // charts, replacing the user-defined charts the definition held.
            List<ChartInfo> combinedCharts = new List<ChartInfo>((reportDefinition.Charts ?? new ChartInfo[0]).Where(item => !item.IsUserDefined));
            foreach (ChartInfo chartConfig in this.UserCharts ?? new ChartInfo[0])
            {
                combinedCharts.Add(chartConfig);
            }
            reportDefinition.Charts = combinedCharts.ToArray();
        }
    }
}
