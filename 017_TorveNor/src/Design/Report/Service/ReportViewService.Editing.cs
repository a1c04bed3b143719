/*
 * Implements the editing, saving and data-loading operations of the report view service. Every
 * operation starts from a context looked up by id in ReportViewContextStorage. Column and
 * matrix-dimension edits either change the context's ReportDefinition at once or register a
 * ReflectionContextProvider and return its context id. In the second case an AfterEditComplete
 * handler applies the change only when the edit is saved, and it unregisters the provider on every
 * outcome. After a definition changes, cached report output is invalidated. The JSON load variants
 * move rows into JsonRows before serializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Design.Report.DrillDown;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.AOP.Impl;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Data;
using Newtonsoft.Json;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportViewService : AuthenticatedService, IReportViewService
	{
		/// <summary>
		/// Opens an edit session on one column and returns the registered provider's context id. It
		/// returns null when the context, its definition or the column cannot be found. The
		/// column's flags are set before registration so the editor is built with advanced
		/// properties hidden. The userContext argument is not read here.
		/// </summary>
		private static string GetContextIdByEditcolumn(AbstractUserContext userContext, string reportViewContextId, string columnId, bool isHideFieldNameProperty = false)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			ReportDefinition reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return null;

			string contextId = null;

			ReportColumn column = reportDefinition.GetColumnByContextId(columnId);
			if (column != null)
			{
				column.HideAdvancedProperties = true;
				column.IsHideFieldNameProperty = isHideFieldNameProperty;

				ReflectionContextProvider contextProvider = new ReflectionContextProvider(column);
				contextId = ContextProviderRegistration.RegisterContext(contextProvider);

				// Runs once when the editor finishes. The flags are restored and
				// IsAdjustedColumnProperties is set on every outcome, including a cancelled edit.
				contextProvider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
					{
						column.HideAdvancedProperties = false;
						column.IsAdjustedColumnProperties = true;
						column.IsHideFieldNameProperty = false;

						if (args.Result == EditCompleteType.Saved)
						{
							ValidationIssue[] issues = sender.GetInvalidReasons();
							// Changes are applied only for a saved edit with no Fatal issue; a
							// null issue array counts as valid.
							if (issues == null || issues.All(issue => issue.Level != BreakLevel.Fatal))
							{
								ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
								// Columns is emptied before RefreshColumns, so the list is filled
								// from the definition's current columns starting from nothing.
								context.Configuration.Columns = new ReportColumnInfo[0];
								context.Configuration.RefreshColumns(reportDefinition.Columns);

								// Keeps Sorts in step with the column's SortingOrder. For example,
								// a column named Amount set to Descending and not yet in Sorts is
								// appended at the end; if its order is set to anything else while
								// it is listed, its name is removed.
								List<string> sorts = context.Configuration.Sorts.ToList();
								if (column.SortingOrder == SortOrder.Ascending || column.SortingOrder == SortOrder.Descending)
								{
									if (!sorts.Any(t => t.Equals(column.FieldData.Name)))
										sorts.Add(column.FieldData.Name);
								}
								else if (sorts.Any(t => t.Equals(column.FieldData.Name)))
								{
									sorts.Remove(column.FieldData.Name);
								}
								context.Configuration.Sorts = sorts.ToArray();
							}
						}

						// Unregistering runs for saved and cancelled edits alike, so the provider
						// does not stay registered after the session.
						ContextProviderRegistration.UnregisterProvider(sender.ContextID);
					};
			}

			return contextId;
		}

		#region IReportViewService Members

		/// <summary>
		/// Same edit session as AdjustColumnProperties, with the field-name property left visible.
		/// </summary>
		[UserCheck]
		public string EditColumn(AbstractUserContext userContext, string reportViewContextId, string columnId)
		{
			return GetContextIdByEditcolumn(userContext, reportViewContextId, columnId);
		}

		[UserCheck]
		public string AdjustColumnProperties(AbstractUserContext userContext, string reportViewContextId, string columnId, bool isHideFieldNameProperty = false)
		{
			return GetContextIdByEditcolumn(userContext, reportViewContextId, columnId, isHideFieldNameProperty);
		}

		/// <summary>
		/// Removes the column from the definition and rebuilds the configuration's columns. It does
		/// nothing when the context, definition or column is missing.
		/// </summary>
		[UserCheck]
		public void DeleteColumn(AbstractUserContext userContext, string reportViewContextId, string columnId)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return ;

			ReportDefinition reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return ;

			ReportColumn column = reportDefinition.GetColumnByContextId(columnId);
			if (column != null)
			{
				reportDefinition.RemoveColumn(column);
				ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
				context.Configuration.Columns = new ReportColumnInfo[0];
				context.Configuration.RefreshColumns(reportDefinition.Columns);
			}
		}

		[UserCheck]
		public void DeleteColumns(AbstractUserContext userContext, string reportViewContextId, string[] columnIds)
		{
			// Each id goes through DeleteColumn separately, so cache invalidation and the column
			// rebuild repeat per id; unknown ids are skipped.
			foreach (string columnId in columnIds)
				DeleteColumn(userContext, reportViewContextId, columnId);
		}

		/// <summary>
		/// Returns an empty array when the context or definition is missing; otherwise returns the
		/// available fields sorted by DisplayName.
		/// </summary>
		[UserCheck]
		public ReportFieldInfo[] GetFields(AbstractUserContext userContext, string reportViewContextId)
		{
			List<ReportFieldInfo> fields = new List<ReportFieldInfo>();

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return fields.ToArray();

			ReportDefinition reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return fields.ToArray();

			foreach (ReportFieldDataInfo info in reportDefinition.GetAvailableFieldInfos(true))
				fields.Add(new ReportFieldInfo(info));

			return fields.OrderBy(item => item.DisplayName).ToArray();
		}

		/// <summary>
		/// Scans the assembly that declares AbstractDimension for concrete subclasses. It returns a
		/// fresh instance of each one allowed for fullTypeName, sorted by DimensionTypeName.
		/// </summary>
		[UserCheck]
		public AbstractDimension[] GetDimensionsForType(AbstractUserContext userContext, string fullTypeName)
		{
			List<AbstractDimension> dimensions = new List<AbstractDimension>();

			Type[] types = typeof(AbstractDimension).Assembly.GetTypes();
			foreach (Type t in types.Where(t => typeof(AbstractDimension).IsAssignableFrom(t) && !t.IsAbstract))
			{
				bool allowable = false;
				// A type is allowed when fullTypeName is blank or the type has no
				// DimensionTypeRestrictionAttribute. Otherwise one of its attributes must name
				// exactly that full type name.
				if (!string.IsNullOrWhiteSpace(fullTypeName))
				{
					var customAttributes = t.GetCustomAttributes(typeof(DimensionTypeRestrictionAttribute), true);
					if (customAttributes != null && customAttributes.Length > 0)
					{
						foreach (DimensionTypeRestrictionAttribute attr in customAttributes.OfType<DimensionTypeRestrictionAttribute>())
						{
							if (attr.RestrictedType.FullName == fullTypeName)
							{
								allowable = true;
								break;
							}
						}
					}
					else
						allowable = true;
				}
				else
					allowable = true;

				if (allowable)
					dimensions.Add((AbstractDimension)Activator.CreateInstance(t));
			}

			return dimensions.OrderBy(item => item.DimensionTypeName).ToArray();
		}

		[UserCheck]
		public string CreateAndEditMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			ReportDefinition report = context.ReportDefinition;
			if (report == null)
				return null;

			string contextId = null;

			// BuildDimension creates the dimension without attaching it to the matrix; it is
			// attached only in the save handler below.
			AbstractDimension dimension = report.MatrixDefinition.BuildDimension(dimensionType, field, report.GetAvailableFieldInfos(true));
			if (dimension != null)
			{
				// The editor targets the first value to summarize or the first calculated field
				// when one exists. When there is none, it falls back to the dimension itself.
				object editModel = null;
				if (dimension is SummarizedValueDimension)
					editModel = ((SummarizedValueDimension) dimension).ValuesToSummarize.FirstOrDefault();
				else if (dimension is CalculatedDimension)
					editModel = ((CalculatedDimension) dimension).Fields.FirstOrDefault();
				if (editModel == null)
					editModel = dimension;

				ReflectionContextProvider contextProvider = new ReflectionContextProvider(editModel);
				contextId = ContextProviderRegistration.RegisterContext(contextProvider);

				contextProvider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
					{
						if (args.Result == EditCompleteType.Saved)
						{
							// On save, the dimension is appended to the end of the row or column
							// definitions through a new array. On cancel, it is dropped.
							if (isRowDimension)
								report.MatrixDefinition.RowDefinitions = report.MatrixDefinition.RowDefinitions.Concat(new AbstractDimension[]{ dimension }).ToArray();
							else
								report.MatrixDefinition.ColDefinitions = report.MatrixDefinition.ColDefinitions.Concat(new AbstractDimension[]{ dimension }).ToArray();
							ReportMatrixHelper.InvalidateCachedReportOutput(report);
						}

						ContextProviderRegistration.UnregisterProvider(sender.ContextID);
					};
			}

			return contextId;
		}

		[UserCheck]
		public void CreateMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return ;

			ReportDefinition report = context.ReportDefinition;
			if (report == null)
				return ;

			// Unlike CreateAndEditMatrixDimension, the dimension is added at once with no edit
			// session, and the output cache is invalidated.
			if (isRowDimension)
				report.MatrixDefinition.AddRowDimension(dimensionType, field, report.GetAvailableFieldInfos(true));
			else
				report.MatrixDefinition.AddColumnDimension(dimensionType, field, report.GetAvailableFieldInfos(true));

			ReportMatrixHelper.InvalidateCachedReportOutput(report);
		}

		[UserCheck]
		public ReportViewInfo UpdateReportViewContextUserAccess(AbstractUserContext userContext, string reportViewContextId)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			// Access is recomputed for the calling user, and only CanEditReport is returned.
			context.RefreshUserAccess(userContext);

			return new ReportViewInfo()
				{
					CanEditReport = context.CanEditReport
				};
		}

		[UserCheck]
		public void SaveReport(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return ;

			ReportDefinition reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return ;

			// A null configuration skips this step, and the definition is saved as it stands in
			// the context.
			if (configuration != null)
				configuration.ApplyToDefinition(reportDefinition);

			// Filter values are synced into the definition before SaveReport, so they are part of
			// what gets saved.
			context.SyncWithReportFilterValues(reportDefinition);
			reportDefinition.SaveReport();
			// The configuration is rebuilt from the saved definition. Then both the cached
			// definition and the cached output are invalidated.
			context.Configuration = new ReportViewConfiguration(reportDefinition);
			ReportHelper.InvalidateCachedReportDefinition(reportDefinition);
			ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);

			//notify refresh
			ClientEventsService.SendEvent(context.FolderId, new FolderChangedMessage()
				{
					FolderId = context.FolderId
				});
			// The structure-change event is sent only when the portal setting is enabled; the
			// folder event above is always sent.
			if (PortalSettingsService.GetInternalPortalSettings().NotifyReportStructureChange)
				ClientEventsService.SendEvent(ReportDefinitionChangedMessage.ReportContextChangeEventId,
					new ReportDefinitionChangedMessage() { ReportId = context.ReportId, ReportContextId = reportViewContextId });
		}

		/// <summary>
		/// Copies the report under reportName and points the same context at the copy, returning
		/// that context. It returns null if the context, definition or destination folder is
		/// missing, or if the new registration cannot be fetched.
		/// </summary>
		[UserCheck]
		public ReportViewContext SaveReportAs(AbstractUserContext userContext, string reportViewContextId, string reportName, ReportViewConfiguration configuration, bool shared)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			ReportDefinition reportDefinition = context.ReportDefinition;
			if (reportDefinition == null)
				return null;

			ReportViewContext saveResultContext = null;

			Account account = userContext.GetAccount();

			string destFolder = null;
			if (shared)
			{
				// The permission is read under a system user context that stays registered only
				// within this using block.
				using (DisposableUserContext disposableSystemUserContext = UserContextHolder.Register(new SystemUserContext ()))
				{
					destFolder = context.FolderId;
					FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(disposableSystemUserContext, destFolder, account.AccountID);

					// Tests the CanAdd bit in the effective permission. If the bit is clear, the
					// AND gives 0, which differs from CanAdd, so the shared folder is dropped in
					// favour of the home folder.
					if ((int)FolderPermission.CanAdd != ((int)FolderPermission.CanAdd & ((int)folderPermission)))
					{ destFolder = null; }
				}
			}

			if (destFolder == null)
			{
				destFolder = account.HomeFolderID;
			}

			if (destFolder != null)
			{
				ORM<ElementRegistration> reg = new ORM<ElementRegistration>();
				ElementRegistration sourceRegistration = reg.Fetch(reportDefinition.RegistrationID);

				// The copy is created in storage first and then fetched back by its new id so its
				// data can be overwritten.
				string reportId = ConfigurationStorageService.Instance.CreateReportCopy(userContext, reportDefinition.RegistrationID, reportName, destFolder);
				ElementRegistration newReg = reg.Fetch(reportId);
				if (newReg != null)
				{
					// The stored data is replaced with a serialized clone of the context's
					// in-memory definition, so unsaved edits carry into the copy.
					ReportDefinition newReportDefinition = context.CloneReportDefinition();
					newReg.SetData(ObjectGraphSerializer.Serialize(newReportDefinition));
					// Only copies placed in the home folder record their source report and source
					// folder in ExtensionData.
					if (destFolder == account.HomeFolderID)
						newReg.ExtensionData = new ReportLocationExtensionData()
							{ SourceReportId = context.ReportId, SourceFolderId = sourceRegistration.EntityFolderID };
					reg.Store(newReg);

					// The existing context is changed in place, and the returned value is that
					// same object.
					context.FolderId = destFolder;
					context.ReportId = reportId;
					context.ReportName = reportName;

					saveResultContext = context;

					ClientEventsService.SendEvent(destFolder, new FolderChangedMessage()
						{
							FolderId = destFolder
						});
					if (PortalSettingsService.GetInternalPortalSettings().NotifyReportStructureChange)
						ClientEventsService.SendEvent(ReportDefinitionChangedMessage.ReportContextChangeEventId,
							new ReportDefinitionChangedMessage() { ReportId = saveResultContext.ReportId, ReportContextId = reportViewContextId });
				}
			}
			

			return saveResultContext;
		}

		[UserCheck]
		public void DiscardChanges(AbstractUserContext userContext, string reportViewContextId)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if(context == null)
				return ;

			DiscardRuntimeChanges(userContext, context);
		}

		[UserCheck]
		public void DiscardDrillDownChanges(AbstractUserContext userContext, string reportViewContextId)
		{
			// Resets the drill-down's context at index 0, then discards changes on the source
			// report context it came from. It does nothing when no drill-down data exists for the
			// id.
			BaseDrillDownInfo drillDownInfo = ReportDrillDownData.GetByContextId(reportViewContextId);
			if (drillDownInfo != null)
			{
				ReportViewContext context = drillDownInfo.GetReportViewContext(0);
				DiscardRuntimeChanges(userContext, context);

				DiscardChanges(userContext, drillDownInfo.SourceReportContextId);
			}
		}

		/// <summary>
		/// Replaces the context's definition with one reloaded by LoadReport, passing false,
		/// through context.DiscardChanges.
		/// </summary>
		private void DiscardRuntimeChanges(AbstractUserContext userContext, ReportViewContext context)
		{
			ReportDefinition reportDefinitionInCache = context.ReportDefinition;
			if (reportDefinitionInCache == null)
				return ;

			// Any definition stored under the settings key is removed first. After the discard,
			// the context's new definition is stored again under that same key; a blank key skips
			// both steps.
			string settingsKey = ReportViewContext.GetSettingsKey(userContext.GetAccount(), context.ReportId, context.FolderId, context.Configuration);
			if (!string.IsNullOrWhiteSpace(settingsKey))
				ReportViewContext.RemoveStoredReportDefinition(settingsKey);

			// Output is invalidated for the old cached definition before the context replaces it.
			ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinitionInCache);
			ReportDefinition reportDefinition = ReportHelper.LoadReport(userContext, context.ReportId, false);

			context.DiscardChanges(reportDefinition);

			if (!string.IsNullOrWhiteSpace(settingsKey))
				ReportViewContext.StoreReportDefinition(userContext.GetAccount(), settingsKey, context.ReportDefinition);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext RefreshReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			if (reportViewContextId == null)
				return null;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			if (context.ReportDefinition == null)
				return null;

			// The incoming configuration is merged into the context before the definition is
			// reloaded and checked against it.
			context.MergeConfiguration(configuration);              

            ReportDefinition loadedReportDefinition = ReportHelper.LoadReport(userContext, context.ReportId);
            context.CheckContextConfiguration(loadedReportDefinition);
            // A context with a source context id gets its page's data table fetched and its result
            // built from that table. Any other context is filled by FillReportViewContext.
            if (context.SourceReportContextId != null)
            {
                DataTable dataTable = ReportHelper.GetReportDataTable(context, pageIndex);             
                ReportHelper.BuildReportViewResult(context, pageIndex, textOutputType, true, dataTable, true);
            }
            else
            {
                ReportHelper.FillReportViewContext(context, pageIndex, textOutputType, true);
            }

            return context;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public string RefreshJsonReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			ReportViewContext result = RefreshReportData(userContext, reportViewContextId, configuration, pageIndex, textOutputType);

			// Rows are converted only for Default text output. Rows is then emptied, so each row
			// is serialized once, as a JsonRow, and null values are omitted.
			if (result != null && textOutputType == ReportTextOutputType.Default && result.ReportViewResult != null && result.ReportViewResult.Rows != null)
			{
				foreach (ReportRow row in result.ReportViewResult.Rows)
				{
					result.ReportViewResult.JsonRows.Add(new JsonReportRow(row));
				}

				result.ReportViewResult.Rows = new ReportRow[0];
			}

			return JsonConvert.SerializeObject(result, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewResult LoadReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
		{
			// Unlike RefreshReportData, no configuration is merged and FillReportViewContext
			// receives false as its fourth argument.
			if (reportViewContextId == null)
				return null;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			if (context.ReportDefinition == null)
				return null;

			ReportHelper.FillReportViewContext(context, pageIndex, textOutputType, false);

			return context.ReportViewResult;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public string LoadJsonReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
		{
			// Unlike RefreshJsonReportData, rows are converted for every text output type.
			ReportViewResult result = LoadReportData(userContext, reportViewContextId, pageIndex, textOutputType);

			if (result != null && result.Rows != null)
			{
				foreach (ReportRow row in result.Rows)
				{
					result.JsonRows.Add(new JsonReportRow(row));
				}

				result.Rows = new ReportRow[0];
			}

			return JsonConvert.SerializeObject(result, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext LoadReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
		{
			// Stores the intersection context and keys its data table by the new context's
			// ContextId. The rows are released only after both are stored. It returns null when no
			// context is produced.
			var (result, table) = GetContextAndDataTableForIntersection(userContext, reportViewContextId, pageIndex, textOutputType, intersection, useMatrix);

			if (result == null)
				return null;

			ReportViewContextStorage.Store(result);
			ReportDataTable.AddOrUpdate(result.ContextId, table);
			ReportHelper.ReleaseReportViewResultRows(result.ContextId);
			

			return result;
		}
		#endregion
	}
}
