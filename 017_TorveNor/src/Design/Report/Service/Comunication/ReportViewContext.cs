/*
 * Holds the server-side state of one open report view and the subset of it that is serialized to
 * the client. The main constructor copies grid, drill-down and filter settings from a
 * ReportDefinition and builds a list of context filters: base-view filters first, then the
 * report's own filters. The wider constructors chain onto it to add folder, user, edit-permission
 * and output-flow data. Configuration and runtime-editable filter values are compared with, or
 * copied to and from, a definition by reflection over classified filter properties.
 * CheckContextConfiguration uses that comparison to store or delete a per-user copy of the
 * definition through the static storage members, which put a time-bound cache in front of an ORM
 * table keyed by a settings key.
 */
#nullable disable
using Serilog;
using System;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Report.Service.Utils;
using System.Data;
using TorveNor.Design.ConfigurationStorage;
using System.Globalization;
using System.Runtime.CompilerServices;
using TorveNor.Data.ORMapper;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.Tiles;
using Welnotec.Components.Page.ReportViewer;

namespace TorveNor.Design.Report.Service.Comunication
{
	/// <summary>
	/// Only members marked DataMember take part in data-contract serialization, so properties
	/// without it, such as ReportDefinition, SessionId and CreatedByUserID, stay on the server.
	/// </summary>
	[DataContract]
	public class ReportViewContext : ReportViewInfo
	{
		/// <summary>
		/// This is the working definition for this view: MergeConfiguration writes the
		/// configuration into it, and DiscardChanges replaces it.
		/// </summary>
		public ReportDefinition ReportDefinition { get; set; }
		public MatrixDefinition MatrixDefinition { get; private set; } //not passing to the client side
		internal List<ContextReportFilter> ContextFilters { get; private set; } //not passing to the client side
		public string SourceReportContextId { get; private set; } //not passing to the client side
		/// <summary>
		/// Filled lazily by the synchronized Culture getter and reused afterwards.
		/// </summary>
		private CultureInfo culture;
        /// <summary>
        /// Backing field for ReportAggregationData, whose setter also rebuilds AggregationData.
        /// </summary>
        private Output reportAggregationData;

		public string SessionId { get; set; }
		public bool SendRowDeltas { get; set; }

		[DataMember] public string FolderId { get; set; }
        [DataMember] public string ContextId { get; set; }
		[DataMember] public bool IsFavorite { get; set; }
		[DataMember] public ReportViewConfiguration Configuration { get; set; } // passing to the client side
		[DataMember] public bool HasChangesInConfiguration { get; set; } // passing to the client side
		[DataMember] public ReportViewResult ReportViewResult { get; set; }
        /// <summary>
        /// Assigning this property rebuilds AggregationData from the new output and from SubTotals
        /// as they are at that moment. A null SubTotals is treated as an empty list.
        /// </summary>
        [DataMember]
        public Output ReportAggregationData
        {
            get => reportAggregationData;
            set
            {
                reportAggregationData = value;
                AggregationData = new AggregationDataInfo(reportAggregationData, new List<SubCalcFieldDefinition>(SubTotals ?? new SubCalcFieldDefinition[0]));
            }
        }

        [DataMember] public SubCalcFieldDefinition[] SubTotals { get; set; }
		[DataMember] public ChartInfo[] Charts { get; set; }
		[DataMember] public Output MatrixOutput { get; set; }
		[DataMember] public DataPair[] HiddenDimensions { get; set; }
		[DataMember] public bool ShowMatrixIntersectionData { get; set; }
		/// <summary>
		/// Counts the definition's runtime-editable filters, not the context filters, although both
		/// normally come from the same definition.
		/// </summary>
		[DataMember] public int RuntimeFiltersCount { get; set; }
		[DataMember] public Tile[] Tiles { get; set; }
		[DataMember] public CalendarItem[] CalendarItems { get; set; }
        [DataMember] public long DataViewRowCount { get; set; }
		[DataMember] public int InMemoryRowCount { get; set; }
		[DataMember]
		public string CreatedByUser
		{
			get;
			set;
		}
        public string CreatedByUserID { get; set; }
        [DataMember] public ReportGroupLevelInfo[] GroupLevelInfo { get; set; }
        [DataMember] public bool UseMainGroupingInTextViews { get; set; }
        [DataMember] public bool UseAggregationsInTextViews { get; set; }
		[DataMember] public bool AutoPaging { get; set; }
		[DataMember] public int PageIndex { get; set; }
		[DataMember] public int PageCount { get; set; }
        [DataMember] public bool UnknownPageCount { get; set; }

        [DataMember] public string[] RuntimeFilters { get; set; }
        [DataMember] public string[] SharedFilters { get; set; }

        [DataMember] public ReportView DefaultView { get; set; }
		[DataMember] public ReportGroupActionBehavior GroupActionBehavior { get; set; }
        [DataMember] public FlowGroupAction[] FlowGroupActions { get; set; }

        //Grid related --- BEGIN
        [DataMember] public ReportGridStyles ReportGridType { get; set; }
		[DataMember] public GridIconType GridIconType { get; set; }
		[DataMember] public bool IsAlternateRowsBackground { get; set; }
		[DataMember] public SelectedRowsStyle SelectedRowsStyle { get; set; }
		[DataMember] public NewGridActionType NewGridActionType { get; set; }
		[DataMember] public string ActionButtonName { get; set; }
		[DataMember] public bool IsRowNumerationEnable { get; set; }
		[DataMember] public bool ShowSelectedRowIndicator { get; set; }
		[DataMember] public GridRowClickActionType RowRightClickActionType { get; set; }
		[DataMember] public GridRowClickActionType RowLeftClickActionType { get; set; }
		[DataMember] public bool IsGroupingEnable { get; set; }
		[DataMember] public bool IsSortingEnable { get; set; }
		[DataMember] public bool IsGridStretchModeEnable { get; set; }
        [DataMember]
        public RightSideIndicatorOptions RightIndicatorDisplay { get; set; }
        [DataMember] public ShowGroupTitleReportOptions ShowGroupTitle { get; set; }
        [DataMember] public bool? AddColumnsOption { get; set; }
		[DataMember] public bool CanAddMultipleColumns { get; set; }
		[DataMember] public ReportGridStyles RuntimeFiltersDisplayMode { get; set; }
		[DataMember] public bool IsEditable { get; set; }
		[DataMember] public bool OverrideDrillDownTitle { get; set; }
		[DataMember] public string DrillDownTitle { get; set; }
		[DataMember] public bool OverrideDrillDownReportTitle { get; set; }
		[DataMember] public int MaxNumberOfEventsInCell { get; set; }
        [DataMember] public string DrillDownReportTitle { get; set; }
        [DataMember] public AggregationDataInfo AggregationData { get; set; }
		//Grid related --- END


		[DataMember] public string ParentField { get; set; }
		[DataMember] public string ChildField { get; set; }

		[DataMember] public bool OverrideRunTimeFilterDialogTitle { get; set; }
		[DataMember] public string RunTimeFilterDialogTitle { get; set; }

        [DataMember]
        public bool IsLastPage { get; set; }

		[DataMember]
		public bool OverrideDisplayOfNullValues { get; set; }

        /// <summary>
        /// Builds a new array on every read, in ContextFilters order, and skips entries whose
        /// Filter is null. Callers that enumerate it repeatedly should keep the result.
        /// </summary>
        public IEnumerable<IReportFilter> Filters
        {
            get
            {
                return ContextFilters
                       .Where(item => item.Filter != null)
                       .Select(item => item.Filter)
                       .ToArray();
            }
        }

		/// <summary>
		/// Subset of Filters that users may change at run time. Its names become RuntimeFilters in
		/// the constructor.
		/// </summary>
		public IReportFilter[] RuntimeEditable => Filters.Where(filter => filter.IsRuntimeEditable).ToArray();

		/// <summary>
		/// Lazily evaluated: each enumeration re-reads Filters, so it reflects later changes to
		/// ContextFilters.
		/// </summary>
		public IEnumerable<IURLAwareReportFilter> URLAwareFilters => Filters.Where(filter => filter.IsRuntimeEditable).OfType<IURLAwareReportFilter>();

		/// <summary>
		/// Leaves every member at its default, including a null ContextFilters, which
		/// GetCustomDataSources checks for.
		/// </summary>
		public ReportViewContext() { }

		/// <summary>
		/// Sets identifiers only. No filters, configuration or definition are built, so members
		/// that read ContextFilters or Configuration need them to be assigned first.
		/// </summary>
		public ReportViewContext(string folderId, string reportId, string reportName)
		{
			this.FolderId = folderId;
			this.ReportId = reportId;
			this.ReportName = reportName;
		}

		/// <summary>
		/// Central constructor. Every other definition-based constructor chains to it, so all
		/// settings copied from the definition live here.
		/// </summary>
		public ReportViewContext(ReportDefinition reportDefinition) : base(reportDefinition)
		{
			this.Charts = new ChartInfo[] { };
			this.SubTotals = new SubCalcFieldDefinition[] { };
			this.ContextFilters = new List<ContextReportFilter>();
			this.ReportDefinition = reportDefinition;
			this.Configuration = new ReportViewConfiguration(reportDefinition);
			// Subtotals are taken only when the definition reports HasSubTotals; otherwise an
			// empty array is used rather than null.
			this.SubTotals = reportDefinition.HasSubTotals ? reportDefinition.SubTotals : new SubCalcFieldDefinition[] { };
			// A null chart list counts as empty. User-defined charts are left out here and are
			// checked separately through Configuration.UserCharts in IsConfigurationDefault.
			this.Charts = (reportDefinition.Charts ?? new ChartInfo[0]).Where(item => !item.IsUserDefined).ToArray();
			this.GroupLevelInfo = reportDefinition.GroupLevelInfo;
			this.UseMainGroupingInTextViews = reportDefinition.UseMainGroupingInTextViews;
            this.UseAggregationsInTextViews = reportDefinition.UseAggregationsInTextViews;
			this.GroupActionBehavior = reportDefinition.GroupActionBehavior;
            this.FlowGroupActions = reportDefinition.FlowGroupActions;

            // Otherwise MatrixDefinition stays null.
            if (this.HasMatrix)
				this.MatrixDefinition = reportDefinition.MatrixDefinition;

			// Must run before the lines below that read Filters, RuntimeEditable or the filter
			// types; until then ContextFilters is empty.
			this.AddFilters(this.ReportDefinition);

			this.RuntimeFiltersCount = reportDefinition.RuntimeEditable.Length;
			
			this.ShowMatrixIntersectionData = reportDefinition.ShowIntersectionData;

			this.RuntimeFilters = this.RuntimeEditable.Select(f => f.Name).ToArray();
			string[] sharingFilterNames = this.Filters.Where(f => f.IsSharingValue).Select(f => f.Name).ToArray();
			// Flattens the SharedFilters names of every provider filter. For example, a sharing
			// filter "A" and a provider exposing ["X","Y"] give SharedFilters ["A","X","Y"].
			// Duplicate names are kept.
			string[] providedFilterNames = this.Filters.Where(f => f is ISharedFilterProvider).SelectMany(f => (f as ISharedFilterProvider).SharedFilters).ToArray();
			this.SharedFilters = sharingFilterNames.Concat(providedFilterNames ?? new string[0]).ToArray();
			this.ReportGridType = reportDefinition.ReportGridType;
			this.GridIconType = reportDefinition.GridIconType;
			this.IsAlternateRowsBackground = reportDefinition.IsAlternateRowsBackground;
			this.SelectedRowsStyle = reportDefinition.SelectedRowsStyle;
			this.NewGridActionType = reportDefinition.NewGridActionType;
			this.ActionButtonName = reportDefinition.ActionButtonName;
			this.IsRowNumerationEnable = reportDefinition.IsRowNumerationEnable;
			this.ShowSelectedRowIndicator = reportDefinition.ShowSelectedRowIndicator;
			this.RowLeftClickActionType = reportDefinition.RowLeftClickActionType;
			this.RowRightClickActionType = reportDefinition.RowRightClickActionType;
			this.IsGroupingEnable = reportDefinition.IsGroupingEnable;
			this.IsSortingEnable = reportDefinition.IsSortingEnable;
			this.ShowGroupTitle = reportDefinition.ShowGroupTitle;
			this.IsGridStretchModeEnable = reportDefinition.IsGridStretchModeEnable;
			this.RightIndicatorDisplay = reportDefinition.RightIndicatorDisplay;
            this.AddColumnsOption = reportDefinition.AddColumnsOption;
            this.CanAddMultipleColumns = reportDefinition.CanAddMultipleColumns;
			this.RuntimeFiltersDisplayMode = reportDefinition.RuntimeFiltersDisplayMode;
			// Editing needs both the definition flag and exactly one editable data source among
			// the filters. Zero or two editable sources make the view read-only.
			this.IsEditable = reportDefinition.IsEditable && 
				this.Filters.OfType<IEditableDataSource>().Where(t => t.Editable).Count() == 1;

			this.OverrideDrillDownTitle = reportDefinition.OverrideDrillDownTitle;
			// The title is translated only when the override is on; otherwise the stored text is
			// used unchanged. The report title and the filter dialog title below follow the same
			// rule.
			this.DrillDownTitle = this.OverrideDrillDownTitle ? TranslationServiceHelper.GetMyTranslatedText(reportDefinition.DrillDownTitle, false) : reportDefinition.DrillDownTitle;
			this.OverrideDrillDownReportTitle = reportDefinition.OverrideDrillDownReportTitle;
			this.MaxNumberOfEventsInCell = reportDefinition.MaxNumberOfEventsInCell;
			this.DrillDownReportTitle = reportDefinition.OverrideDrillDownReportTitle ? TranslationServiceHelper.GetMyTranslatedText(reportDefinition.DrillDownReportTitle, false) : reportDefinition.DrillDownReportTitle;
            this.ParentField = reportDefinition.ParentFieldName;
            this.ChildField = reportDefinition.ChildFieldName;
			this.HasHierarchicalView = reportDefinition.ShowHierarchicalView;
			this.HasColumnsView = reportDefinition.ShowColumnsView;

			this.OverrideRunTimeFilterDialogTitle = reportDefinition.OverrideRunTimeFilterDialogTitle;
			this.RunTimeFilterDialogTitle = this.OverrideRunTimeFilterDialogTitle ? TranslationServiceHelper.GetMyTranslatedText(reportDefinition.RuntimeFilterDialogTitle, false) : reportDefinition.RuntimeFilterDialogTitle;

			this.OverrideDisplayOfNullValues = reportDefinition.OverrideDisplayOfNullValues;

			// DataViewRowCount has not been set yet at this point, so the logged count is the
			// default value.
			ProfilerService.Increment(ProfilerType.Report, "Report Loaded", $"{this.ReportName} {reportDefinition.RegistrationID} RC: {this.DataViewRowCount}", TimeSpan.Zero, 0);
		}
        
        /// <summary>
        /// Adds folder and user data on top of the definition-based construction. The user context
        /// is optional; when it is null, user identity and edit permission are left unset.
        /// </summary>
        public ReportViewContext(ReportDefinition reportDefinition, string folderId, AbstractUserContext userContext = null)
			: this(reportDefinition)
		{
			this.FolderId = folderId;
			// Folder-aware filters receive the same folder id as the context so that their queries
			// run against that folder.
			foreach (IFolderAwareFilter folderAwareFilter in Filters.OfType<IFolderAwareFilter>())
				folderAwareFilter.FolderId = folderId;

            if (userContext != null)
            {
                // Row deltas are enabled only for the Silverlight display type.
                SendRowDeltas = userContext.DisplayType == DisplayType.Silverlight;
                var account = userContext.GetAccount();
                CreatedByUser = account.EmailAddress;
                CreatedByUserID = account.AccountID;
            }

			// With a null user context this call does nothing, so CanEditReport keeps its default.
			this.RefreshUserAccess(userContext);
			
			ElementRegistration[] outputRegistrations = null;
			bool outputFolderExists = false;
			// Only the existence check runs under a temporary system user context. The folder
			// lookup below runs under whatever context is current.
			using (DisposableUserContext disposableUserContext = new DisposableUserContext(new SystemUserContext()))
				outputFolderExists = FolderService.Instance.Exists(disposableUserContext, Constants.REPORT_OUTPUT_FOLDER_ID);
			if (outputFolderExists)
				outputRegistrations = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<ElementRegistration>(Constants.REPORT_OUTPUT_FOLDER_ID);
			// Registrations from the output folder come first. For example, two registrations plus
			// one handler give three references, with the handler last.
			if (outputRegistrations != null)
				OutputFlowReferences = (outputRegistrations).Select(er => new FlowReference { Id = er.ComponentRegistrationId, Name = er.EntityName }).ToArray();
			// The report's own handlers are appended. When neither source yields anything,
			// OutputFlowReferences is left as it was.
			if (reportDefinition.OutputHandlers != null)
				OutputFlowReferences = (OutputFlowReferences ?? new FlowReference[0]).Concat(reportDefinition.OutputHandlers.Select(h => new FlowReference { Id = h.HandlerFlowId, Name = h.ToString()})).ToArray();
			HideDefaultOutputHandling = reportDefinition.HideDefaultOutputHandling;
		}

		/// <summary>
		/// Builds a fresh context from the source's definition and folder, so filters are rebuilt
		/// from the definition rather than copied from the source context. The source's ContextId
		/// is kept only as SourceReportContextId, and adding columns is turned off.
		/// </summary>
		public ReportViewContext(ReportViewContext context, AbstractUserContext userContext)
			: this(context.ReportDefinition, context.FolderId, userContext)
		{
			this.SourceReportContextId = context.ContextId;
			this.Configuration.CanAddColumns = false;
			this.DataViewRowCount = context.DataViewRowCount;
			this.IsLastPage = context.IsLastPage;
		}

		/// <summary>
		/// Acts only when the given session owns this context. The stored context is removed only
		/// if its folder is not among the session user's folders.
		/// </summary>
		public virtual void RemoveContextFromStorage(string sessionId)
		{
			if (!string.IsNullOrEmpty(sessionId) && string.Compare(this.SessionId, sessionId) == 0)
			{
				if (!FolderService.GetUserFolders(sessionId).Any(item => item.FolderId == this.FolderId))
					ReportViewContextStorage.Remove(this.ContextId, true);
			}
		}

		/// <summary>
		/// The synchronized getter resolves the culture once, from the root user context, and
		/// reuses it on later reads.
		/// </summary>
		public CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get
			{
				if (culture == null)
				{
					culture = UserContextHolder.GetRootUserContext().GetUserCulture();
					PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
					if (portalSettings != null)
					{
						// Portal number settings override the user culture only when the number
						// format source is Define. Turning the group separator off sets it to an
						// empty string.
						if (portalSettings.NumberFormatSource == NumberFormatSource.Define)
						{
							culture.NumberFormat.NumberDecimalDigits = portalSettings.DefaultNumberDecimalDigits;
							culture.NumberFormat.NumberGroupSeparator = portalSettings.UseNumberGroupSeparator ? portalSettings.NumberGroupSeparator : string.Empty;
						}
					}
				}
				return culture;
			}
		}

		/// <summary>
		/// Returns an empty array when there are no context filters. Otherwise it returns the
		/// filters that implement ICustomReportDataSource, in filter order.
		/// </summary>
		public ICustomReportDataSource[] GetCustomDataSources()
		{
			if (this.ContextFilters == null || this.ContextFilters.Count == 0)
				return new ICustomReportDataSource[] { };

			List<ICustomReportDataSource> dataSources = new List<ICustomReportDataSource>();
			foreach (IReportFilter filter in Filters)
			{
				if (filter is ICustomReportDataSource)
					dataSources.Add((ICustomReportDataSource)filter);
			}

			return dataSources.ToArray();
		}

		/// <summary>
		/// Falls back to today's date when no definition is attached.
		/// </summary>
		public DateTime CurrentCalendar
		{
			get
			{
				DateTime calendar = DateTime.Today;

				if (this.ReportDefinition != null)
					calendar = this.ReportDefinition.CurrentCalendar;
				
				return calendar;
			}
		}

        /// <summary>
        /// Sets CanEditReport only when a user context and a definition are present and the report
        /// folder id resolves. Any exception is swallowed, which leaves the previous value in
        /// place.
        /// </summary>
        internal void RefreshUserAccess(AbstractUserContext userContext = null)
		{
			if (userContext != null)
			{
				try
                {
                    if (ReportDefinition == null)
                        return;

                    // The permission lookup runs under a registered system user context, so it
                    // does not depend on the caller's own rights to read permissions.
                    using (DisposableUserContext disposableContext = UserContextHolder.Register(new SystemUserContext()))
                    {
                        // set per folder
                        string folderId = ReportDefinition.GetReportFolderId();
                        if (folderId != null)
                        {
                        	FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(disposableContext, folderId, userContext.GetAccount().AccountID);
                            // Edit needs the CanEdit bit within the effective permission flags and
                            // a studio portal session. For example, the CanEdit flag combined with
                            // other flags still passes the mask test.
                            CanEditReport = (folderPermission & FolderPermission.CanEdit) == FolderPermission.CanEdit && userContext.StudioPortal;
                        }
                    }
				}
				catch
				{ }
			}
		}

        /// <summary>
        /// Forces both ShouldLoadAllDataInMemory and ShouldLoadReportAggregationData to return
        /// true.
        /// </summary>
        internal bool RequiresAllDataInMemory { get; set; }
        internal bool DesignTime { get; set; }

		/// <summary>
		/// Checked in order: data already in memory; then paging, where Yes forces in-memory and
		/// Default defers to the designer setting; then the data shapes that need every row. For
		/// example, groups without subtotals or charts, no matrix and no hierarchy give false.
		/// </summary>
		internal bool ShouldLoadAllDataInMemory
		{
			get
			{
				//if all data was loaded last time and the prev. condition was false, we should stay in memory.
				//Scenario, PreviewChangesOptions.LowPriority. It will turn true after processing all the rows.
				if (HasAllDataInMemory)
				{
					return true;
				}
				// Paging settings can only turn in-memory loading on. A No option or paging turned
				// off falls through to the shape checks below.
				if (ReportDefinition.UsePaging)
				{
					if(ReportDefinition.InMemoryPaginationOptions == InMemoryPaginationOptions.Default)
					{
						DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
						if (settings != null && settings.InMemoryDataPaging)
						{
							return true;
						}
					}
					else if (ReportDefinition.InMemoryPaginationOptions == InMemoryPaginationOptions.Yes)
					{
						return true;
					}
				}

				return ((ArrayUtilities.IsNotEmpty(this.Configuration.Groups)
						&& (ArrayUtilities.IsNotEmpty(this.ReportDefinition.SubTotals)
							|| ArrayUtilities.IsNotEmpty(this.ReportDefinition.Charts)))
						|| HasMatrix
						|| this.RequiresAllDataInMemory
						|| this.HasHierarchicalView);
			}
		}

		/// <summary>
		/// Looser than ShouldLoadAllDataInMemory: groups alone or subtotals alone are enough here,
		/// while the other property needs groups together with subtotals or charts.
		/// </summary>
		internal bool ShouldLoadReportAggregationData
		{
			get
			{
				return (ArrayUtilities.IsNotEmpty(this.Configuration.Groups)
						|| ArrayUtilities.IsNotEmpty(this.ReportDefinition.SubTotals)
						|| HasMatrix
						|| this.RequiresAllDataInMemory);
			}
		}

        /// <summary>
        /// True when there is a global text filter or any column carries a filter text. It returns
        /// at the first match.
        /// </summary>
        internal bool HasTextFilters
        {
            get
            {
				if (!string.IsNullOrEmpty(Configuration.TextFilter))
				{
					return true;
				}
                foreach (ReportColumnInfo column in this.Configuration.Columns)
                {
					if (!string.IsNullOrEmpty(column.FilterText))
					{
						return true;
					}
                }

                return false;
            }
        }

		/// <summary>
		/// Once true, ShouldLoadAllDataInMemory keeps returning true regardless of the other
		/// conditions.
		/// </summary>
		internal bool HasAllDataInMemory
		{ get; set; }

        internal int LastLoadedPageIndex
        {
            get; set;
        }

        /// <summary>
        /// An empty key always gets -1. A new key gets defaultId when that is non-negative, or else
        /// the current count; for example, with three keys stored and no default, a new key gets 3.
        /// A known key keeps its first id.
        /// </summary>
        internal int GetRowId(string key, int defaultId = -1)
        {
            if (string.IsNullOrEmpty(key))
                return -1;

            if (!rowIds.ContainsKey(key))
                rowIds.TryAdd(key, defaultId > -1 ? defaultId : rowIds.Count);

            return rowIds[key];
        }

        /// <summary>
        /// After clearing, automatic ids start again from 0.
        /// </summary>
        internal void ClearRowIds()
        {
            rowIds.Clear();
        }

		/// <summary>
		/// Does nothing unless both configurations exist. The merged result is also written into
		/// ReportDefinition, so that the definition and the configuration stay aligned.
		/// </summary>
		internal void MergeConfiguration(ReportViewConfiguration configuration)
		{
			if (Configuration != null && configuration != null)
			{
				Configuration.MergeWith(configuration);
				Configuration.ApplyToDefinition(ReportDefinition);
			}
		}

		/// <summary>
		/// Each runtime-editable, URL-aware filter receives the whole query string and extracts its
		/// own values.
		/// </summary>
		public void SetQueryString(string queryString)
		{
			if (string.IsNullOrEmpty(queryString))
			{
				return;
			}
			
			foreach (IURLAwareReportFilter filter in URLAwareFilters)
			{
				filter.ProcessQueryString(queryString);
			}
		}

		/// <summary>
		/// Replaces the filter list with fresh filters from the stored report, loaded by
		/// RegistrationID with the current user. ReportDefinition itself is not replaced.
		/// </summary>
		public void ResetFilters()
		{
			this.ContextFilters.Clear();
			var report = ReportHelper.LoadReport(UserContextHolder.GetCurrent(), ReportDefinition.RegistrationID, false);
			this.AddFilters(report);
		}

		/// <summary>
		/// Base-view filters are added first, through the other overload, keyed by their own ID.
		/// Report filters follow, keyed by the id their collection assigns, which is what later
		/// GetFilterByID lookups match.
		/// </summary>
		private void AddFilters(ReportDefinition reportDefinition)
		{
			if (reportDefinition != null)
			{
				if (!ArrayUtilities.IsEmpty(reportDefinition.BaseView))
					AddFilters(reportDefinition.BaseView);
				foreach (IReportFilter filter in reportDefinition.ReportFilters)
					this.AddFilter(filter, reportDefinition.ReportFilters.GetFilterID(filter));
			}
		}

		private void AddFilters(IEnumerable<IReportFilter> filters)
		{
			foreach (IReportFilter filter in filters)
				this.AddFilter(filter, filter.ID);
		}

		private void AddFilter(IReportFilter filter, string id)
		{
			ContextFilters.Add(new ContextReportFilter() { Filter = filter, ContextFilterId = id });
		}

		/// <summary>
		/// First decides whether the configuration differs from the given definition. Then, when a
		/// settings key exists, it saves the working definition if that is not already stored, or
		/// deletes the stored copy when the configuration matches the definition.
		/// </summary>
		internal void CheckContextConfiguration(ReportDefinition definition)
		{
			if (definition != null)
				HasChangesInConfiguration = IsConfigurationChanged(definition);
			else
				HasChangesInConfiguration = false;

			var account = UserContextHolder.GetCurrent().GetAccount();
			var key = GetSettingsKey(account, this.ReportId, this.FolderId, this.Configuration);

			// GetSettingsKey returns null when grid settings are not saved, so nothing is stored
			// or removed.
			if (string.IsNullOrWhiteSpace(key))
				return;//No storage configuration.

			//If configuration not changed remove from storage.
			if (HasChangesInConfiguration)
			{
				bool shouldStore = true;

				//Check if the current configuration was already stored and the configuration is the same -> to avoid call to the storage.
				var storedDefinition = GetStoredReportDefinitionByKey(account, key, false);
				if (storedDefinition != null)
				{
					shouldStore = IsConfigurationChanged(storedDefinition);
				}

				if (shouldStore)
				{
					StoreReportDefinition(account, key, ReportDefinition);
				}
			}
			else
			{
				// A configuration equal to the definition's needs no per-user copy.
				RemoveStoredReportDefinition(key);
			}
		}

		private bool IsConfigurationChanged(ReportDefinition definition)
		{
			return !IsConfigurationDefault(definition);
		}

		/// <summary>
		/// A null Configuration counts as default, and a null definition leaves the result true.
		/// Otherwise it returns false at the first difference, checking in turn: scalar settings,
		/// user chart count, runtime-editable filter properties, then groups, sorts and columns.
		/// </summary>
		private bool IsConfigurationDefault(ReportDefinition definition)
		{
			if (this.Configuration == null)
				return true;

			bool result = true;

			if (definition != null)
			{
				if (this.Configuration.TextFilter != definition.TextFilter)
					return false;
				if (this.Configuration.UsePercentageForColumnWidth != definition.UsePercentageForColumnWidth)
					return false;
				if (this.Configuration.PreviewWidth.GetValueOrDefault() != definition.PreviewWidth.GetValueOrDefault())
					return false;
				if (this.Configuration.PreviewHeight.GetValueOrDefault() != definition.PreviewHeight.GetValueOrDefault())
					return false;
				if (this.Configuration.ActionHeight.GetValueOrDefault() != definition.ActionHeight.GetValueOrDefault())
					return false;
				if (ArrayUtilities.IsNotEmpty(this.Configuration.UserCharts))
				{
					// The user chart count is compared only when user charts exist, so an empty
					// list is never treated as a change here.
					if (this.Configuration.UserCharts.Length != definition.Charts.Count(item => item.IsUserDefined))
						return false;
				}
				
				foreach (ContextReportFilter contextFilter in ContextFilters.Where(item => item.Filter != null && item.Filter.IsRuntimeEditable))
				{
					// Context filters are matched to definition filters through ContextFilterId.
					// Filters without a match are not compared.
					var definitionFilter = definition.ReportFilters.GetFilterByID(contextFilter.ContextFilterId);
					if (definitionFilter != null)
					{
						// Only properties with a classification attribute and without
						// NoRuntimeEditable are compared; the same filter set is used by the copy
						// methods below.
						foreach (PropertyInfo controlPropertyInfo in definitionFilter.GetType().GetProperties().Where(p => PropertyClassificationAttribute.Of(p) != null && NoRuntimeEditableAttribute.Of(p) == null).ToArray())
						{
							object definitionPropertyValue = controlPropertyInfo.GetValue(definitionFilter);
							object contextPropertyValue = controlPropertyInfo.GetValue(contextFilter.Filter);

							if (definitionPropertyValue == null && contextPropertyValue != null)
								return false;
							if (definitionPropertyValue != null && contextPropertyValue == null)
								return false;
							// Comparable values, such as strings, numbers and dates, are compared
							// by value through CompareTo.
							if (definitionPropertyValue is System.IComparable)
							{
								if (((System.IComparable)definitionPropertyValue).CompareTo(contextPropertyValue) == 0)
									continue;
								else
									return false;
							}
							else
							{
								if (definitionPropertyValue != contextPropertyValue)
									return false;
							}
						}
					}
				}
			}
			if (result && definition != null)
			{
				// Groups must match in length and in position, and null differs from non-null in
				// either direction. For example, [A,B] against [B,A] counts as a change.
				if (this.Configuration.Groups != null)
				{
					if (definition.ClientGroupBy == null)
						return false;
					if (this.Configuration.Groups.Length != definition.ClientGroupBy.Length)
						return false;
					for (int groupIndex = 0; groupIndex < this.Configuration.Groups.Length; groupIndex++)
					{
						if (this.Configuration.Groups[groupIndex] != definition.ClientGroupBy[groupIndex])
							return false;
					}
				}
				else if (definition.ClientGroupBy != null)
					return false;
				// Sorts use the same positional rule as groups.
				if (this.Configuration.Sorts != null)
				{
					if (definition.ClientSortBy == null)
						return false;
					if (this.Configuration.Sorts.Length != definition.ClientSortBy.Length)
						return false;
					for (int sortIndex = 0; sortIndex < this.Configuration.Sorts.Length; sortIndex++)
					{
						if (this.Configuration.Sorts[sortIndex] != definition.ClientSortBy[sortIndex])
							return false;
					}
				}
				else if (definition.ClientSortBy != null)
					return false;
				// Columns are compared position by position. A missing FieldData is treated as an
				// empty ReportFieldData, so the table and field names fall back to its defaults.
				if (this.Configuration.Columns != null)
				{
					if (definition.Columns == null)
						return false;
					if (this.Configuration.Columns.Length != definition.Columns.Length)
						return false;
					for (int columnIndex = 0; columnIndex < this.Configuration.Columns.Length; columnIndex++)
					{
						ReportColumnInfo configColumn = this.Configuration.Columns[columnIndex];
						ReportColumn definitionColumn = definition.Columns[columnIndex];
						if (configColumn.TableName != (definitionColumn.FieldData ?? new ReportFieldData()).TableName)
							return false;
						if (configColumn.FieldName != (definitionColumn.FieldData ?? new ReportFieldData()).Name)
							return false;
						if (configColumn.Title != definitionColumn.Title)
							return false;
						if (configColumn.SortingOrder != definitionColumn.SortingOrder)
							return false;
						if (configColumn.FilterText != definitionColumn.FilterText)
							return false;
						if (configColumn.Width != definitionColumn.Width)
							return false;
						if (configColumn.IsVisible != definitionColumn.Visible)
							return false;
						if (configColumn.AllowSort != definitionColumn.CanSort)
							return false;
						if (configColumn.AllowGroup != definitionColumn.CanGroup)
							return false;
						if (configColumn.Alignment != definitionColumn.Alignment)
							return false;
						if (configColumn.OverrideFont != definitionColumn.OverrideFont)
							return false;
						if (configColumn.CssClassName != definitionColumn.CssClassName)
							return false;
						// Font attributes are compared through their string form; null on both
						// sides compares equal.
						if (configColumn.FontAttributes?.ToString() != definitionColumn.FontAttributes?.ToString())
							return false;
						if (configColumn.Wrapping != definitionColumn.Wrapping)
							return false;
						if (configColumn.IsLink != definitionColumn.IsLink)
							return false;
						if (configColumn.SendDataAsFilterChangeSource != configColumn.SendDataAsFilterChangeSource)
							return false;
						if (configColumn.IsResponsive != definitionColumn.IsResponsive)
							return false;
						if (configColumn.IsDefaultActionLink != definitionColumn.IsDefaultActionLink)
							return false;
					}
				}
				else if (definition.Columns != null)
					return false;
			}



			return result;
		}
        /// <summary>
        /// Returns null without a definition. Otherwise it serializes a copy of the definition,
        /// applies the current configuration to that copy and replaces the copy's filters with
        /// copies of the context filters.
        /// </summary>
        public ReportDefinition CloneReportDefinition()
        {
			ReportDefinition result = null;
			if (this.ReportDefinition != null)
			{
				result = ObjectGraphSerializer.Clone<ReportDefinition>(this.ReportDefinition);
				if (Configuration != null)
					Configuration.ApplyToDefinition(result);
				SyncWithReportFilterValues(result);
			}

			return result;
        }


        /// <summary>
        /// Clears the report's filters and adds copies of the context filters in context order.
        /// Each context filter's id is then changed to the id it has in that report, so later id
        /// lookups refer to the report passed in.
        /// </summary>
        public void SyncWithReportFilterValues(ReportDefinition report)
		{
            if (report != null)
            {
                report.ReportFilters.Clear();
                foreach (var cRF in ContextFilters.Where(item => item.Filter != null))
                {
                    IReportFilter cloneFilter = ObjectGraphSerializer.Clone<IReportFilter>(cRF.Filter);
                    cloneFilter.Report = report;
                    report.ReportFilters.Add(cloneFilter);
                    var id = report.ReportFilters.GetFilterID(cloneFilter);
                    cRF.ContextFilterId = id;
                }

			}
		}

		/// <summary>
		/// Copies the default definition's filter values into the context filters while the ids
		/// still match, and only then replaces the configuration and the definition. The cached
		/// result is dropped in all cases.
		/// </summary>
		public void DiscardChanges(ReportDefinition defaultDefinition)
		{
			this.ReportViewResult = null;
			if (defaultDefinition != null)
			{
				this.SetDefinitionFilterValuesToContext(defaultDefinition);
				
				this.Configuration = new ReportViewConfiguration(defaultDefinition);
				this.ReportDefinition = defaultDefinition;
			}
			this.HasChangesInConfiguration = false;
		}

		/// <summary>
		/// Copies classified, runtime-editable property values from context filters onto the
		/// definition filters matched by ContextFilterId. Definition filters without a match are
		/// left unchanged.
		/// </summary>
		private static void SetContextFilterValuesToDefinition(List<ContextReportFilter> filters, ReportDefinition definition)
		{
			if (definition != null)
			{
				foreach (ContextReportFilter contextFilter in filters.Where(item => item.Filter != null))
				{
					if (contextFilter.Filter.IsRuntimeEditable)
					{
						IReportFilter definitionFilter = definition.ReportFilters.GetFilterByID(contextFilter.ContextFilterId);
						if (definitionFilter != null)
						{
							foreach (PropertyInfo controlPropertyInfo in definitionFilter.GetType().GetProperties().Where(p => PropertyClassificationAttribute.Of(p) != null && NoRuntimeEditableAttribute.Of(p) == null).ToArray())
								controlPropertyInfo.SetValue(definitionFilter, controlPropertyInfo.GetValue(contextFilter.Filter));
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverse of the copy above: for each runtime-editable definition filter, it finds the
		/// context filter with the same id and copies the classified properties onto it. The
		/// properties are read from the definition filter's type.
		/// </summary>
		public void SetDefinitionFilterValuesToContext(ReportDefinition definition)
		{
			if (definition != null)
			{
				foreach (IReportFilter filter in definition.ReportFilters)
				{
					if (filter.IsRuntimeEditable)
					{
						string referId = definition.ReportFilters.GetFilterID(filter);
						ContextReportFilter contextFilter = this.ContextFilters.FirstOrDefault(item => item.ContextFilterId == referId);
						if (contextFilter != null)
						{
							foreach (PropertyInfo controlPropertyInfo in filter.GetType().GetProperties().Where(p => PropertyClassificationAttribute.Of(p) != null && NoRuntimeEditableAttribute.Of(p) == null).ToArray())
								controlPropertyInfo.SetValue(contextFilter.Filter, controlPropertyInfo.GetValue(filter));
						}
					}
				}
			}
		}

		/// <summary>
		/// The definition is used only to find matching ids. Only GenericFieldFilter and
		/// EntityFilterBase filters are reset; other filter types keep their values.
		/// </summary>
		public void SetFilterValuesToDefault(ReportDefinition definition)
		{
			if (definition != null)
			{
				foreach (IReportFilter filter in definition.ReportFilters)
				{
					if (filter.IsRuntimeEditable)
					{
						string referId = definition.ReportFilters.GetFilterID(filter);
						ContextReportFilter contextFilter = this.ContextFilters.FirstOrDefault(item => item.ContextFilterId == referId);
						if (contextFilter != null)
						{
							GenericFieldFilter genericField = contextFilter.Filter as GenericFieldFilter;
							if (genericField != null)
							{
								genericField.ResetToDefault();
							}
							else
							{
								EntityFilterBase entityFilter = contextFilter.Filter as EntityFilterBase;
								if (entityFilter != null)
								{
									entityFilter.ResetToDefault();
								}
							}
						}
					}
				}
			}
		}

		#region User Report Storage
		/// <summary>
		/// Shared by all contexts; it reads and writes the per-user stored definitions.
		/// </summary>
		private static ORM<ReportUserStorage> userStorage = new ORM<ReportUserStorage>();
		/// <summary>
		/// Shared across all contexts and keyed by the settings key, so a definition saved by one
		/// context is seen by others.
		/// </summary>
		private static TimeBoundCache<string, ReportUserStorage> reportDefinitionCache = new TimeBoundCache<string, ReportUserStorage>(TimeSpan.FromMinutes(60), TimeSpan.FromHours(2));

		/// <summary>
		/// Returns the cached ReportData instance rather than the clone.
		/// </summary>
		internal static ReportDefinition GetStoredReportDefinitionByKey(Account a, string settingsKey)
		{
			return GetStoredReportDefinitionByKey(a, settingsKey, true);
		}
		/// <summary>
		/// On a cache miss, every stored entry of the account is loaded into the cache, not only
		/// the requested key. It returns null for a blank key or when the key is still missing
		/// after that reload.
		/// </summary>
		internal static ReportDefinition GetStoredReportDefinitionByKey(Account a, string settingsKey, bool useCachedValue)
		{
			if (!string.IsNullOrWhiteSpace(settingsKey))
			{
				ReportUserStorage storedSettings = null;
				if (!reportDefinitionCache.TryGetValue(settingsKey, out storedSettings))
				{
					// If it doesn't exist in the cache, reload it!
					IDictionary<string, ReportUserStorage> allUserReports = GetUserReportDefinitions(a);

					foreach (KeyValuePair<string, ReportUserStorage> pair in allUserReports)
						reportDefinitionCache[pair.Key] = pair.Value;

					if (!reportDefinitionCache.TryGetValue(settingsKey, out storedSettings))
					{
						return null;
					}
				}

				// When useCachedValue is false, ReportDataClone is returned instead of ReportData.
				if(!useCachedValue)
				{
					return storedSettings.ReportDataClone;
				}

				return storedSettings.ReportData;
			}
			return null;
		}

		/// <summary>
		/// Fetches every row of the account and keys it by Id. If two rows share an Id, the later
		/// one wins.
		/// </summary>
		private static Dictionary<string, ReportUserStorage> GetUserReportDefinitions(Account a)
		{
			Dictionary<string, ReportUserStorage> definitions = new Dictionary<string, ReportUserStorage>();
			ReportUserStorage[] storedSettings = userStorage.Fetch(new WhereCondition[]
				{
					new FieldWhereCondition("account_id", QueryMatchType.Equals, a.AccountID)
				}, false, false);

			Array.ForEach(storedSettings, s => { definitions[s.Id] = s; });

			return definitions;
		}

		/// <summary>
		/// The row is written before the cache is updated. CreatedBy comes from the root user
		/// context, while AccountId comes from the given account.
		/// </summary>
		internal static void StoreReportDefinition(Account a, string settingsKey, ReportDefinition definition)
		{
			if (!string.IsNullOrWhiteSpace(settingsKey) && definition != null)
			{
				ReportUserStorage storedSettings = new ReportUserStorage();
				storedSettings.Id = settingsKey;
				storedSettings.ReportId = definition.RegistrationID;
				storedSettings.CreatedBy = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
				storedSettings.ReportData = definition;
				storedSettings.AccountId = a.AccountID;
				storedSettings.ReportName = definition.ReportName;
				storedSettings.Store();
				reportDefinitionCache[settingsKey] = storedSettings;
			}
		}

		/// <summary>
		/// Removes the key from the cache and then deletes the row with that key.
		/// </summary>
		internal static void RemoveStoredReportDefinition(string settingsKey)
		{
			if (!string.IsNullOrWhiteSpace(settingsKey))
			{
				reportDefinitionCache.Remove(settingsKey);
				userStorage.Delete(settingsKey);
			}
		}


		/// <summary>
		/// Drops the definition's stored copies for every account, both from the cache and from the
		/// table, matched by report id.
		/// </summary>
		internal static void RemoveStoredReportDefinition(ReportDefinition definition)
		{
			if (definition != null)
			{
				reportDefinitionCache.TakeAll(item => item.ReportId == definition.RegistrationID);
				userStorage.Delete(new WhereCondition[]
					{
						new FieldWhereCondition("report_id", QueryMatchType.Equals, definition.RegistrationID)
					});
			}
		}

		/// <summary>
		/// Returns null unless grid settings are saved. For example, account "A1", report "R9", no
		/// component and folder "F3" give "A1.R9.-.F3"; with SaveGridSettingsForAnyFolder the key
		/// becomes "A1.R9.-.-".
		/// </summary>
		internal static string GetSettingsKey(Account userAccount, string reportId, string folderId, ReportViewConfiguration configuration)
		{
			string settingsKey = null;
			if (configuration != null && configuration.SaveGridSettings)
			{
				bool useCurrentFolder = !configuration.SaveGridSettingsForAnyFolder;
				settingsKey = GetSettingsKey(userAccount, reportId, configuration.ComponentId ?? "-", useCurrentFolder ? (folderId ?? "-") : "-");
			}
			return settingsKey;
		}
		/// <summary>
		/// Joins the parts with dots and uses "-" for a null component or folder, so keys stay the
		/// same shape.
		/// </summary>
		private static string GetSettingsKey(Account userAccount, string reportId, string componentId, string folderId)
		{
			return $"{userAccount.AccountID}.{reportId}.{componentId ?? "-"}.{folderId ?? "-"}";
		}
		#endregion
	}
}
