/*
 * Opens, configures and fills report view contexts, and edits their definitions. Build calls load
 * a report definition and record run statistics. They then merge the caller's configuration, turn
 * on paging where needed, store the context, fill it with rows and release those rows again. Later
 * calls find the stored context by its id to edit columns or runtime filters. These edits go
 * through registered context providers, whose edit-complete handlers unregister them. Favourite
 * handling passes through to FavoritesManager for the Report reference type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.AOP.Impl;

namespace TorveNor.Design.Report.Service
{
	[AutoRegisterService("ReportViewService", typeof(IReportViewService))]
	[RegisterUser]
	[LogBeforeMethod, LogAfterMethod]
	[RecordReplay]
	[HoldEvents]
	public partial class ReportViewService : AuthenticatedService, IReportViewService
	{

		#region Properties

		public static IReportViewService Instance
		{
			get
			{
				// ServicesHolder is given a factory that builds a new ReportViewService, for use
				// when it has to create the service.
				return ServicesHolder.GetService<IReportViewService>(() => new ReportViewService());
			}
		}

		#endregion

		[UserCheck]
		public ReportInfo[] GetMyFavouriteReports(AbstractUserContext userContext)
		{
			return ReportHelper.GetMyFavouriteReports(userContext);
		}

		[UserCheck]
		public bool IsReportFavorite(AbstractUserContext userContext, string reportRegistrationID)
		{
			// The user context is not used; the check relies on the static overload and so on
			// FavoritesManager alone.
			return IsReportFavorite(reportRegistrationID);
		}

		public static bool IsReportFavorite(string reportRegistrationID)
		{
			return FavoritesManager.IsFavorite(FavoriteReferenceType.Report, reportRegistrationID);
		}

		[UserCheck]
		public void AddReportToFavorites(AbstractUserContext userContext, string reportRegistrationID)
		{
			// Only null is rejected; an empty registration id passes through to FavoritesManager.
			if (reportRegistrationID == null)
				throw new ArgumentNullException("reportRegistrationID");

			var accountId = userContext.GetAccount().AccountID;

			// The favourite is saved as a personal favourite for the Report reference type, with
			// null as its third argument.
			FavoritesManager.SaveAsPersonalFavorite(FavoriteReferenceType.Report, reportRegistrationID, null);
		}

		[UserCheck]
		public void RemoveReportFromFavorites(AbstractUserContext userContext, string reportRegistrationID)
		{
			if (reportRegistrationID == null)
				throw new ArgumentNullException("reportRegistrationID");

			FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Report, reportRegistrationID);
		}

		public static ReportViewContext GetReportViewContextByContextId(string contextId)
		{
			return ReportViewContextStorage.GetById(contextId);
		}

		public ReportViewContext GetReportViewContextById(AbstractUserContext userContext, string reportViewContextId)
		{
			return GetReportViewContextByContextId(reportViewContextId);
		}

		public ReportDefinition GetReportDefinitionByContextId(string reportViewContextId)
		{
			// Gives null when no stored context matches the id, rather than throwing.
			ReportDefinition definition = null;
			var viewContext = ReportViewContextStorage.GetById(reportViewContextId);
			if (viewContext != null)
				definition = viewContext.ReportDefinition;
			return definition;
		}

		/// <summary>
		/// Fill the context exclusively with values from the query string.
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="reportViewContextId"></param>
		/// <param name="queryString"></param>
		public void ProcessQueryStringForReportContext(AbstractUserContext userContext, string reportViewContextId, string queryString)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			// Unlike the lookups above, a missing context here throws a LoggedException instead of
			// returning null.
			if (context == null)
				throw new LoggedException("Cannot find context " + reportViewContextId);
			context.SetQueryString(queryString);
		}

		[UserCheck]
		public ReportViewInfo GetReportViewInfo(AbstractUserContext userContext, string elementRegistrationId)
		{
			ReportDefinition reportDefinition = ReportHelper.LoadReport(userContext, elementRegistrationId);
			// A report that ReportHelper cannot load gives null instead of an empty
			// ReportViewInfo.
			if (reportDefinition == null)
				return null;
			return new ReportViewInfo(reportDefinition);
		}

		public static ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, ReportDefinition reportDefinition, string folderId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			if (reportDefinition == null)
				return null;
			// Checked before any statistics are recorded, so a report with an invalid data source
			// is not counted as run.
			ReportHelper.CheckForInvalidDataSource(reportDefinition);
			
			// The summary setting only bumps a shared counter, while the ReportRun setting queues
			// a full statistic record; either one, both or neither may apply.
			if (ClientStatisticsSettings.Instance.ReportRunSummary)
				RecordStatThreadJob.ReportRunSummary++;

			if (ClientStatisticsSettings.Instance.ReportRun)
			{
				var rootUserContext = UserContextHolder.GetRootUserContext();
				ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
					new ClientStatistic()
					{
						ActionName = "Run Report",
						DateTime = DateUtilities.Now(),
						ApplicationName = reportDefinition.ReportName,
						EmailAddress = UserContextHolder.GetRootUserContext() == null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
						SectionName = "Reports",
						SessionId = rootUserContext?.SessionId,
						UserId = rootUserContext?.GetAccount()?.AccountID,
						SubSectionName = reportDefinition.ReportName,
					});
			}

			// Creates a plain context and hands it to the overload that takes a context, which
			// does the configuring, storing and filling.
			ReportViewContext context = new ReportViewContext(reportDefinition, folderId, userContext);

			return BuildReportViewInfo(userContext, context, reportDefinition, folderId, snapshotName, configuration, pageIndex, textOutputType);
		}

		public static ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, ReportViewContext context, ReportDefinition reportDefinition, string folderId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			// A null context gives null, and nothing is stored or filled.
			if (context == null)
				return null;

			if (configuration != null)
				context.MergeConfiguration(configuration);

			// The definition is loaded again by the context's ReportId so that the context
			// configuration is checked against it.
			ReportDefinition reportDef = ReportHelper.LoadReport(userContext, context.ReportId);
			context.CheckContextConfiguration(reportDef);
			context.IsFavorite = IsReportFavorite(reportDefinition.RegistrationID);
			// The snapshot name only replaces the report name when the definition has snapshots
			// enabled; otherwise it is ignored.
			if (!string.IsNullOrEmpty(snapshotName) && reportDefinition.EnableSnapshot)
			{
				context.ReportName = snapshotName;
				context.IsSnapshot = true;
			}
			
			// Auto paging: when paging is off and RowsPerPage is unset but MaxReportRows is set,
			// say to 500, then RowsPerPage becomes 500 and HasPaging and AutoPaging become true.
			// If neither value is set, paging stays off.
			if (!context.HasPaging)
			{
				if (!context.Configuration.RowsPerPage.HasValue)
				{
					if (context.Configuration.MaxReportRows.HasValue)
					{
						context.HasPaging = true;
						context.Configuration.RowsPerPage = context.Configuration.MaxReportRows;
						context.AutoPaging = true;
					}
				}
			}
			
			// The context is stored before it is filled. The definition gets the stored context's
			// id first, so FillReportViewContext runs on a registered context.
			ReportViewContextStorage.Store(context);
			context.ReportDefinition.ReportContextId = context.ContextId;
			ReportHelper.FillReportViewContext(context, pageIndex, textOutputType, true);
			if (configuration != null)
			{
				ReportDateRange drange = null;
				// Takes the DateRange of the first DateRangeFilter, or null if there is none. The
				// client is still sent the event so it can clear its range.
				if (context.Filters?.Any(s => s is DateRangeFilter) == true)
					drange = (context.Filters?.FirstOrDefault(s => s is DateRangeFilter) as DateRangeFilter)?.DateRange;

				// The event name is built from the page context id and carries the component id
				// with the range; it is only sent when a configuration was supplied.
				ClientEventsService.SendEvent("DateRange_" + configuration.PageContextId,
					new DataPair(configuration.ComponentId, drange));
			}

			// Free BeanList or ORMReportResult computed in FillReportViewContext
			ReportHelper.ReleaseReportViewResultRows(context.ContextId);

			// Return the context.
			return context;
		}

		private static ReportDefinition GetReportDefinitionByReportId(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, ReportViewConfiguration configuration)
		{
			// The old context is removed before the new definition loads, so it is gone even when
			// this method then returns null.
			ReportViewContextStorage.Remove(oldContextId, true);

			// Unlike the definition-based overload, this load takes the folder and configuration
			// into account.
			ReportDefinition definition = ReportHelper.LoadReport(userContext, elementRegistrationId, folderId, configuration);
			if (definition == null)
				return null;

			ReportHelper.CheckForInvalidDataSource(definition);

			if (ClientStatisticsSettings.Instance.ReportRunSummary)
				RecordStatThreadJob.ReportRunSummary++;

			if (ClientStatisticsSettings.Instance.ReportRun)
			{
				var rootUserContext = UserContextHolder.GetRootUserContext();
				ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
					new ClientStatistic()
					{
						ActionName = "Run Report",
						DateTime = DateUtilities.Now(),
						ApplicationName = definition.ReportName,
						EmailAddress = UserContextHolder.GetRootUserContext() == null ? null :
							UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
						SectionName = "Reports",
						SessionId = rootUserContext?.SessionId,
						UserId = rootUserContext?.GetAccount()?.AccountID,
						SubSectionName = definition.ReportName,
					});
			}
			return definition;
		}

		/// <summary>
		/// Build a report based on a reportElementId. The context Id is based on that session id.		
		/// </summary>
		public ReportViewContext BuildFormSessionBasedReportViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType type, string formSessionId)
		{
			// Same as the plain build path, except that the context is a
			// FormSessionBasedReportViewContext tied to the given form session id.
			ReportDefinition definition = GetReportDefinitionByReportId(userContext, elementRegistrationId, folderId, oldContextId,
				configuration);
			if (definition == null)
				return null;

			var formContext = new FormSessionBasedReportViewContext(definition, folderId, userContext, formSessionId);
			var info = BuildReportViewInfo(userContext, formContext, definition, folderId, snapshotName, configuration, pageIndex, type);
			// BuildReportViewInfo has already released these rows; this call runs the release
			// again for the returned context id.
			ReportHelper.ReleaseReportViewResultRows(info.ContextId);
			return info;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			ReportDefinition definition = GetReportDefinitionByReportId(userContext, elementRegistrationId, folderId, oldContextId,
				configuration);
			if (definition == null)
				return null;
			// Gets here only when the definition loaded; the old context has already been removed
			// by GetReportDefinitionByReportId.
			ReportViewContext context = new ReportViewContext(definition, folderId, userContext);
			var info = BuildReportViewInfo(userContext, context, definition, folderId, snapshotName, configuration, pageIndex, textOutputType);
			ReportHelper.ReleaseReportViewResultRows(info.ContextId);
			return info;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public string BuildJsonReportViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			ReportViewContext context = BuildReportViewInfo(userContext, elementRegistrationId, folderId, oldContextId, snapshotName, configuration, pageIndex, textOutputType);
			// A null context, result or row array skips the conversion, and the context, possibly
			// null, is serialized as it is.
			if (context != null && context.ReportViewResult != null && context.ReportViewResult.Rows != null)
			{
				foreach (ReportRow row in context.ReportViewResult.Rows)
				{
					// Each row is wrapped as a JsonReportRow and added to the existing JsonRows
					// list.
					context.ReportViewResult.JsonRows.Add(new JsonReportRow(row));
				}
				// Rows is set to an empty array, not null, so the converted rows are sent once as
				// JsonRows and Rows serializes as an empty list.
				context.ReportViewResult.Rows = new ReportRow[] { };
			}
			// Null-valued properties are left out of the JSON entirely.
			return JsonConvert.SerializeObject(context, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext BuildMatrixViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration)
		{
			// load the view, create the context and register it
			ReportDefinition reportDefinition = ReportHelper.LoadReport(userContext, elementRegistrationId);
			if (reportDefinition == null)
				return null;
			// Unlike the other build paths, the old context is released only after the new
			// definition has loaded.
			ReleaseReportContext(userContext, oldContextId);
			ReportViewContext context = new ReportViewContext(reportDefinition, folderId, userContext);

			context.MergeConfiguration(configuration);
			var reportDef = ReportHelper.LoadReport(userContext, context.ReportId);
			context.CheckContextConfiguration(reportDef);
			context.IsFavorite = IsReportFavorite(userContext, elementRegistrationId);
			if (!string.IsNullOrEmpty(snapshotName) && reportDefinition.EnableSnapshot)
			{
				context.ReportName = snapshotName;
				context.IsSnapshot = true;
			}

			// The matrix output is computed before the context is stored, the reverse of the order
			// used in BuildReportViewInfo.
			ComputeOutputMatrix(context, null);

			ReportViewContextStorage.Store(context);

			// Free BeanList or ORMReportResult computed in ComputeOutputMatrix
			ReportHelper.ReleaseReportViewResultRows(context.ContextId);

			return context;
		}

		[UserCheck]
		public string BuildReportColumnRuntimeEditContext(
			AbstractUserContext userContext,
			string reportViewContextId,
			string columnId)
		{
			var context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			// Columns are matched by Id; an unknown column id gives null, as does an unknown
			// context.
			var column = context.ReportDefinition.Columns.FirstOrDefault(t => t.Id == columnId);
			if (column == null)
				return null;

			// Keeps the runtime-editable filters whose field name equals the column's. Filters
			// that are not GenericFieldFilter give a null name, so they match only a column whose
			// field name is null.
			var filters = context.RuntimeEditable
				.Where(t => (t as GenericFieldFilter)?.Field.FieldName == column.FieldData.FieldName)
				?.ToArray();

			// Gives an empty string rather than null when none of the matched filters exposes
			// editable properties.
			return BuildAndGetRuntimeEditContextId(filters);
		}

		[UserCheck]
		public string BuildRuntimeEditContext(AbstractUserContext userContext,
				string reportViewContextId)
		{
			var context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			return BuildAndGetRuntimeEditContextId(context.RuntimeEditable);
		}
		
		[UserCheck]
		public RuntimeFilterInfo[] GetRuntimeFilterDataByColumn(AbstractUserContext userContext,
			string reportViewContextId, string columnId)
		{
			var context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;
			var column = context.ReportDefinition.Columns.FirstOrDefault(t => t.Id == columnId);
			if (column == null)
				return null;
			// A missing context or column gives null, but a column with no runtime filter data
			// gives an empty array.
			return ReportHelper.GetRuntimeFilterDataByColumn(context, column) ?? new RuntimeFilterInfo[0];
		}
		private ReportFiltersContextProvider GetReportFiltersContextProvider(IReportFilter[] filters)
		{
			var groupContextProvider = new ReportFiltersContextProvider();
			// A null filter array is treated as empty, which gives a provider group with no
			// providers.
			foreach (IReportFilter filter in filters ?? new IReportFilter[0])
			{
				// ReportFilterBase filters with ShowRuntimeEditableProperty turned off are
				// skipped; any other IReportFilter implementation is always included.
				if(filter is ReportFilterBase && !((ReportFilterBase)filter).ShowRuntimeEditableProperty)
					continue;
				// Filters without a Name are keyed by ToString(). Two filters with the same key
				// overwrite each other's cached accessor keys.
				string filterName = filter.Name ?? filter.ToString();
				filtersAccessorsCache[filterName] = ReportHelper.GetFilterAccessorKeys(filter);
				// the internal IEnumerable<Object> ListOfFilters will not be included in this cache, however the actual filters will be present
				overrideDisplayLabelAccessorsCache[filter.ToString()] =
					ReportHelper.GetOverrideDisplayLabelAccessorKeys(filter);
				ReflectionContextProvider reflectionContextProvider =
					new ReflectionContextProvider(filter);
				// Each filter is wrapped in a reflection provider, filtered to
				// ReportHelper.FilterProperties, and added to the group.
				FilteredContextProvider filterProvider =
					new FilteredContextProvider(ReportHelper.FilterProperties, reflectionContextProvider, false);
				groupContextProvider.AddProvider(filterProvider);
			}
			return groupContextProvider;
		}

		private string BuildAndGetRuntimeEditContextId(IReportFilter[] filters)
		{
			var contextId = string.Empty;
			var groupContextProvider = GetReportFiltersContextProvider(filters);
			// Nothing is registered when the group exposes no filter properties, and the empty
			// string is returned as the id.
			if (groupContextProvider?.FilterProperties?.Any() == true)
			{
				contextId = ContextProviderRegistration.RegisterContext(groupContextProvider);

				// Attached after registration; whatever the edit result, completing the edit
				// unregisters the provider by its context id.
				groupContextProvider.AfterEditComplete +=

			   delegate (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
			   {
				   ContextProviderRegistration.UnregisterProvider(sender.ContextID);
			   };
			}

			return contextId;
		}

		[UserCheck]
		public string AddColumn(AbstractUserContext userContext, string reportViewContextId, string columInfo, bool isCalculated)
		{
			var context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;
			var reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return null;

			string contextId = null;

			// columInfo is read as a calculated-column type name when isCalculated is set, and as
			// a plain column identifier otherwise.
			ReportColumn newColumn = isCalculated ? reportDefinition.AddCalculatedColumnByTypeName(columInfo)
				: reportDefinition.AddColumn(columInfo);

			// When no column is created, nothing is registered and null is returned.
			if (newColumn != null)
			{
				// Set before the provider is built so the editor hides advanced properties for the
				// new column.
				newColumn.HideAdvancedProperties = true;

				ReflectionContextProvider reflectionContextProvider =
					new ReflectionContextProvider(newColumn);
				contextId = ContextProviderRegistration.RegisterContext(reflectionContextProvider);

				// The handler keeps hold of this definition, context and column. A save with no
				// Fatal issue invalidates cached output and refreshes the configured columns. A
				// cancel removes the column. Every outcome unregisters the provider.
				reflectionContextProvider.AfterEditComplete +=
				   delegate (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
				   {
					   if (args.Result == EditCompleteType.Saved)
					   {
						   var invalidReasons = sender.GetInvalidReasons();
						   // A null issue list counts as valid; issues at any level below Fatal do
						   // not block the refresh.
						   var hasValidReasons = invalidReasons == null ||
							   invalidReasons.All(issue => issue.Level != BreakLevel.Fatal);
						   if (hasValidReasons)
						   {
							   ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
							   context.Configuration.RefreshColumns(reportDefinition.Columns);
						   }
					   }
					   else if (args.Result == EditCompleteType.Canceled)
						   reportDefinition.RemoveColumn(newColumn);

					   ContextProviderRegistration.UnregisterProvider(sender.ContextID);
				   };
			}
			return contextId;

		}

		[UserCheck]
		public ReportColumnInfo[] AddColumns(AbstractUserContext userContext, string reportViewContextId, ColumnInfo[] columnsInfo)
		{
			// An empty id throws the same ArgumentNullException as a null one.
			if (string.IsNullOrEmpty(reportViewContextId))
				throw new ArgumentNullException("reportViewContextId");

			// A null or empty column list returns null before any context lookup. Unlike
			// AddColumn, a missing context or definition after that throws.
			if (columnsInfo == null || columnsInfo.Length == 0)
				return null;

			var context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				throw new Exception("Report context not found with the id " + reportViewContextId);

			var reportDefinition = context.ReportDefinition;

			if (reportDefinition == null)
				throw new Exception("Report definition not found for the context with id " + reportViewContextId);

			var newColumns = new List<ReportColumn>();
			foreach (var columnInfo in columnsInfo)
			{
				// Columns the definition cannot create come back null and are skipped without any
				// error.
				ReportColumn newColumn = columnInfo.IsCalculated
					? reportDefinition.AddCalculatedColumnByTypeName(columnInfo.Name)
					: reportDefinition.AddColumn(columnInfo.Name);
				if (newColumn != null)
				{
					newColumns.Add(newColumn);
					newColumn.HideAdvancedProperties = true;
				}
			}
			// The configured columns are refreshed once for the whole batch. No edit context is
			// registered and no cached output is invalidated here, unlike in AddColumn.
			if (newColumns.Count > 0)
			{
				context.Configuration.RefreshColumns(reportDefinition.Columns);
				// Only the ids of the new columns are returned, in the same order as the input
				// entries that produced them.
				var newColumnIds = newColumns.Select(it => new TorveNor.Design.Report.Service.Comunication.ReportColumnInfo() { Id = it.Id })?.ToArray();
				return newColumnIds;
			}
			// Null, not an empty array, when no entry produced a column.
			return null;
		}
	}
}
