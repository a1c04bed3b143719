/*
 * Serves the report designer from a report definition looked up by context id: it builds
 * design-time view contexts and turns their data into grid results or tiles, lists field
 * descriptions for flow mapping, example URL query parameters, column and filter details, and SQL
 * text. Most lookups return an empty array when no definition is found under the context id, while
 * the query-parameter lookup loads by report id and throws instead. Grid updates write column
 * widths and the width unit into the definition before the grid is rebuilt, so the returned data
 * already reflects them.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportService : AuthenticatedService, IReportService
	{
		#region Designer Data///

		/// <summary>
		/// Design-time context with the row limit as page size; UpdateReportViewContext fills it in
		/// data output mode and returns it paired with the fetched table.
		/// </summary>
		private (ReportViewContext, DataTable) BuildDesignReportViewContext(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows)
		{
			var report = ReportHelper.GetReport(reportContextId);
			var reportViewContext = new ReportViewContext(report, folderId, userContext) { Configuration = { RowsPerPage = limitRows }, DesignTime = true };
			return UpdateReportViewContext(reportViewContext, report, ReportTextOutputType.Data, limitRows);
		}

		/// <summary>
		/// Builds the grid for the designer preview and returns null when no view context can be
		/// built.
		/// </summary>
		public GridViewResultData GetDesignerGridViewResultData(AbstractUserContext userContext, 
			string reportContextId, string folderId, int limitRows,
			DataPair[] sorting, string[] grouping, string[] columnOrder)
		{
			(ReportViewContext reportViewContext, DataTable _) = BuildReportViewContext(userContext, reportContextId, 
				folderId, limitRows, sorting, grouping, columnOrder, outputType: ReportTextOutputType.Data, 
				isDesignView: true, getTotalRowsCount: true);

			if (reportViewContext == null)
				return null;

			GridViewResultData viewData = ReportHelper.GetGridViewResultData(reportViewContext, null, isInDesignMode: true);
			// Paging is fixed at one page and the row count at the requested limit, replacing
			// whatever the helper computed; with limitRows 50 the client sees one page of 50 rows.
			viewData.TotalPages = 1;
			viewData.TotalRowsCount = limitRows;
			return viewData;
		}

		/// <summary>
		/// Changes the cached definition first and then delegates to GetDesignerGridViewResultData,
		/// so the rebuilt grid uses the new widths and unit.
		/// </summary>
		public GridViewResultData UpdateDesignerGridViewResultData(AbstractUserContext userContext, string reportContextId, 
			string folderId, int limitRows, 
			DataPair[] sorting, string[] grouping, string[] columnOrder, bool usePercentageWidthUnit, DataPair[] columnWidth)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (columnWidth != null && columnWidth.Any())
			{
				foreach (var pair in columnWidth)
				{
					UpdateColumnWidth(userContext, reportContextId, pair.Name, Convert.ToDouble(pair.OutputValue));
				}
			}
			
			if (report != null)
			{
				report.UsePercentageForColumnWidth = usePercentageWidthUnit;
			}
			
			return GetDesignerGridViewResultData(userContext, reportContextId, folderId, limitRows, sorting, grouping, columnOrder);
		}

		/// <summary>
		/// Returns the tiles together with the definition's default sort, default group and
		/// stacked-column settings so the designer can restore its column layout.
		/// </summary>
		public DesignTileData GetReportDesignerColumnsViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows)
		{
			(ReportViewContext reportViewContext, DataTable dataTable) = BuildDesignReportViewContext(userContext, reportContextId, folderId, limitRows);

			Tile[] resultData = ReportHelper.GetTiles(reportViewContext, dataTable);
			var report = reportViewContext.ReportDefinition;
			return new DesignTileData(resultData,
				report.DefaultColumnSort,
				report.DefaultColumnGroupName,
                report.StackedColumns);
		}

		public Tile[] GetReportDesignerTilesViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows)
		{
			(ReportViewContext reportViewContext, DataTable dataTable) = BuildDesignReportViewContext(userContext, reportContextId, folderId, limitRows);

			return ReportHelper.GetTiles(reportViewContext, dataTable);
		}
		#endregion

		#region FlowIntegration

		/// <summary>
		/// With no path, returns the root fields; with a path, DataUtilities resolves the nested
		/// descriptions below it in read mode. A null result becomes an empty array, and nested
		/// entries are ordered by SortIndex.
		/// </summary>
		public DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string reportContextId, string path)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			DataDescription[] rootDataDescriptions = new DataDescription[0];
			DataDescription[] result = rootDataDescriptions;
			if (report != null)
			{
				rootDataDescriptions = GetRootDataDescriptions(report);
				result = rootDataDescriptions;
				if (!string.IsNullOrEmpty(path))
				{
					result = (DataUtilities.GetDataDescriptions(rootDataDescriptions.ToArray(), path, DataDescriptionType.Read, false) ?? new DataDescription[0]).OrderBy(item => item.SortIndex).ToArray();
				}
			}
			return result;
		}

		/// <summary>
		/// Names of the report's inline calculated fields, or an empty array when the context id
		/// resolves to no report.
		/// </summary>
		public string[] GetCalculatedDataDescriptions(AbstractUserContext userContext, string reportContextId)
		{
			string[] result = new string[0];
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (report != null)
			{
				result = report.InlineCalcFields.Select((InlineField item) => item.Name).ToArray();				
			}
			return result;
		}


		public string[] GetReportImagesDataDescriptions(AbstractUserContext userContext, string reportContextId)
		{
			string[] result = new string[0];
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (report != null)
			{
				// Keeps only inline fields whose data type name equals the full type name of
				// ReportImageData.
				result = report.InlineCalcFields.Where(item => item.DataTypeName == typeof(ReportImageData).FullName).Select((InlineField item) => item.Name).ToArray();
			}
			return result;
		}

		/// <summary>
		/// One description per available field, sorted by display name, or by name when the display
		/// name is null.
		/// </summary>
		private DataDescription[] GetRootDataDescriptions(ReportDefinition report)
		{
			DataDescription[] result = new DataDescription[0];
			if (report != null)
			{
				List<DataDescription> rootDataDescriptions = new List<DataDescription>();

				var availableFields = report.GetAvailableFields(true);
				foreach (ReportFieldData field in availableFields)
				{
					rootDataDescriptions.Add(new DataDescription(field.DataType, field.Name) { DisplayName = field.DefaultDisplayName });
				}
				result = rootDataDescriptions.OrderBy(item => item.DisplayName ?? item.Name).ToArray();
			}
			return result;
		}
		#endregion

		#region Integration 

		/// <summary>
		/// Each runtime-editable filter that can be driven by the URL contributes its own example
		/// text. When the report selects a row from a parameter named "row", "row=" is appended
		/// with an empty value.
		/// </summary>
		public string[] GetReportExampleQueryParameters(AbstractUserContext userContext, string reportId)
		{
			List<string> ret = new List<string>();
			var report = ReportHelper.LoadReport(userContext, reportId);
			if (report == null)
			{
				throw new LoggedException("report definition not found for id:" + reportId);
			}
			if(report.Filters != null)
			{
				foreach (var filter in report.Filters)
				{
					if (filter.IsRuntimeEditable && filter is IURLAwareReportFilter)
					{
						ret.Add((filter as IURLAwareReportFilter).GetExampleQueryParameters());
					}
				}
			}
			if (report.SelectRowFromParameter && !string.IsNullOrEmpty(report.SelectRowParamterName))
			{
				ret.Add(report.SelectRowParamterName + "=");
			}
			return ret.ToArray();
		}
		#endregion

		#region IReportService Members

		/// <summary>
		/// Editable columns also get an edit context id from ReportHelper so the client can open
		/// the source object.
		/// </summary>
		private ReportColumnInfo[] GetColumns(ReportDefinition report, string reportContextId)
		{
			var retVal = new List<ReportColumnInfo>();
			if (report != null)
			{
				foreach (ReportColumn column in report.Columns)
				{
					var colInfo = new ReportColumnInfo(column);
					if (colInfo.CanEditSourceObject)
						colInfo.ObjectContextID = ReportHelper.GetEditContextForField(reportContextId, colInfo.Id);

					retVal.Add(colInfo);
				}
			}
			return retVal.ToArray();
		}

		/// <summary>
		/// Filters the current user may not edit are skipped. The key is the filter's own ID, else
		/// the key from GetFilterKey, else its registration ID when the report registers it.
		/// </summary>
		private ReportElementInfo[] GetReportFilters(ReportDefinition report, string reportContextId)
		{
			var retVal = new List<ReportElementInfo>();
			if (report != null)
			{
				var filters = report.Filters.OfType<IReportFilter>();
				foreach (var filter in filters)
				{
					if(!ReportHelper.CanUserEditGeneratedReportFilters(UserContextHolder.GetCurrent(), filter))
						continue;

					bool included = report.ReportFilters.Contains(filter);
					string key = string.IsNullOrEmpty(filter.ID) ? GetFilterKey(reportContextId, filter) : filter.ID;
					if(key == null && report.ReportFilters.Contains(filter))
						key = report.ReportFilters.GetFilterID(filter);

					retVal.Add(new ReportElementInfo(filter)
					{
						IsUsed = included,
						ElementRegistrationID = key,
						FilterContextID = ReportHelper.GetEditContextForFilter(reportContextId, report.ReportFilters.GetFilterID(filter))
					});
				}
			}
			return retVal.ToArray();
		}

		/// <summary>
		/// Returns an empty string when the report has no data sources or filters.
		/// </summary>
		private string GetReportSQLText(ReportDefinition report, string reportContextId)
		{
			string result = string.Empty;
			if(report!=null && report.HasDataSourcesOrFilters())
			{
				var sqlStatement = report.GetSqlStatement();
				
				// The custom-source branch is taken when there is no driver, no generated
				// statement, or a custom data source; otherwise the statement is rendered for the
				// report's driver.
				if ((report.DatabaseDriver == null) || (sqlStatement == null) || report.UsesCustomDataSource())
				{
					ICustomReportDataSource[] dataSources = report.GetCustomDataSources();
					if (!ArrayUtilities.IsEmpty(dataSources))
					{
						// Only the first custom source that can produce SQL is used; if none can,
						// the result stays empty.
						ICustomReportDataSource sqlSource = dataSources.Where(s => s is ISQLCustomReportDataSource).FirstOrDefault();
						
						if (sqlSource != null)
						{
							result = ((ISQLCustomReportDataSource)sqlSource).GetSql();
						}
					}
					else
					{
						// result is still empty at this point, so the placeholder text is what
						// gets returned.
						result = string.IsNullOrEmpty(result) ? "No SQL Report - No Statement Available" : result;
					}
				}
				else
				{
					result = sqlStatement.GetSql(report.DatabaseDriver.Driver);
				}
			}
			return result;
		}
		#endregion

		#region Misc Server side functions
        
        /// <summary>
        /// True while the context id still resolves to a report definition.
        /// </summary>
        public bool IsReportDefinitionCacheOwner(AbstractUserContext userContext, string reportContextId)
        {
			return ReportHelper.GetReport(reportContextId) != null;
		}

        /// <summary>
        /// Drops the entry for the view context id if present and returns true whether or not one
        /// was removed.
        /// </summary>
        public bool RemoveReportDefinitionCacheOwner(AbstractUserContext userContext, string reportViewContextId)
        {
	        if (ReportDesignerContextCacheOwnerProvider.formSessionInfoCacheOwner.ContainsKey(reportViewContextId)) {
				ReportDesignerContextCacheOwnerProvider.formSessionInfoCacheOwner.Remove(reportViewContextId);
	        }
			return true;
		}

		#endregion

		#region Entity classes
        public class FolderInfo
		{
		    public FolderInfo() { }
			public string FolderID { get; set; }
            public string FolderName { get; set; }
            
			public string ParentFolderID { get; set; }
			public ReportElementType FolderType { get; set; }
		
            /// <summary>
            /// Identity is the folder ID alone, compared case-insensitively, so "Abc" and "ABC" are
            /// equal and two folders with null IDs are equal as well.
            /// </summary>
            public override bool Equals(object obj)
            {
                FolderInfo other = obj as FolderInfo;
                if (other == null)
                    return false;
                
                return string.Equals(this.FolderID, other.FolderID, StringComparison.OrdinalIgnoreCase);
            }
            
            public override int GetHashCode()
            {
                // Uses the same case-insensitive comparer as Equals so equal folders share a hash;
                // a null ID hashes to 0.
                return FolderID == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(FolderID);
            }
        }
		#endregion
	}
}
