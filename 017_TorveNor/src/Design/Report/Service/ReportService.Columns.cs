/*
 * Service operations for editing a report's columns, groupings, sorting, inline calculated fields
 * and charts, each keyed by a report context id. Every method fetches the ReportDefinition with
 * ReportHelper.GetReport and changes it in place. Many of them then invalidate the cached output
 * through ReportMatrixHelper and send a report event with SendReportEvent so listeners see the
 * change. Columns and charts arrive as client context ids, which ReportHelper maps to internal ids
 * before GetColumnById or a chart lookup. Added columns get an edit context id from
 * ReportHelper.GetEditContextForField, which is stored on RemoteContextId and handed back to the
 * caller.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Service.Comunication;
using System.Data;
using System.Reflection;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Utils;
using System.ServiceModel;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.SubcalcFields;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportService : AuthenticatedService, IReportService
	{
		[UserCheck]
		public ReportFieldInfo[] GetColumnsForReport(AbstractUserContext userContext, String reportReportContextID)
		{
			ReportDefinition report = ReportHelper.GetReport(reportReportContextID);
			if(report == null)
			{
				return new ReportFieldInfo[0];
			}
			
			List<ReportFieldInfo> results = new List<ReportFieldInfo>();
			foreach (var rfd in report.GetAvailableFieldInfos(true))
			{
				// A field counts as used when some existing column's FieldData equals it. Without
				// this flag the client could not mark fields that are already on the report.
				bool isUsed = (report.Columns.FirstOrDefault(item => (item.FieldData.Equals(rfd)) )!=null);
				// A field whose default display name is already taken gets its table name
				// appended. For example, with Name from Customer and then Name from Employee, the
				// first stays "Name" and the second becomes "Name [Employee]". A third Name also
				// gets a suffix, because the first entry keeps the plain name. Which entry keeps
				// the plain name depends on the order GetAvailableFieldInfos returns.
				if (results.Any(@field => @field.DisplayName == rfd.DefaultDisplayName))
				{
					results.Add(new ReportFieldInfo(rfd) { IsUsed = isUsed, DisplayName = rfd.DefaultDisplayName + " ["+ rfd.TableName + "]" });
				}
				else
				{
					results.Add(new ReportFieldInfo(rfd) { IsUsed = isUsed });
				}			
			}

			return results.OrderBy(item => item.FieldCategory).ThenBy(item=>item.DisplayName).ToArray();
		}
		
		[UserCheck]
		public ReportFieldInfo[] SearchReportColumn(AbstractUserContext userContext, String reportContextId, String searchCriteria)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if(report == null || string.IsNullOrEmpty(searchCriteria))
			{
				return new ReportFieldInfo[0];
			}

			// Both sides are lowercased, so "cust" matches a field named "CustomerName". The match
			// is on Name, not on the display name shown to the user.
			searchCriteria = searchCriteria.ToLower();
			
			List<ReportFieldInfo> results = new List<ReportFieldInfo>();
			foreach (var rfd in report.GetAvailableFieldInfos(true))
			{
				// Fields with a null Name can never match and are skipped.
				if (rfd.Name != null && rfd.Name.ToLower().Contains(searchCriteria))
				{
					bool isUsed = (report.Columns.FirstOrDefault(item => (item.FieldData.Equals(rfd))) != null);
					if (results.Any(@field => @field.DisplayName == rfd.DefaultDisplayName))
					{
						results.Add(new ReportFieldInfo(rfd) { IsUsed = isUsed, DisplayName = rfd.DefaultDisplayName + " [" + rfd.TableName + "]" });
					}
					else
					{
						results.Add(new ReportFieldInfo(rfd) { IsUsed = isUsed });
					}
				}
			}

			return results.OrderBy(item => item.FieldCategory).ThenBy(item => item.DisplayName).ToArray();
		}


		[UserCheck]
		public InlineField[] GetCalculatedFieldsForReport(AbstractUserContext userContext, String reportContextId)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (report==null)
			{
				return new InlineField[0];
			}

			return report.InlineCalcFields;
		}


		[UserCheck]
		public string AddColumnToReport(AbstractUserContext userContext, String reportContextId, String columnName, String dataSourceName)
		{
			string retVal = null;
			ReportDefinition report =ReportHelper.GetReport(reportContextId);				
			ReportColumn column = report.AddColumn(columnName, dataSourceName);
			if (column != null)
			{
				// The same context id is stored on the column and returned, so later calls can
				// address the column by it.
				retVal = column.RemoteContextId = ReportHelper.GetEditContextForField(reportContextId, column.Id);
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportFieldAdded() { ReportContextId = reportContextId, DataSource = column.DataSource, FieldName = column.FieldData.Name, ColumnContextId = retVal });
			}
			return retVal;					
		}

		[UserCheck]
		public void AddColumnsToReport(AbstractUserContext userContext, String reportContextId, ReportFieldInfo[] fieldInfos)
		{
			ReportColumnInfo[] newListOfFields = AddColumnsToReport(reportContextId, fieldInfos);
			if (newListOfFields != null && newListOfFields.Length>0)
			{
				SendReportEvent(reportContextId, new ReportFieldsAdded() { ReportContextId = reportContextId, Columns = newListOfFields });
			}
		}

		/// <summary>
		/// Adds the columns and returns their infos, each carrying a fresh edit context id. When
		/// AddColumns returns null or an empty list, the result is an empty array and the cache is
		/// left alone.
		/// </summary>
		private ReportColumnInfo[] AddColumnsToReport(String reportContextId, ReportFieldInfo[] fieldInfos)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			List<ReportColumn> addedColumns = report.AddColumns(fieldInfos);
			List<ReportColumnInfo> newListOfFields = new List<ReportColumnInfo>();
			if (addedColumns?.Count > 0)
			{
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				foreach (var column in addedColumns)
				{
					var columnInfo = new ReportColumnInfo(column);
					columnInfo.ObjectContextID = column.RemoteContextId = ReportHelper.GetEditContextForField(reportContextId, column.Id);
					newListOfFields.Add(columnInfo);
				}
			}
			return newListOfFields.ToArray();
		}

		[UserCheck]
		public void UpdateColumnsOnReport(AbstractUserContext userContext, String reportContextId, ReportFieldInfo[] columnsToAdd, string[] columnsToRemove)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);

			var existingList = new List<ReportColumnInfo>();
			if (report.Columns != null)
			{
				foreach (var column in report.Columns)
				{
					if (columnsToRemove.Contains(column.FieldName))
					{
						report.RemoveColumn(column);
						ReportMatrixHelper.InvalidateCachedReportOutput(report);
					}
					else
					{
						// Retained columns reuse the RemoteContextId they already had, so the
						// client's existing ids stay valid.
						existingList.Add(new ReportColumnInfo(column) { ObjectContextID = column.RemoteContextId });
					}
				}
			}
			var addedList = AddColumnsToReport(reportContextId, columnsToAdd);

			SendReportEvent(reportContextId, new ReportColumnsChanged() { ReportContextId = reportContextId, Columns = addedList.Concat(existingList).ToArray() });
		}

		[UserCheck]
		public string AddCalculatedColumnByTypeToReport(AbstractUserContext userContext, string reportContextId, string calcColumnTypeName)
		{
			string retVal = null;
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ReportColumn column = report.AddCalculatedColumnByTypeName(calcColumnTypeName);
			if (column != null)
			{
				if (column.InlineField != null && column.InlineField.ShowEditor())
				{
					column.InlineField.ReportContextId = reportContextId;
					retVal = column.RemoteContextId = ReportHelper.GetEditContextForField(reportContextId, column.Id);
				}
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportFieldAdded() { ReportContextId = reportContextId, FieldName = column.FieldData.Name, ColumnContextId = retVal });
			}
			return retVal;
		}
		
		[UserCheck]
		public void UpdateInlineMergeFieldData(AbstractUserContext userContext, string reportContextId, string columnContextId, string text)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ReportColumn column = null;
			string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
			if (columnId != null)
			{
				column = report.GetColumnById(columnId);
			}
			if (column != null)
			{
				InlineField inlineField = column.InlineField;
				if (inlineField != null && typeof(MergeTextInlineField).IsAssignableFrom(inlineField.GetType()))
				{
					((MergeTextInlineField)inlineField).MergeText = text;
				}
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId});
			}
		}


		[UserCheck]
		public string GetInlineMergeFieldData(AbstractUserContext userContext, string columnContextId)
		{
			ReportDefinition report = null;

			String reportContextId = ReportHelper.GetReportContextId(columnContextId);
			if (reportContextId != null)
			{
				report = ReportHelper.GetReport(reportContextId);
			}

			if (report != null)
			{
				ReportColumn column = null;
				string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
				if (columnId != null)
				{
					column = report.GetColumnById(columnId);
				}

				InlineField inlineField = column?.InlineField;
				if (inlineField != null && typeof(MergeTextInlineField).IsAssignableFrom(inlineField.GetType()))
				{
					return ((MergeTextInlineField)inlineField).MergeText;
				}
			}
			return string.Empty;
		}
		
		[UserCheck]
		public void UpdateColumnTitle(AbstractUserContext userContext, string reportContextId, string columnContextId, string newTitle)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ReportColumn column = null;
			string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
			if (columnId != null)
			{
				column = report.GetColumnById(columnId);
			}
			if (column != null)
			{
				column.Title = newTitle;
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
			}
		}
		
		[UserCheck]
		public void UpdateColumnWidth(AbstractUserContext userContext, String reportContextId, String columnContextId, double width)
		{
			if(columnContextId != null)
			{
				ReportDefinition report = ReportHelper.GetReport(reportContextId);
				string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
				if (columnId != null)
				{
					ReportColumn column = report.GetColumnById(columnId);
					if (column != null)
					{
						column.Width = width;
						// An explicit width turns off responsive sizing for the column, so the
						// width is kept as given.
						column.IsResponsive = false;
					}
				}
			}
		}

		[UserCheck]
		public void UpdateColumnsVisisbleOrder(AbstractUserContext userContext, String reportContextId, String[] columnsContextIDs)
		{
			if (columnsContextIDs == null)
			{
				throw new ArgumentNullException("columnsContextIDs");
			}

			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			List<ReportColumn> columns = new List<ReportColumn>();
			foreach (string colContextID in columnsContextIDs)
			{
				ReportColumn column = null;
				string columnId = ReportHelper.GetFieldIdByContextId(colContextID);
				if (columnId != null)
				{
					column = report.GetColumnById(columnId);
				}
				if (column != null)
				{
					columns.Add(column);
				}
			}
			report.Columns = columns.ToArray();
			
			// The event names the property "ColumnsOrder" so clients know to reorder their
			// columns.
			SendReportEvent(reportContextId, new ReportPropertyChanged() { ReportContextId = reportContextId, PropertyName = "ColumnsOrder" });
		}

		[UserCheck]
		public void UpdateGroupedColumns(AbstractUserContext userContext, string reportContextId, string[] groupedColumns)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			string[] oldGroupings = report.ClientGroupBy;
			report.ClientGroupBy = groupedColumns;
			ReportMatrixHelper.InvalidateCachedReportOutput(report);
			SendReportEvent(reportContextId, new GroupedColumnChanged() { ReportContextId = reportContextId, NewGroupedColumns = groupedColumns, OldGroupedColumns = oldGroupings });
		}


		[UserCheck]
		public void SetColumnSorting(AbstractUserContext userContext, String reportContextId, String columnContextId, SortOrder sortOrder)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ReportColumn column = null;
			string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
			if (columnId != null)
			{
				column = report.GetColumnById(columnId);
			}
			if (column != null)
			{
				column.SortingOrder = sortOrder;
			}
		}
		
		[UserCheck]
		public void SetPrimarySorting(AbstractUserContext userContext, String reportContextId, String columnContextId)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ReportColumn column = null;
			string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
			if (columnId != null)
			{
				column = report.GetColumnById(columnId);
			}

			if (column != null)
			{
				// Sort fields that are also grouping fields keep their sorting. Only columns
				// sorted outside the grouping are reset.
				foreach (string sortField in report.ClientSortBy)
				{
					if (!report.ClientGroupBy.Contains(sortField))
					{
						ReportColumn c = report.GetColumnByField(sortField);
						if (c != null)
						{
							c.ResetSorting();
						}
					}
				}
				report.ClientSortBy = report.ClientGroupBy;
				column.SortingOrder = SortOrder.Ascending;
			}
		}
		
		[UserCheck]
		public string[] GetGroupedColumns(AbstractUserContext userContext, String reportContextId)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			return report.ClientGroupBy;
		}
		
		[UserCheck]
		public void RemoveColumn(AbstractUserContext userContext, String reportContextId, String columnName, String dataSourceName)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (report == null) return;

			ReportColumn column = report.GetColumnByName(columnName);
			if (column != null)
			{
				report.RemoveColumn(column);
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportFieldRemoved() { ReportContextId = reportContextId, DataSource = column.DataSource, FieldName = column.FieldData.Name });
			}
		}
		
		[UserCheck]
		public void RemoveColumnByColumnContextId(AbstractUserContext userContext, String reportContextId, String columnContextId)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);

			ReportColumn column = null;
			string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
			if (columnId != null)
			{
				column = report.GetColumnById(columnId);
			}
			if (column != null)
			{
				report.RemoveColumn(column);
				report.ClientGroupBy.ToList().Remove(column.FieldData.Name);
				ReportMatrixHelper.InvalidateCachedReportOutput(report);
				SendReportEvent(reportContextId, new ReportFieldRemoved() { ReportContextId = reportContextId, DataSource = column.DataSource, FieldName = column.FieldData.Name, FieldContextId = columnContextId });
			}
		}
		
		[UserCheck]
		public void RemoveColumnsByColumnContextId(AbstractUserContext userContext, String reportContextId, String[] columnsContextId)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);

			ReportColumn column = null;
			List<string> fieldsName = new List<string>();
			List<string> fieldsContextId = new List<string>();

			foreach (string columnContextId in columnsContextId)
			{
				ReportColumn current = null;
				string columnId = ReportHelper.GetFieldIdByContextId(columnContextId);
				if (columnId != null)
				{
					current = report.GetColumnById(columnId);
				}
				if (current != null)
				{
					column = current;
					fieldsName.Add(column.FieldData.Name);
					fieldsContextId.Add(columnContextId);
					report.RemoveColumn(column);
					report.ClientGroupBy.ToList().Remove(column.FieldData.Name);
					ReportMatrixHelper.InvalidateCachedReportOutput(report);
				}
			}

			if (fieldsName.Any())
			{
				// DataSource in the event comes from the last column removed. The event is only
				// sent when at least one column was removed, so column is not null at this point.
				SendReportEvent(reportContextId, new ReportFieldsRemoved() { ReportContextId = reportContextId, DataSource = column.DataSource, FieldsName = fieldsName.ToArray(), FieldsContextId = fieldsContextId.ToArray() });
			}
		}
		
		[UserCheck]
		public void AddChart(AbstractUserContext userContext, String reportContextId, String title, ChartType chartType, SubCalcFieldDefinition[] fieldsDefinition, String legendName)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ChartInfo newChart = ChartInfo.BuildChartInfo(chartType);
			newChart.Title = title;
			newChart.LegendName = legendName;
			newChart.FieldsDefinition = fieldsDefinition;
			report.AddChart(newChart);
			SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
		}


		[UserCheck]
		public void RemoveChart(AbstractUserContext userContext, String reportContextId, String chartContextId)
		{
			ReportHelper.GetReport(reportContextId).ClearTree();
			if (string.IsNullOrWhiteSpace(reportContextId) || string.IsNullOrWhiteSpace(chartContextId))
			{
				return;
			}

			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			ChartInfo chart = null;
			String chartId = ReportHelper.GetChartIdByContextId(chartContextId);
			if (chartId != null)
			{
				chart = report.Charts.FirstOrDefault(item => item.Id == chartId);
			}
			if (chart != null)
			{
				report.RemoveChart(chart);
				SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
			}
		}


		[UserCheck]
		public ChartInfo[] GetChartInfo(AbstractUserContext userContext, String reportContextId)
		{
			return ReportHelper.GetReport(reportContextId).Charts;
		}

		
		[UserCheck]
		public String AddAreasChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.Areas);
		}

		[UserCheck]
		public String AddBubblesChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.Bubbles);
		}

		[UserCheck]
		public String AddBarsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.Bars);
		}

		[UserCheck]
		public String AddSimpleBarsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.SimpleBars);
		}

		[UserCheck]
		public String AddMixedBarsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.MixedBars);
		}

		[UserCheck]
		public String AddStackedBarsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.StackedBars);
		}

		[UserCheck]
		public String AddWinLossBarsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.WinLossBars);
		}

		[UserCheck]
		public String AddBulletChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.Bullet);
		}

		[UserCheck]
        public String AddColumnsChart(AbstractUserContext userContext, String reportContextId)
		{
			return AddChartByType(reportContextId, ChartType.Columns);
		}


    }
}
