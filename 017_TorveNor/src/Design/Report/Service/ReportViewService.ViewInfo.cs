/*
 * Exposes report view operations that each look up a stored ReportViewContext by id and then
 * refresh, page, serialize or act on its data. Most of them check that the calling account created
 * the context before changing or reading it. The refresh paths mostly go through
 * UpdateReportViewInfo, which runs these steps in order: merge a client configuration, check it
 * against a freshly loaded definition, fill the result, then release result rows. The JSON
 * variants move each ReportRow into JsonRows before serializing, and the row flow handlers turn
 * one or more grid rows into named values passed as flow input. The matrix functions work on the
 * same context: they hide or show dimensions, read or replace templates, compute the matrix output
 * and then read rows for one of its intersections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Form;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.DrillDown;
using TorveNor.Design.Report.Tiles;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.AOP.Impl;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportViewService : AuthenticatedService, IReportViewService
	{
		[UserCheck]
		[DoNotTranslateDate]
		public string LoadJsonReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId)
		{
			// Each ReportRow is copied into JsonRows and Rows is then emptied, so the serialized
			// payload carries every row once in JSON form. NullValueHandling.Ignore drops null
			// properties, and a null result serializes as the text "null".
			var result = LoadReportRawData(userContext, elementRegistrationId, folderId);
			if (result != null && result.Rows != null)
			{
				foreach (var row in result.Rows)
				{
					result.JsonRows.Add(new JsonReportRow(row));
				}
				result.Rows = new ReportRow[0];
			}
			return JsonConvert.SerializeObject(result, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });		
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext GetReportViewData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
		{
			// Passing a null configuration skips the merge, so the page is rebuilt with the
			// configuration already stored on the context.
			return UpdateReportViewInfo(userContext, reportViewContextId, null, pageIndex, textOutputType);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewConfiguration GetGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
		{
			// The null-conditional access yields null when the context is unknown or has no report
			// definition, because UpdateReportViewInfo returns null in both cases.
			return UpdateReportViewInfo(userContext, reportViewContextId, configuration, pageIndex, ReportTextOutputType.Data)?.Configuration;		
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewConfiguration GetDrillDownGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
		{
			// Goes through the drill-down data registered under this id rather than the main
			// context storage, so it returns null if no drill-down info exists for the id.
			return UpdateDrillDownReportViewInfo(userContext, reportViewContextId, configuration, pageIndex, ReportTextOutputType.Data)?.Configuration;
		}
		
		public void UpdateReportViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
		{
			// Only stores the merged settings and rebuilds nothing; the next UpdateReportViewInfo
			// call for this id applies them. A missing context or a null configuration is ignored
			// silently, and the owner check runs before the merge so another account's context is
			// never changed.
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context != null && configuration != null)
			{
				CheckContextOwner(userContext, context);
				context.MergeConfiguration(configuration);
			}
		}

		[UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext UpdateReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
		{
			var context = ReportViewContextStorage.GetById(reportViewContextId);
			// An unknown id returns null rather than throwing; callers such as
			// GetGridViewConfiguration rely on this.
			if ( context== null)
				return null;

			// The ownership check runs before the definition check, so a context owned by another
			// account throws even if it has no definition.
			if (  context.CreatedByUserID != userContext.GetAccount().AccountID )
			{
				throw new BusinessRuleException("Security Exception. This Report Context was created by a different user");
			}

			if (context.ReportDefinition == null)
				return null;

			// The merge happens before CheckContextConfiguration so the merged settings are the
			// ones checked against the definition loaded next.
			if (configuration != null)
			{
				context.MergeConfiguration(configuration);
			}

            // The definition is loaded again by ReportId rather than taken from
            // context.ReportDefinition; CheckContextConfiguration compares the context against
            // this fresh copy.
            ReportDefinition definition = ReportHelper.LoadReport(userContext, context.ReportId);
			context.CheckContextConfiguration(definition);

			// A context derived from another one (SourceReportContextId set) pages over a cached
			// DataTable stored under this context id. Sort and RowFilter on its DefaultView are
			// rebuilt from the context on every call, so a merged configuration changes which rows
			// appear on the page. A missing table is still passed on as null.
			if (context.SourceReportContextId != null)
			{
				DataTable table = ReportDataTable.GetByContextId(reportViewContextId);
				if (table != null)
				{
					table.DefaultView.Sort = ReportHelper.ApplySortingFromContext(context);
					table.DefaultView.RowFilter = ReportHelper.ApplyFilterFromContext(context);
				}
				ReportHelper.BuildReportViewResult(context, pageIndex, textOutputType, true, table, true);
			}
			else
			{
				// A context with no source context is filled from the report itself for the
				// requested page.
				ReportHelper.FillReportViewContext(context, pageIndex, textOutputType, true);
			}

			// Runs on both branches, after the result for the page has been built.
			ReportHelper.ReleaseReportViewResultRows(reportViewContextId);

			return context;
		}

        [UserCheck]
		[DoNotTranslateDate]
		public ReportViewContext UpdateDrillDownReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType reportTextOutputType)
		{
			// Returns null when nothing is registered under the id or when the registered value is
			// not a BaseDrillDownInfo. The context is taken per page from the drill-down info.
			if (ReportDrillDownData.GetByContextId(reportViewContextId) is BaseDrillDownInfo drillDownInfo)
			{
				ReportViewContext context = drillDownInfo.GetReportViewContext(pageIndex);
				if (context == null)
				{
					return null;
				}
				
				if (context.CreatedByUserID != userContext.GetAccount().AccountID )
				{
					throw new BusinessRuleException("Security Exception. This Report Context was created by a different user");
				}

				if (context.ReportDefinition == null)
				{
					return null;
				}

				if (configuration != null)
				{
					context.MergeConfiguration(configuration);
				}
				ReportDefinition definition = ReportHelper.LoadReport(userContext, context.ReportId);
				context.CheckContextConfiguration(definition);

				// There is no fill step for a drill-down context without a source context, so
				// after the merge and check it comes back with whatever result it already held,
				// and its rows are not released here.
				if (context.SourceReportContextId != null)
				{
					DataTable table = ReportDataTable.GetByContextId(reportViewContextId);
					if (table != null)
					{
						table.DefaultView.Sort = ReportHelper.ApplySortingFromContext(context);
						table.DefaultView.RowFilter = ReportHelper.ApplyFilterFromContext(context);
					}

					ReportHelper.BuildReportViewResult(context, pageIndex, reportTextOutputType, true, table, true);
				}

				return context;
			}

			return null;

		}

		[UserCheck]
		[DoNotTranslateDate]
		public Tile[] UpdateReportViewInfoAndGetTiles(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
		{
			// Refreshes the context at page 0 with Columns output and discards the returned
			// context; GetTiles then reads the same stored context by id.
			UpdateReportViewInfo(userContext, reportViewContextId, configuration, 0, ReportTextOutputType.Columns);
			return GetTiles(userContext, reportViewContextId);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public TextViewResultData UpdateTextViewReultData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
		{
			// Uses Text output for the requested page; the text data is then read from the
			// refreshed context.
			ReportViewContext context = UpdateReportViewInfo(userContext, reportViewContextId, configuration, pageIndex, ReportTextOutputType.Text);
			return ReportHelper.GetTextViewResultData(context);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public void RunSelectedRowFlowHandler(AbstractUserContext userContext, string reportViewContextId, string selectedRowFlowHandler, ReportRow row)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return;

			CheckContextOwner(userContext, context);

			ReportDefinition definition = context.ReportDefinition;

			if (definition == null)
				return;

			List<DataPair> dataPairs = new List<DataPair>();

			// For each definition column that has FieldData, the first client-sent pair whose Name
			// matches FieldData.Name is kept under FilterChangeSourceName, or FieldName when that
			// is null. For example, a pair Amount=12 for a column with FieldName Total and no
			// filter name becomes Total=12. Columns with no matching pair are skipped.
			foreach (ReportColumn column in definition.Columns)
			{
				DataPair pair = row.Data.FirstOrDefault(item => column.FieldData != null && item.Name == column.FieldData.Name);
				if (pair != null)
				{
					dataPairs.Add(new DataPair
				    {
				        Name = column.FilterChangeSourceName ?? column.FieldName,
				        OutputValue = pair.OutputValue
				    });
				}
			}

			List<DataPair> inputPairs = new List<DataPair>();
			// The flow gets exactly two inputs, FolderId and SelectedRow, and it starts even when
			// no pairs matched.
			inputPairs.Add(new DataPair {Name = "FolderId", OutputValue = context.FolderId});
			inputPairs.Add(new DataPair {Name = "SelectedRow", OutputValue = new DynamicDataRow(dataPairs.ToArray())});

			FlowExecutionService.Instance.StartFlowWithData(userContext, selectedRowFlowHandler, inputPairs.ToArray());
		}

        [UserCheck]
        [DoNotTranslateDate]
        public void RunRowFlowHandler(AbstractUserContext userContext, string reportViewContextId, string selectedRowFlowHandler, int rowId)
        {
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return;

            CheckContextOwner(userContext, context);

            ReportDefinition definition = context.ReportDefinition;

            if (definition == null)
                return;

			List<DataPair> dataPairs = new List<DataPair>();

			DataRowView row = null;
			// The row is found on the server from its id. The view index is bounds-checked against
			// DataViewRowCount, and an index of -1 or one past the end leaves row null.
			int rowIndex = context.ReportViewResult.GetViewIndexByRowId(rowId);
			// The table is read for the page stored on the context, not for a page passed in by
			// the caller.
			DataTable dt = ReportHelper.GetReportDataTable(context, context.PageIndex);

			// make sure that that index is valid and select the rows
			if (rowIndex > -1 && rowIndex < context.DataViewRowCount)
			{
				row = dt.DefaultView[rowIndex];
			}

			if(row != null)
			{
				//foreach column
				foreach (DataColumn column in dt.Columns)
				{
					// Naming rule: a column with no matching report column keeps its raw column
					// name. A matching column uses FilterChangeSourceName when
					// SendDataAsFilterChangeSource is set, falling back to Title, and uses Title
					// otherwise.
					String sourceName = column.ColumnName;
					ReportColumn reportColumn = definition.Columns.FirstOrDefault(item => item.FieldData != null && item.FieldData.Name == column.ColumnName);
					if (reportColumn != null)
					{
						if (reportColumn.SendDataAsFilterChangeSource)
						{
							sourceName = reportColumn.FilterChangeSourceName ?? reportColumn.Title;
						}
						else
						{
							sourceName = reportColumn.Title;
						}
					}
					// The value's type is resolved from the full name of the DataColumn's data
					// type.
					DataPair value = definition.BuildDataPairFromObject(row.Row, column.ColumnName, sourceName, TypeUtilities.FindTypeByFullName(column.DataType.FullName));
					dataPairs.Add(value);
				}
			}

			// When the row id does not resolve to a row, no pairs are built and no flow starts.
			if (dataPairs.Count > 0)
			{
				List<DataPair> inputPairs = new List<DataPair>();
				inputPairs.Add(new DataPair { Name = "FolderId", OutputValue = context.FolderId });
				inputPairs.Add(new DataPair { Name = "SelectedRow", OutputValue = new DynamicDataRow(dataPairs.ToArray()) });

				FlowExecutionService.Instance.StartFlowWithData(userContext, selectedRowFlowHandler, inputPairs.ToArray());
			}
        }

        [UserCheck] 
		[DoNotTranslateDate]
		public FlowExecutionStateInstruction RunReportFlowLink(AbstractUserContext userContext, string reportViewContextId, string flowId, int rowId, bool forUI)
        {
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return null;
			CheckContextOwner(userContext, context);
			// PageContextId falls back to an empty string when the context has no configuration.
			string pageContextId = context.Configuration != null ? context.Configuration.PageContextId : string.Empty;

			// An unresolved row id yields an empty DynamicDataRow rather than null, so the flow
			// still starts.
			DynamicDataRow dynamicDataRow = BuildRowFromContextAndRowId(context, rowId);

            DataPair[] inputPairs = new DataPair[]
            {
                new DataPair("FolderId", context.FolderId),
                new DataPair("PageContextId", pageContextId),
                new DataPair("SelectedRow", dynamicDataRow)
            };
            FlowExecutionStateInstruction flowExecutionState = null;
			// Both branches start the flow. Only the forUI path keeps the returned instruction, so
			// callers get null otherwise.
			if (forUI)
			{
				flowExecutionState = FormService.Instance.StartFlowWithFormAndData(userContext, flowId, inputPairs);
			}
			else
			{
				FormService.Instance.StartFlowWithFormAndData(userContext, flowId, inputPairs);
			}
			return flowExecutionState;
		}

		public FlowExecutionStateInstruction RunReportFlowGroupAction(AbstractUserContext userContext, string reportViewContextId, string flowId, int[] rowIds, bool forUI)
		{
			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			CheckContextOwner(userContext, context);

			// Each id is resolved on its own and the order of rowIds is kept; ids that match no
			// row become empty rows. A null rowIds array makes Select throw ArgumentNullException.
			DynamicDataRow[] selectedRows = rowIds.Select((rowId) => BuildRowFromContextAndRowId(context, rowId))
												  .ToArray();

			// Unlike the single-row link, the only input passed is SelectedReportData, with no
			// FolderId or PageContextId.
			DataPair[] inputPairs = new DataPair[] { new DataPair("SelectedReportData", selectedRows) };
			FlowExecutionStateInstruction flowExecutionState = null;
			if (forUI)
			{
				flowExecutionState = FormService.Instance.StartFlowWithFormAndData(userContext, flowId, inputPairs);
			}
			else
			{
				FormService.Instance.StartFlowWithFormAndData(userContext, flowId, inputPairs);
			}
			return flowExecutionState;

		}

		private static void CheckContextOwner(AbstractUserContext userContext, ReportViewContext context)
		{
			// Ownership is the context's CreatedByUserID compared with the current account's
			// AccountID; a mismatch throws BusinessRuleException.
			if (context.CreatedByUserID != userContext.GetAccount().AccountID)
			{
				throw new BusinessRuleException("Security Exception. This Report Context was created by a different user");
			}
		}

		private DynamicDataRow BuildRowFromContextAndRowId(ReportViewContext context, int rowId)
        {
            if (context == null)
                return null;

            // Returns null only for a null context or definition. Otherwise the result is always a
            // DynamicDataRow, which is empty when the id is out of range.
            ReportDefinition definition = context.ReportDefinition;

            if (definition == null)
                return null;

            List<DataPair> dataPairs = new List<DataPair>();

			DataRowView row = null;
			DataTable dt = ReportHelper.GetReportDataTable(context, context.PageIndex);
			int rowIndex = context.ReportViewResult.GetViewIndexByRowId(rowId);
			// make sure that that index is valid and select the rows
			if (rowIndex > -1 && rowIndex < context.DataViewRowCount)
			{
				row = dt.DefaultView[rowIndex];
			}

            if (row != null)
            {
				//foreach column
				foreach (DataColumn column in dt.Columns)
				{
					String sourceName = column.ColumnName;
					ReportColumn reportColumn = definition.Columns.FirstOrDefault(item => item.FieldData != null && item.FieldData.Name == column.ColumnName);
					if (reportColumn != null)
					{
						// Unlike RunRowFlowHandler, a matched column is always named by its Title
						// and the filter-change source settings are not used.
						sourceName = reportColumn.Title;
					}
					DataPair value = definition.BuildDataPairFromObject(row.Row, column.ColumnName, sourceName, TypeUtilities.FindTypeByFullName(column.DataType.FullName));
					dataPairs.Add(value);
				}

            }

            return new DynamicDataRow(dataPairs.ToArray());
        }

        [UserCheck]
        [DoNotTranslateDate]
        public string UpdateJsonReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            // Same JSON conversion as LoadJsonReportRawData, but applied to the context's
            // ReportViewResult; the whole context is serialized, and a null context gives "null".
            ReportViewContext context = UpdateReportViewInfo(userContext, reportViewContextId, configuration, pageIndex, textOutputType);
			if (context != null
				&& context.ReportViewResult != null
				&& context.ReportViewResult.Rows != null)
			{
				foreach (ReportRow row in context.ReportViewResult.Rows)
				{
					context.ReportViewResult.JsonRows.Add(new JsonReportRow(row));
				}
				context.ReportViewResult.Rows = new ReportRow[0];
			}
			return JsonConvert.SerializeObject(context, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

		#region Report Matrix Functions

		[UserCheck]
		[DoNotTranslateDate]
		public void HideMatrixDimensionByName(AbstractUserContext userContext, string reportViewContextId, string dimensionId, string dimensionName, bool isRow)
		{
			// A blank id, a missing context, a missing definition or a report without a matrix
			// definition returns silently before the owner check runs. Only then is the dimension
			// hidden on the context's matrix definition.
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return;

			if (context.ReportDefinition == null)
				return;

			if (!context.ReportDefinition.HasMatrixDefintion)
				return;

			CheckContextOwner(userContext, context);
			context.MatrixDefinition.HideDimension(dimensionId, dimensionName, isRow);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public void ShowMatrixDimensionByName(AbstractUserContext userContext, string reportViewContextId, string dimensionId, string dimensionName, bool isRow)
		{
			// Mirrors HideMatrixDimensionByName with the same early returns, but shows the
			// dimension instead.
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return;

			if (context.ReportDefinition == null)
				return;

			if (!context.ReportDefinition.HasMatrixDefintion)
				return;

			CheckContextOwner(userContext, context);
			context.MatrixDefinition.ShowDimension(dimensionId, dimensionName, isRow);
		}

		[UserCheck]
		[DoNotTranslateDate]
		public TableTemplate LoadTableTemplate(AbstractUserContext userContext, string reportViewContextId, bool isSummaryTemplate)
		{
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return null;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			if (context.ReportDefinition == null)
				return null;

			CheckContextOwner(userContext, context);

			// The flag picks which template to return: the summary template when set, the
			// intersection template otherwise.
			if(!isSummaryTemplate)
				return context.ReportDefinition.IntersectionTemplate;

			return context.ReportDefinition.SummaryTemplate;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public void UpdateTableTemplate(AbstractUserContext userContext, string reportViewContextId, TableTemplate template, bool isSummaryTemplate)
		{
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return;

			if (context.ReportDefinition == null)
				return;

			CheckContextOwner(userContext, context);

			// The template replaces the one on the context's own definition object, in the slot
			// chosen by the flag.
			if (isSummaryTemplate)
			{
				context.ReportDefinition.SummaryTemplate = template;
				return;
			}
				
			context.ReportDefinition.IntersectionTemplate = template;
			
		}

		[UserCheck]
		[DoNotTranslateDate]
		public Output ComputeReportViewInfoMatrix(AbstractUserContext userContext, string reportViewContextId)
		{
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return null;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			if (context.ReportDefinition == null)
				return null;

			CheckContextOwner(userContext, context);
			// After this call context.MatrixOutput holds the newly computed matrix, if one was
			// computed; GetReportViewMatrixIntersectionData depends on that value being set.
			ComputeOutputMatrix(context, null);
			return context.MatrixOutput;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public Output ComputeFilteredReportViewInfoMatrix(AbstractUserContext userContext, string reportViewContextId, string filterText)
		{
			if (string.IsNullOrWhiteSpace(reportViewContextId))
				return null;

			ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
			if (context == null)
				return null;

			if (context.ReportDefinition == null)
				return null;

			CheckContextOwner(userContext, context);
			ComputeOutputMatrix(context, filterText);
			return context.MatrixOutput;
		}

		private static void ComputeOutputMatrix(ReportViewContext context, string filterText)
        {
			// The matrix is recomputed only when SetupReportViewContextData returns non-null.
			// Otherwise MatrixOutput keeps its previous value, which may be null, and callers
			// return it as is.
			if (ReportHelper.SetupReportViewContextData(context) != null)
				context.MatrixOutput = ReportMatrixHelper.ComputeMatrix(context);
        }

        [UserCheck]
		[DoNotTranslateDate]
		public ReportViewResult GetReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
		{
            if (string.IsNullOrWhiteSpace(reportViewContextId))
                return null;

            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return null;
			
            CheckContextOwner(userContext, context);
            // The page 0 table is fetched to confirm data exists. The result starts as an empty
            // ReportViewResult, so a missing matrix output, table or intersection gives an empty
            // result; null comes back only for a blank id or a missing context.
            DataTable table = ReportHelper.GetReportDataTable(context, 0);
            ReportViewResult result = new ReportViewResult();

		    
            if (context.MatrixOutput != null && table != null && intersection != null)
            {
                // The requested intersection is matched against the computed intersection data,
                // and rows are built only for the match.
                var outputIntersection = ReportMatrixHelper.GetIntersectionData(context.MatrixOutput.IntersectionData, intersection);
                result = ReportHelper.BuildReportViewResultForRows(context, outputIntersection);
            }

            return result;
		}

		[UserCheck]
		[DoNotTranslateDate]
		public string GetJsonReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
		{
			// Same JSON conversion as the other JSON entry points; when the id is blank or unknown
			// the inner call returns null, which serializes as "null".
			ReportViewResult result = GetReportViewMatrixIntersectionData(userContext, reportViewContextId, intersection);
            if (result != null
				&& result.Rows != null)
			{
				foreach (ReportRow row in result.Rows)
				{
					result.JsonRows.Add(new JsonReportRow(row));
				}
				result.Rows = new ReportRow[0];
			}
            return JsonConvert.SerializeObject(result, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}
		#endregion
	}
}
