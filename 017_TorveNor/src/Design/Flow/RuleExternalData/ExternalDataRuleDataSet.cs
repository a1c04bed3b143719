/*
 * Turns a rule's external report into row data. Create loads the report named by
 * ExternalDataSourceId and can apply the rule's display search and sort. It matches report columns
 * to the rule's input and output descriptions by title and builds one row of name/value pairs per
 * report row. It caches the set on the rule and hands back a shallow copy. GetClientData takes a
 * page of that data and turns each row into display text per truth-table header step, plus the
 * RESULT values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.RuleExternalData
{
	[DataContract]
	public class ExternalDataRuleDataSet
	{
		#region fields		

		private string ruleId = string.Empty;
		private SyncDictionary<string, object> cachedRuleResults;

		#endregion

		#region methods

		/// <summary>
		/// With no DisplayFilter the view is built as is. Otherwise Search builds it with the
		/// search text, and Sorting then sets the column orders on that view.
		/// </summary>
		private static ReportViewContext ApplyFiltersAndGetReportViewContext(Rule rule, ReportDefinition reportDefinition)
		{
			if (rule.DisplayFilter == null)
			{
				return ReportViewService.BuildReportViewInfo(
						UserContextHolder.GetCurrent(),
						reportDefinition,
						rule.FolderId, null, null, 0, ReportTextOutputType.Default);
			}
			var context = Search(rule, reportDefinition);

			Sorting(rule, context);

			return context;
		}

		private static ReportViewContext Search(Rule rule, ReportDefinition reportDefinition)
		{
			var search = rule.DisplayFilter.TruthTableSearch;		
			ReportViewContext viewContext;

			if (!string.IsNullOrWhiteSpace(search?.SearchText))
			{
				// With a named column, a Contains text filter is added to the definition before
				// the view is built. If no column title matches, that search is dropped entirely.
				if (search.ColumnName != null)
				{
					var column = reportDefinition.Columns.FirstOrDefault(c => c.Title == search.ColumnName);
					if (column != null)
					{
						var textFilter = new TorveNor.Design.Report.Service.FilterFactory.TextFieldFilter(column.FieldData, TorveNor.Design.Report.Service.FilterFactory.StringMatchType.Contains)
						{
							Value = search.SearchText
						};

						reportDefinition.AddFilter(textFilter, false);
					}
				}

				viewContext = ReportViewService.BuildReportViewInfo(
						UserContextHolder.GetCurrent(),
						reportDefinition,
						rule.FolderId, null, null, 0, ReportTextOutputType.Default);
				if (search.ColumnName == null)
				{
					viewContext.Configuration.ResetTextFilter = false;
					viewContext.Configuration.TextFilter = search.SearchText;
				}
			}
			else
			{
				viewContext = ReportViewService.BuildReportViewInfo(
						UserContextHolder.GetCurrent(),
						reportDefinition,
						rule.FolderId, null, null, 0, ReportTextOutputType.Default);
			}
			return viewContext;
		}

		/// <summary>
		/// Each sort whose ColumnName matches a view column title sets that column's order, with
		/// anything but Ascending becoming Descending. It also adds the column's FieldName to
		/// Sorts, in rule order. Unmatched sorts are skipped. Sorts is replaced even when nothing
		/// matched, which leaves it empty.
		/// </summary>
		private static void Sorting(Rule rule, ReportViewContext context)
		{
			TruthTableSort[] sorting = rule.DisplayFilter.TruthTableSort;
			List<string> sortingColumns = new List<string>();

			foreach (var sort in sorting)
			{
				var viewColumn = context.Configuration.Columns.FirstOrDefault(x => sort.ColumnName == x.Title);

				if (viewColumn != null)
				{
					sortingColumns.Add(viewColumn.FieldName);
					viewColumn.SortingOrder = sort.Order == Order.Ascending ? SortOrder.Ascending : SortOrder.Descending;
				}
			}
			context.Configuration.Sorts = sortingColumns.ToArray();
		}

		/// <summary>
		/// Returns null when the rule has no external source. A cached set is reused only if it was
		/// built with the same applyFilter. Otherwise the report is read again and the new set
		/// replaces the cache.
		/// </summary>
		internal static ExternalDataRuleDataSet Create(Rule rule, bool applyFilter = false)
		{
			if (String.IsNullOrEmpty(rule.ExternalDataSourceId))
				return null;

			ExternalDataRuleDataSet retVal = rule.CachedExternalData;

			if (retVal != null && applyFilter == retVal.Filtered)
			{
				return retVal.Clone();
			}

			#region fill report definition

			// Required step fields come first, then the output descriptions, and each row's pairs
			// follow this same order.
			List<DataDescription> inputDataDescriptions = new List<DataDescription>();
			inputDataDescriptions.AddRange(ExternalTruthTableHelper.GetStepsRequiredFields(rule));
			inputDataDescriptions.AddRange(rule.MultipleOutputDataDescriptions);

			int[] columnsIndexes = Enumerable.Repeat(-1, inputDataDescriptions.Count).ToArray();

			ReportViewContext context = null;
			ReportDefinition definition = ReportHelper.LoadReport(UserContextHolder.GetCurrent(), rule.ExternalDataSourceId, rule.FolderId, null);

			if (applyFilter)
			{
				context = ApplyFiltersAndGetReportViewContext(rule, definition);
			}
			else
			{
				context = ReportViewService.BuildReportViewInfo(
						UserContextHolder.GetCurrent(),
						definition,
						rule.FolderId, null, null, 0, ReportTextOutputType.Default);
			}

			// RowsPerPage is cleared before the fill, so no page size from the report
			// configuration applies to the rows read below.
			context.Configuration.RowsPerPage = null;
			ReportHelper.FillReportViewContext(context);

			#endregion

			bool matchesFound = false;
			// Each description takes the first column whose Title equals its DisplayName, compared
			// case-sensitively. Example: descriptions [Age, Region, Result] against columns
			// [Region, Result] give indexes [-1, 0, 1].
			for (int i = 0; i < inputDataDescriptions.Count; i++)
			{
				for (int j = 0; j < context.Configuration.Columns.Length; j++)
				{
					if (string.Equals(inputDataDescriptions[i].DisplayName, context.Configuration.Columns[j].Title))
					{
						matchesFound = true;
						columnsIndexes[i] = j;
						break;
					}
				}
			}

			// No description matched any column, so an empty set is cached for this filter mode
			// and no rows are read.
			if (!matchesFound)
			{
				retVal = new ExternalDataRuleDataSet()
				{
					RuleId = rule.Id,
					Data = new ExternalDataRuleExecutionData[] { },
					Filtered = applyFilter
				};
				rule.CachedExternalData = retVal;

				return retVal.Clone();
			}

			var validationMessages = new List<ValidationIssue>();

			List<ExternalDataRuleExecutionData> dataSet = new List<ExternalDataRuleExecutionData>();

			for (int i = 0; i < context.ReportViewResult.Rows.Length; i++)
			{
				var rowData = new List<DataPair>();

				for (int k = 0; k < inputDataDescriptions.Count; k++)
				{
					// An unmatched description still gets a pair with a null value, so every row
					// holds one pair per description.
					if (columnsIndexes[k] < 0)
					{
						rowData.Add(new DataPair(inputDataDescriptions[k].Name, null));
						continue;
					}
					var outputValue = context.ReportViewResult.Rows[i].Data[columnsIndexes[k]].OutputValue;
					// A list description given a string cell splits it on commas and trims each
					// part. For example, "1, 2,3" becomes ["1","2","3"] before conversion to the
					// native type.
					if (inputDataDescriptions[k].IsList && outputValue?.GetType() == typeof(string))
					{
						try
						{
							var formattedData = RuleImportUtils.ConvertFromStringList(
								((string)outputValue).Split(',').Select(s => s.Trim()).ToArray(),
								inputDataDescriptions[k].GetNativeType());

							rowData.Add(new DataPair(inputDataDescriptions[k].Name, formattedData));
						}
						catch (Exception)
						{

							// A failed conversion leaves this value null and records a Fatal
							// issue, but the row is still kept.
							rowData.Add(new DataPair(inputDataDescriptions[k].Name, null));
							validationMessages.Add(new ValidationIssue(
								rule.ExternalDataSourceId,
								string.Format("The '{0}' column cannot be completely converted to array of {1}", inputDataDescriptions[k].Name, inputDataDescriptions[k].FullTypeName),
								string.Empty,
								BreakLevel.Fatal,
								"ExternalDataSourceId"));
						}
					}
					else
					{
						rowData.Add(new DataPair(inputDataDescriptions[k].Name, outputValue));
					}
				}

				dataSet.Add(new ExternalDataRuleExecutionData()
				{
					Id = i.ToString(),
					RowData = rowData.ToArray()
				});
			}

			// Distinct drops repeated issues by ValidationIssue's own equality, since one bad
			// column can fail on many rows.
			retVal = new ExternalDataRuleDataSet()
			{
				RuleId = rule.Id,
				Data = dataSet.ToArray(),
				Filtered = applyFilter,
				ValidationIssues = validationMessages.Distinct().ToArray()
			};

			// The cache holds this instance with Filtered set. Callers get a Clone carrying
			// RuleId, Data and ValidationIssues, which shares the same Data array.
			rule.CachedExternalData = retVal;

			return retVal.Clone();
		}

		/// <summary>
		/// Builds a display page, calling Create when no externalData is passed. Rows run from
		/// startFrom up to the smaller of DisplayRowsCount and the row total. With 50 rows,
		/// DisplayRowsCount 20 and startFrom 5, rows 5 to 19 come back, while TotalRows stays 50.
		/// </summary>
		internal static ExternalDataRuleDataSet GetClientData(Rule rule, int startFrom = 0, ExternalDataRuleDataSet externalData = null, bool applyFilter = false)
		{
			if (externalData == null)
			{
				externalData = Create(rule, applyFilter);
			}

			int dataSetLength = externalData.Data.Length;
			int rowsCount = rule.DisplayRowsCount;
			if (dataSetLength < rowsCount)
				rowsCount = dataSetLength;

			var retVal = new ExternalDataRuleDataSet()
			{
				RuleId = rule.Id,
				TotalRows = externalData.Data.Length,
				ValidationIssues = externalData.ValidationIssues
			};

			List<RuleStep> headerSteps = TruthTableHelper.GetTruthTableHeaderSteps(rule).ToList();
			// rows and externalData.Data are read with the same index, so each structure row is
			// taken to match the data row at that position.
			List<RuleEditStructureList> rows = ExternalTruthTableHelper.CreateRuleStructure(rule, headerSteps, externalData);

			List<ExternalDataRuleExecutionData> dataSet = new List<ExternalDataRuleExecutionData>();

			for (int i = startFrom; i < rowsCount; i++)
			{
				RuleEditStructureList row = rows[i];

				ExternalDataRuleExecutionData ruleResult = new ExternalDataRuleExecutionData()
				{
					Id = externalData.Data[i].Id
				};

				var columns = row.ColumnData.Where(item => item.ColumnId != "RESULT");
				List<DataPair> rowData = new List<DataPair>();

				foreach (var column in columns)
				{
					RuleStep step = headerSteps.Find(step => step.Id == column.ColumnId);
					// A column with no header step only logs a warning. The null step then passes
					// through the null-conditional calls below, giving null mappings and a null
					// pair name.
					if (step == null)
					{
						ExternalTruthTableHelper.Logger.Warn($"Structure (Id = {column.ColumnId}) is not found in truth table headers");
					}

					ConstantInputMapping[] inputMappings = step?.InputData.Select(input =>
					{
						object value = column.Values?.FirstOrDefault(value => value.Name == input.Name)?.OutputValue;
						return new ConstantInputMapping(input, true) { Value = value };
					}).ToArray();

					string value = RuleUtilities.GetValueDisplayValue(rule, step?.WrappedStep as IRuleStep, inputMappings, step?.IsDisabled == true);
					rowData.Add(new DataPair(step?.GetAnchorAndVerbDisplayInfo(), value));
				}

				var results = row.ColumnData
					.Where(item => item.ColumnId == "RESULT")
					.SelectMany(item => item.Values
					.Select(value => new DataPair(value.Name, CultureHelper.ConvertToDisplayText(value.OutputValue))));

				rowData.AddRange(results);

				ruleResult.RowData = rowData.ToArray();
				dataSet.Add(ruleResult);
			}

			retVal.Data = dataSet.ToArray();

			return retVal;
		}

		#endregion

		#region properties

		private ExternalDataRuleDataSet Clone()
		{
			return new ExternalDataRuleDataSet()
			{
				RuleId = this.ruleId,
				Data = this.Data,
				ValidationIssues = this.ValidationIssues,
			};
		}

		[DataMember]
		public ExternalDataRuleExecutionData[] Data { get; set; }

		[DataMember]
		public string RuleId
		{
			get { return this.ruleId; }
			set { this.ruleId = value; }
		}

		[DataMember]
		public int TotalRows { get; set; }

		/// <summary>
		/// Created on first read under a lock on this instance. The second null check stops two
		/// threads that both saw null from each creating a dictionary.
		/// </summary>
		public SyncDictionary<string, object> CachedRuleResults
		{
			get
			{
				if (cachedRuleResults == null)
				{
					lock (this)
					{
						if (cachedRuleResults == null)
						{
							cachedRuleResults = new SyncDictionary<string, object>();
						}
					}
				}

				return cachedRuleResults;
			}
		}

		public bool Filtered { get; set; }

		public ValidationIssue[] ValidationIssues { get; set; }

		#endregion
	}
}
