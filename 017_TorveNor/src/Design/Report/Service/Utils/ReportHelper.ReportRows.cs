/*
 * Turns rows of a report's DataView into output objects for the client: grid rows carrying cell
 * data, row and cell colors, selection parameters, preview text and a row id key, or text, blurb
 * and default outputs with tiles and group data. Both paths share helpers. BuildEntityActions
 * gathers entity actions from action providers, BuildReportRowId picks a row key from keyed
 * providers, then from actions, then from row data, and RunReportColorRule runs a decision rule or
 * a synchronous flow to get colors or an icon. Each computed key is turned into a numeric row id
 * through the view context, and that id is recorded on the view result together with the view
 * index. Other helpers shift DateTime cells into a chosen time zone, caching time zones and
 * per-field decisions in static dictionaries, and drop rows that do not contain a filter text.
 */
using AngleSharp;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TorveNor.Design.Report.Service.Utils
{
	public static partial class ReportHelper
	{
		/// <summary>
		/// Flattens the child filters of each Or and And custom filter into one list. Other custom
		/// filter kinds add nothing, and an empty input gives an empty list.
		/// </summary>
		private static List<IReportFilter> GetFiltersToExcludeForCustomFiltering(List<ICustomFilter> customFilters)
		{
			List<IReportFilter> filtersToReturn = new List<IReportFilter>();
			foreach (ICustomFilter customFilter in customFilters)
			{
				if (customFilter is OrReportFilter)
				{
					filtersToReturn.AddRange((customFilter as OrReportFilter).Filters);
				}
				else if (customFilter is AndReportFilter)
				{
					filtersToReturn.AddRange((customFilter as AndReportFilter).Filters);
				}
			}

			return filtersToReturn;
		}

		/// <summary>
		/// Builds grid rows for view positions from startIndex up to, but not including, count, so
		/// count acts as an end position clipped to view.Count. Example: with a 50-row view,
		/// startIndex 10 and count 80, count becomes 50 and rows 10 through 49 are built.
		/// </summary>
		internal static ReportRow[] CreateReportRows(ReportViewContext reportViewContext, DataView view, bool exposeActions, int startIndex, int count)
		{
			List<ReportRow> rows = new List<ReportRow>();

			ReportDefinition report = reportViewContext.ReportDefinition;
			if (exposeActions)
			{
				GetActionProviders(report);
			}
			GetKeyedReportProviders(report);

			// A start past the end becomes view.Count, so the loop does not run and an empty array
			// is returned.
			startIndex = startIndex < view.Count ? startIndex : view.Count;
			if (count > view.Count)
			{
				count = view.Count;
			}

			// With no configured columns, no rows are built even when the view holds data.
			if (reportViewContext.Configuration.Columns.Any<ReportColumnInfo>())
			{
				for (int i = startIndex; i < count; i++)
				{
					DataRowView row = view[i];

					rows.Add(GetReportRow<ReportRow>(report, row.Row, i, reportViewContext, exposeActions));
				}
			}

			return rows.ToArray();
		}

		/// <summary>
		/// Steps run in a fixed order. Actions come first because the first action's entity id and
		/// type feed the row color flows. The row key comes last because it may replace the
		/// index-based RowId set here.
		/// </summary>
		internal static T GetReportRow<T>(ReportDefinition report, DataRow row, int index, ReportViewContext reportViewContext, bool exposeActions) where T : ReportRow, new()
		{
			T rowToReturn = new T()
			{
				RowId = index
			};

			// Preview text is produced only when the default summary has merge content.
			bool hasReportPreview = !MergeDataUtility.IsEmpty(report.ReportDefaultSummary);

			//
			// Actions
			//

			IEnumerable<IReportFilterActionProvider> actionProviders = exposeActions ? GetActionProviders(report) : null;
			IEnumerable<IKeyedReport> keyedProviders = GetKeyedReportProviders(report);

			rowToReturn.EntityActions = BuildEntityActions(row, actionProviders);

			// Only the first action supplies the entity id and type. Both are null when no action
			// exists, and the color flows then receive null inputs.
			string entityID = rowToReturn.EntityActions.Length > 0 ? rowToReturn.EntityActions[0].EntityID : null;
			string entityTypename = rowToReturn.EntityActions.Length > 0 ? rowToReturn.EntityActions[0].EntityTypeName : null;

			//
			// Row Coloring
			//

			if (report.UseRowColoring)
			{
				//
				// Run color rules
				//

				IEnumerable<ReportRuleColor> rowColorRules = (report.RowColorRules ?? new ReportRuleColor[0]).Where(
					rule => rule != null &&
						((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) ||
						(rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId))));
				// When there is no configuration, an empty page context id is passed on to the
				// color flows.
				string pageContextId = reportViewContext.Configuration != null ? reportViewContext.Configuration.PageContextId : string.Empty;

				// The first rule that yields colors wins, and the later rules are not run.
				// Example: if rule A returns false and rule B returns true, the row takes B's
				// colors.
				foreach (ReportRuleColor rule in rowColorRules)
				{
					rowToReturn.RowColors = RunReportColorRule(rule, row, entityID, entityTypename, pageContextId);
					if (rowToReturn.RowColors != null)
					{
						break;
					}
				}


				//
				// Run image rules (row only)
				//

				foreach(ReportRuleColor rule in (report.RowColorRules ?? new ReportRuleColor[0]).Where(
					rule => rule !=null &&
						rule.FlowExists &&
						!string.IsNullOrWhiteSpace(rule.IconFlowId)))
				{
					// Icon rules run after the color rules. A result fills RowColors only when no
					// color rule matched. Otherwise it only adds its ImageInfo if none is set yet,
					// and the loop stops once an image is present.
					ReportColors colors = RunReportColorRule(rule, row, entityID, entityTypename, pageContextId);
					if (colors != null && rowToReturn.RowColors == null)
					{
						rowToReturn.RowColors = colors;
					}
					if (colors != null && rowToReturn.RowColors != null && rowToReturn.RowColors.ImageInfo == null)
					{
						rowToReturn.RowColors.ImageInfo = colors.ImageInfo;
					}
					if (rowToReturn.RowColors != null && rowToReturn.RowColors.ImageInfo != null)
					{
						break;
					}
				}
			}

			//
			// Compute the row data
			//

			List<DataPair> rowData = new List<DataPair>();
			// Holds one DataPair per colored column, named by the field name, whose OutputValue is
			// the column's ReportColors.
			List<DataPair> cellData = new List<DataPair>();

			// Displayed data uses the field name as both the source and the output name, and the
			// value type is resolved from the column's full type name.
			foreach (ReportColumnInfo col in reportViewContext.Configuration.Columns)
			{
				//
				// Compute normal row data
				//
				rowData.Add(report.BuildDataPairFromObject(row, col.FieldName, col.FieldName, TypeUtilities.FindTypeByFullName(col.FullTypeName, true), true));

				// Cell rules run without entity id, entity type or page context, so the flows
				// receive null for those inputs.
				if (col.ReportColumn != null && col.ReportColumn.UseRowColoring)
				{
					//
					// Compute normal cell colors
					//

					foreach (ReportRuleColor rule in (col.ReportColumn.ColorRules ?? new ReportRuleColor[0]).Where(
						rule => rule != null &&
							((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) ||
							(rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId)))))
					{
						ReportColors rules = RunReportColorRule(rule, row);
						if (rules != null)
						{
							cellData.Add(new DataPair()
							{
								Name = col.FieldName,
								OutputValue = rules
							});
							break;
						}
					}

					foreach (ReportRuleColor rule in (col.ReportColumn.ColorRules ?? new ReportRuleColor[0]).Where(
						rule => rule != null &&
							rule.FlowExists &&
							!string.IsNullOrWhiteSpace(rule.IconFlowId)))
					{

						// Looks up the color entry the first loop may have added for this column.
						// If one exists, each icon rule can only fill in its missing ImageInfo,
						// and the loop continues until an image is set. If none exists, the first
						// icon rule's result is added as the column's entry, even when it is null,
						// and the loop ends.
						ReportColors existingRulesForCell = cellData.FirstOrDefault(t => t.Name == col.FieldName)?.OutputValue as ReportColors;
						ReportColors newReportColors = RunReportColorRule(rule, row);
						if (existingRulesForCell != null)
						{
							if (newReportColors != null && existingRulesForCell == null)
							{
								existingRulesForCell = newReportColors;
							}
							if (newReportColors != null && existingRulesForCell != null && existingRulesForCell.ImageInfo == null)
							{
								existingRulesForCell.ImageInfo = newReportColors.ImageInfo;
							}
							if (existingRulesForCell != null && existingRulesForCell.ImageInfo != null)
							{
								break;
							}
							continue;
						}

						cellData.Add(new DataPair()
						{
							Name = col.FieldName,
							OutputValue = newReportColors
						});
						break;
					}
				}
			}

			//
			// Compute Selection Parameters
			//

			List<DataPair> selectionParameters = new List<DataPair>();

			// Selection parameters come from every report column flagged
			// SendDataAsFilterChangeSource, not only the configured ones. Each is named by
			// FilterChangeSourceName, falling back to the field name when that is null.
			foreach(ReportColumn col in report.Columns)
			{
				if (!col.SendDataAsFilterChangeSource)
				{
					continue;
				}

				ReportColumnInfo reportColumnInfo = new ReportColumnInfo(col);
				string filterChangeSourceName = reportColumnInfo.FilterChangeSourceName ?? reportColumnInfo.FieldName;

				selectionParameters.Add(report.BuildDataPairFromObject(row, reportColumnInfo.FieldName, filterChangeSourceName, TypeUtilities.FindTypeByFullName(reportColumnInfo.FullTypeName, true), false));
			}

			//
			// Generate and set the output
			//

			rowToReturn.Data = rowData.ToArray();
			rowToReturn.CellColors = cellData.ToArray();

			rowToReturn.SelectionParameters = selectionParameters.ToArray();

			//
			// Add Preview Text
			//

			if (hasReportPreview)
			{
				// The preview merge sees every table column by name, with DBNull values given as
				// null.
				IDictionary<string, object> dictionary = ToDictionary(row);
				rowToReturn.PreviewText = MergeDataUtility.GetRawMergedString(report.ReportDefaultSummary, dictionary);
			}

			//
			// Compute the rows RowId Key
			//

			string rowIdKey = BuildReportRowId(row, keyedProviders, rowToReturn.EntityActions, index);
			// The sanitized key becomes the RowIdKey and is also the lookup for the numeric RowId.
			// When the key is empty, RowId keeps the view index set at construction.
			rowIdKey = StringUtils.SanitizeHtml(rowIdKey);
			if (!string.IsNullOrEmpty(rowIdKey))
			{
				rowToReturn.RowIdKey = rowIdKey;
				rowToReturn.RowId = reportViewContext.GetRowId(rowIdKey);
			}

			//
			// Set the row id for the source result, if we have one
			//

			if (reportViewContext.ReportViewResult != null)
			{
				// Passes the final row id together with the view index to the source result,
				// linking the two.
				reportViewContext.ReportViewResult.SetViewRowId(rowToReturn.RowId, index);
			}

			return rowToReturn;
		}

		/// <summary>
		/// Builds one ReportTextOutput per view row, choosing the markup from the output type. If
		/// there is no usable markup and no visible column, the result is an empty array.
		/// </summary>
		internal static ReportTextOutput[] CreateTextOutput(ReportViewContext context, DataView view, bool exposeActions, int startIndex, int count, ReportTextOutputType textOutputType)
		{
			List<ReportTextOutput> rows = new List<ReportTextOutput>();
			ReportDefinition report = context.ReportDefinition;

			//
			// Actions
			//

			IEnumerable<IReportFilterActionProvider> actionProviders = exposeActions ? GetActionProviders(report) : null;
			IEnumerable<IKeyedReport> keyedProviders = GetKeyedReportProviders(report);

			//
			// Get the markup based on the output type
			//

			string textViewMarkup = null;
			// Any other output type leaves the markup null, so the visible-column fallback is
			// used.
			if (textOutputType == ReportTextOutputType.Blurb)
			{
				textViewMarkup = context.Configuration.ReportBlurbSummary;
			}
			else if (textOutputType == ReportTextOutputType.Text)
			{
				textViewMarkup = context.Configuration.ReportTextSummary;
			}
			else if (textOutputType == ReportTextOutputType.Default)
			{
				textViewMarkup = context.Configuration.ReportDefaultSummary;
			}
			
			//
			// Add Tile Providers to Tiles
			//

			List<Tile> Tiles = new List<Tile>();

			// Tiles are built only for Text output: one per tile provider whose field name matches
			// an available field. The tile for the default text view group field is inserted
			// first.
			if (textOutputType == ReportTextOutputType.Text)
			{
				ReportFieldData[] availableFields = context.ReportDefinition.GetAvailableFields(true);

				foreach (ITileProvider tileProvider in context.ReportDefinition.TileProviders ?? new ITileProvider[0])
				{
					ReportFieldData fieldData = availableFields.FirstOrDefault(item => item.Name.Equals(tileProvider.FieldName));

					if (fieldData != null)
					{
						//
						// Set the default text view grouping
						//
						
						if (fieldData.Name == context.ReportDefinition.DefaultTextViewGroup)
						{
							Tiles.Insert(0, new Tile(tileProvider, fieldData.DefaultDisplayName));
						}
						else
						{
							Tiles.Add(new Tile(tileProvider, fieldData.DefaultDisplayName));
						}
					}
				}
			}
			

			// Markup counts as provided only when it is non-empty and MergeDataUtility finds merge
			// content in it.
			bool textViewProvided = !string.IsNullOrEmpty(textViewMarkup) && !MergeDataUtility.IsEmpty(textViewMarkup);

			if (textViewProvided || context.ReportDefinition.Columns.Any(t => t.Visible))
			{

				//
				// Create the text view
				//

				if (count > view.Count)
				{
					count = view.Count;
				}
				for (int i = startIndex; i < count; i++)
				{
					DataRowView row = view[i];

					ReportTextOutput textView = null;

					
					if (textViewProvided)
					{
						//
						// Slightly unintuitive code flow. Need to build the text view based on the new decision if user
						// provided the text view text.
						//

						IDictionary<string, object> dictionary = report.ToDictionaryRootObjects(row.Row, report.Columns);
						// Merge values come from the report's root objects built over its columns,
						// unlike the preview path, which uses raw table columns.
						string textViewText = MergeDataUtility.GetRawMergedString(textViewMarkup, dictionary);

						if (textOutputType == ReportTextOutputType.Text)
						{
							// Text output turns the merged HTML into plain text, while Blurb and
							// Default keep the HTML.
							textViewText = StringUtils.HtmlToAscii(textViewText);
						}

						textView = new ReportTextOutput(textViewText, context.FolderId, null);
					}
					else
					{

						//
						// Otherwise, use the default output text specified in the view.
						//

						StringBuilder output = new StringBuilder();
						// The fallback writes, for each visible column, its title in bold followed
						// by its value, with both HTML-encoded and each pair ending in a line
						// break.
						output.Append("<html><body><p>");
						foreach (ReportColumn col in context.ReportDefinition.Columns.Where(t => t.Visible))
						{
							output.AppendFormat("<span style=\"font-weight:bold\">{0}: </span>", System.Net.WebUtility.HtmlEncode(col.Title));
							// The cell is read by the column's FieldData name, so that name must
							// exist in the view's table.
							object cellValue = row[col.FieldData.Name];
							output.AppendFormat("<span>{0}</span>", System.Net.WebUtility.HtmlEncode(report.GetDisplayValue(cellValue)));
							output.Append("<br />");
						}

						output.Append("</p></body></html>");

						string html = output.ToString();

						if (textOutputType == ReportTextOutputType.Text)
						{
							html = StringUtils.HtmlToAscii(output.ToString());
						}

						textView = new ReportTextOutput(html, context.FolderId, null);
					}

					//
					// Create the index
					//

					textView.RowId = i;

					//
					// Create the filter parameters
					//

					List<DataPair> selectionParameters = new List<DataPair>();

					// Uses the same filter-change-source rule as grid rows, but takes the fallback
					// name from the ReportColumn itself.
					foreach (ReportColumn item in report.Columns.Where(item => item.SendDataAsFilterChangeSource))
					{
						ReportColumnInfo info = new ReportColumnInfo(item);
						string filterChangeSourceName = item.FilterChangeSourceName ?? item.FieldName;

						selectionParameters.Add(report.BuildDataPairFromObject(row.Row, info.FieldName, filterChangeSourceName, TypeUtilities.FindTypeByFullName(info.FullTypeName, true), false));
					}

					textView.SelectionParameters = selectionParameters.ToArray();

					//
					// Create Group Data if Provided
					//

					List<DataPair> groupData = new List<DataPair>();

					// Group data is added only when the context asks for it. Each configured group
					// name that matches a configured column adds one pair, unmatched names are
					// skipped, and GroupData stays unset when nothing matched.
					if (context.UseMainGroupingInTextViews)
					{

						string[] groups = context.Configuration.Groups ?? new string[0];

						foreach (string group in groups)
						{
							ReportColumnInfo groupRows = context.Configuration.Columns.FirstOrDefault(col => col.FieldName == group);

							if (groupRows != null)
							{
								groupData.Add(report.BuildDataPairFromObject(row.Row, groupRows.FieldName, groupRows.FieldName, TypeUtilities.FindTypeByFullName(groupRows.FullTypeName, true), true));
							}
						}
					}

					if (groupData.Count > 0)
					{
						textView.GroupData = groupData.ToArray();
					}

					//
					// Row colors
					//

					if (report.UseRowColoring)
					{
						//
						// Run color rules
						//

						IEnumerable<ReportRuleColor> rowColorRules = (report.RowColorRules ?? new ReportRuleColor[0]).Where(
							rule => rule != null &&
								((!string.IsNullOrWhiteSpace(rule.RuleId) && rule.RuleExists) ||
								(rule.FlowExists && !string.IsNullOrWhiteSpace(rule.ColorFlowId))));

						// Text views take row colors from the first matching rule, with no entity
						// or page context inputs. Icon rules are not run here.
						foreach (ReportRuleColor rule in rowColorRules)
						{
							textView.RowColors = RunReportColorRule(rule, row.Row);
							if (textView.RowColors != null)
							{
								break;
							}
						}
					}

					//
					//	Tiles
					//

					List<TileData> tileData = new List<TileData>();

					// Each tile's provider turns the raw cell value into tile data, which is
					// titled with the field's display name.
					foreach (Tile tile in Tiles)
					{

						DataPair val = new DataPair()
						{
							Name = tile.TileProvider.FieldName,
							OutputValue = row[tile.TileProvider.FieldName]
						};

						TileData tileD = tile.TileProvider.ProcessRow(val);
						tileD.Title = tile.Name;

						tileData.Add(tileD);
					}
					textView.TileDataList = tileData;

					//
					// Actions
					//

					textView.Actions = BuildEntityActions(row.Row, actionProviders);

					//
					// Set the Row ID
					//

					string rowIdKey = BuildReportRowId(row.Row, keyedProviders, textView.Actions, i);
					// When no key can be computed, RowId stays as the loop index i.
					if (!string.IsNullOrEmpty(rowIdKey))
					{
						textView.RowId = context.GetRowId(rowIdKey);
					}

					//
					// Set the row id for the result, if we have one
					//

					if (context.ReportViewResult != null)
					{
						context.ReportViewResult.SetViewRowId(textView.RowId, i);
					}

					rows.Add(textView);
				}
			}

			return rows.ToArray();
		}

		/// <summary>
		/// Concatenates the entities of every provider in order, then removes duplicates with
		/// Distinct, which keeps the first occurrence. Null providers give an empty array.
		/// </summary>
		internal static EntityReportAction[] BuildEntityActions(DataRow row, IEnumerable<IReportFilterActionProvider> actionProviders)
		{
			EntityReportAction[] actionToReturn = new EntityReportAction[0];

			//
			// Build the action rows
			//

			if (actionProviders != null)
			{

				foreach (IReportFilterActionProvider item in actionProviders)
				{
					actionToReturn = actionToReturn.Concat(item.GetEntities(row)).ToArray();
				}

				//
				// Distinct it!
				//

				actionToReturn = actionToReturn.Distinct().ToArray();
			}

			return actionToReturn;
		}

		/// <summary>
		/// Tries three sources in turn: keyed providers, then the actions with the index, then the
		/// row's data. The first non-empty key is kept.
		/// </summary>
		internal static string BuildReportRowId(DataRow row, IEnumerable<IKeyedReport> keyedProviders, EntityReportAction[] actions, int index)
		{
			//
			// Get the row key
			//

			string rowIdKey =  ReportViewResult.ComputeRowKeyByKeyedProvider(keyedProviders, row);

			//
			// Compute a row key if we could not get one from a keyed provider
			//

			if (string.IsNullOrEmpty(rowIdKey))
			{
				rowIdKey = ReportViewResult.ComputeRowKeyByReportActions(actions, index);
			}

			//
			// Compute a row key from the data in the row
			//

			if (string.IsNullOrEmpty(rowIdKey))
			{
				rowIdKey = ReportViewResult.ComputeRowKeyByData(row);
			}

			return rowIdKey;
		}

		/// <summary>
		/// Maps each table column of the view row to a pair named after the column, in column
		/// order, turning DBNull into null.
		/// </summary>
		private static DataPair[] GetDataPair(DataRowView rowView)
		{
			List<DataPair> dataPair = new List<DataPair>();

			foreach (DataColumn col in rowView.DataView.Table.Columns)
			{
				dataPair.Add(new DataPair()
				{
					Name = col.ColumnName,
					OutputValue = rowView[col.ColumnName] == DBNull.Value ? null : rowView[col.ColumnName]
				});
			}

			return dataPair.ToArray();
		}

		/// <summary>
		/// Builds a name-to-value map of every column in the row's table, with DBNull stored as
		/// null, for use in merges.
		/// </summary>
		internal static IDictionary<string, object> ToDictionary(DataRow row)
		{
			IDictionary<string, object> dictionary = new Dictionary<string, object>();
			foreach (DataColumn col in row.Table.Columns)
			{
				dictionary[col.ColumnName] = row[col.ColumnName] == DBNull.Value ? null : row[col.ColumnName];
			}
			return dictionary;
		}

		/// <summary>
		/// Maps each table column of the row to a pair named after the column, in column order,
		/// turning DBNull into null.
		/// </summary>
		public static DataPair[] GetDataPair(DataRow row)
		{
			List<DataPair> dataPair = new List<DataPair>();

			foreach (DataColumn col in row.Table.Columns)
			{
				dataPair.Add(new DataPair()
				{
					Name = col.ColumnName,
					OutputValue = row[col.ColumnName] == DBNull.Value ? null : row[col.ColumnName]
				});
			}

			return dataPair.ToArray();
		}

		/// <summary>
		/// Runs one rule against a row and returns ReportColors, or null when the rule does not
		/// apply or fails. The rule's Source chooses which of the three paths runs.
		/// </summary>
		internal static ReportColors RunReportColorRule(ReportRuleColor rule, DataRow dataRow, string entityId = null, string entityTypename = null, string pageContextId = null)
		{
			//
			// Build the inputs
			//

			ReportColors reportColors = null;

			List<DataPair> inputs = new List<DataPair>();

			// Bindings with a blank input name are skipped. So are fields not listed in
			// AvailableFields, and a null list binds nothing.
			foreach (ReportRuleColorBinding input in (rule.RuleInputBindings ?? new ReportRuleColorBinding[0]))
			{
				if (input == null || string.IsNullOrWhiteSpace(input.InputName))
				{
					continue;
				}

				if ((input.AvailableFields ?? new string[0]).Contains(input.FieldName))
				{

					DataPair val = ReportHelper.BuildDataPairForValue(dataRow, input.FieldName, input.InputName, null);
					inputs.Add(val);
				}
			}

			//
			// Run the decision rule if we have a source of Rule
			//

			if (rule.Source == ReportRuleSource.Rule)
			{
				object result = null;

				if (rule.RuleExists)
				{
					//
					// Execute the rule
					//

					try
					{
						// A failing rule is logged and treated as no match.
						result = RuleEngine.RunRule(rule.RuleId, inputs.ToArray());
					}
					catch (Exception ex)
					{
						log.Warn(ex, string.Format("Rule {0} has returned an error. Color rule is ignored.", rule.RuleId));
					}

					//
					// If we get true back, create the output color
					//

					if (result is bool && (bool)result)
					{
						// Only a boolean true produces colors. Null, false or any non-bool result
						// leaves the return value null.
						reportColors = new ReportColors()
						{
							Background = rule.BackgroundColor,
							Foreground = rule.ForegroundColor,
							SelectedBackground = rule.SelectedBackgroundColor,
							SelectedForeground = rule.SelectedForegroundColor,
							ImageInfo = rule.ImageInfo,
							FontAttributes = rule.FontAttributes,
							OverrideFont = rule.OverrideFont,
							CssClassName = rule.CssClassName
						};
					}
				}
			}

			if (rule.Source == ReportRuleSource.ColorFlow)
			{
				FlowCompletedInstruction result = null;

				if (rule.FlowExists)
				{
					//
					// Execute the rule
					//

					try
					{
						// Color flows also receive the entity id, entity type and page context id
						// beside the bound inputs.
						inputs.Add(new DataPair("EntityId", entityId));
						inputs.Add(new DataPair("EntityType", entityTypename));
						inputs.Add(new DataPair("PageContextId", pageContextId));
						result = FlowEngine.StartSyncFlow(rule.ColorFlowId, inputs.ToArray());
					}
					catch (Exception ex)
					{
						log.Warn(ex, string.Format("Color Flow {0} has returned an error. Color rule is ignored.", rule.ColorFlowId));
					}


					if (result != null && result.ResultData != null)
					{
						// Every ColorDetails in the result is checked, and the last one carrying a
						// color, or an override font with attributes, supplies the output.
						// ImageInfo stays null on this path.
						foreach (DataPair dataPair in result.ResultData)
						{
							if (dataPair.OutputValue is ColorDetails)
							{
								ColorDetails returnedColors = dataPair.OutputValue as ColorDetails;

								if (returnedColors.BackgroundColor != null ||
									returnedColors.SelectedBackgroundColor != null ||
									returnedColors.ForegroundColor != null ||
									returnedColors.SelectedForegroundColor != null ||
									(returnedColors.OverrideFont && returnedColors.FontAttributes != null))
								{
									reportColors = new ReportColors()
									{
										Background = returnedColors.BackgroundColor,
										Foreground = returnedColors.ForegroundColor,
										SelectedBackground = returnedColors.SelectedBackgroundColor,
										SelectedForeground = returnedColors.SelectedForegroundColor,
										ImageInfo = null,
										FontAttributes = returnedColors.FontAttributes,
										OverrideFont = returnedColors.OverrideFont,
										CssClassName = returnedColors.CssClassName
									};
								}

							}
						}
					}
				}
			}

			// Icon flows get the entity id and type but no page context. The last ImageInfo in the
			// result yields colors that carry only that image.
			if (rule.Source == ReportRuleSource.IconFlow)
			{
				FlowCompletedInstruction result = null;

				if (rule.FlowExists)
				{
					//
					// Execute the rule
					//

					try
					{
						inputs.Add(new DataPair("EntityId", entityId));
						inputs.Add(new DataPair("EntityType", entityTypename));
						result = FlowEngine.StartSyncFlow(rule.IconFlowId, inputs.ToArray());
					}
					catch (Exception ex)
					{
						log.Warn(ex, string.Format("Icon Flow {0} has returned an error. Color rule is ignored.", rule.IconFlowId));
					}


					if (result != null && result.ResultData != null)
					{

						foreach (DataPair dataPair in result.ResultData)
						{
							if (dataPair.OutputValue is ImageInfo)
							{
								ImageInfo returnedColors = dataPair.OutputValue as ImageInfo;

								reportColors = new ReportColors()
								{
									ImageInfo = returnedColors
								};

							}
						}
					}
				}
			}



			return reportColors;
		}

		/// <summary>
		/// Returns early when time zone translation is off. Otherwise every DateTime cell that is
		/// neither skipped nor excluded by IncludeInTranslate is converted for the report's mode.
		/// The array is written back at the end because ItemArray returns a copy.
		/// </summary>
		internal static void ProcessRowForDates(ReportDefinition report, DataRow row, string[] skippedFields)
		{
			var settings = TorveNor.ServiceLayer.Settings.GetSettings();

			if (!settings.UseTimeZoneTranslation)
			{
				return;
			}

			TimeZoneInfo specifiedTimeZone = null;

			if (settings.UseTimeZoneTranslation && report.TimeTranslation == TimeTranslation.SpecifiedTimeZone)
			{
				if (string.IsNullOrEmpty(report.SpecifiedTimeZone))
				{
					// A blank specified zone falls back to the portal's system time zone rather
					// than failing.
					log.Warn("no specified timezone on report");
					specifiedTimeZone = PortalSettings.GetSettings().GetSystemTimeZone();
				}
				else
				{
					if (!timezones.ContainsKey(report.SpecifiedTimeZone))
					{
						// Zone lookups are cached by id. FindSystemTimeZoneById throws for an
						// unknown id, so nothing is cached in that case.
						timezones[report.SpecifiedTimeZone] = TimeZoneInfo.FindSystemTimeZoneById(report.SpecifiedTimeZone);
					}

					specifiedTimeZone = timezones[report.SpecifiedTimeZone];
				}
			}


			object[] data = row.ItemArray;
			for (int i = 0; i < data.Length; i++)
			{
				object v = data[i];
				if (v != null && v is DateTime)
				{
					string columnName = row.Table.Columns[i].ColumnName;

					if (skippedFields != null && skippedFields.Length > 0 && skippedFields.Contains(columnName))
					{
						continue;
					}

					if (!IncludeInTranslate(report, columnName))
					{
						continue;
					}


					//
					// Translate the date
					//

					bool translateInUserTime = report.TimeTranslation == TimeTranslation.UsersTimezone;
					bool translateInSystemTime = report.TimeTranslation == TimeTranslation.SystemTimezone;

					var oldVal = (DateTime)v;

					if (translateInUserTime)
					{
						data[i] = DateUtilities.ToUserTime(oldVal);
					}
					else if (translateInSystemTime)
					{
						data[i] = DateUtilities.ToSystemDefaultTime(oldVal);
					}
					else
					{
						// This branch treats the stored value as UTC when converting. It throws if
						// no zone was resolved, which happens when the mode is neither user,
						// system nor specified time zone.
						if (specifiedTimeZone == null) throw new BusinessRuleException("Timezone not set");
						data[i] = TimeZoneInfo.ConvertTimeFromUtc(oldVal, specifiedTimeZone);
					}
				}
			}

			row.ItemArray = data;
		}

		/// <summary>
		/// Removes every row none of whose cells contains filterText. An empty filter leaves the
		/// table untouched. EndLoadData runs in finally, so load mode ends even if a removal fails.
		/// </summary>
		internal static void FilterDataTable(System.Data.DataTable dataTable, string filterText)
		{
			if (string.IsNullOrEmpty(filterText))
			{
				return;
			}

			dataTable.BeginLoadData();

			// Select with no criteria returns a separate array of rows, so rows can be removed
			// from the table while looping over it.
			DataRow[] rows = dataTable.Select();

			try
			{
				foreach (DataRow row in rows)
				{
					if (!Match(row, filterText))
					{
						dataTable.Rows.Remove(row);
					}
				}
			}
			finally
			{
				dataTable.EndLoadData();
			}
		}


		/// <summary>
		/// Matches when any cell's string form contains filterText, ignoring case with an ordinal
		/// comparison. Example: filter "abc" matches the value "xABCy". Blank cell values,
		/// including DBNull's empty string, are skipped.
		/// </summary>
		internal static bool Match(DataRow row, string filterText)
		{
			if (string.IsNullOrEmpty(filterText))
			{
				return true;
			}

			object[] values = row.ItemArray;
			for (int i = 0; i < values.Length; i++)
			{
				string value = row[i].ToString();
				if (!string.IsNullOrWhiteSpace(value))
				{
					if (value.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool IncludeInTranslate(ReportDefinition def, string fieldName)
		{
			// Decisions are cached per key made by joining RegistrationID and the field name.
			// Example: "R1" plus "Date" gives "R1Date".
			var key = def.RegistrationID + fieldName;
			var x = true;
			if (includeDateField.TryGetValue(key, out x)) return x;

			// With no filters the field is included, and this result is not cached.
			if (def.Filters == null) return true;
			foreach (var f in def.Filters)
			{
				var handler = f as IReportDataSourceDateHandler;
				// Filters that are not date handlers are skipped.
				if (handler == null) continue;

				// The first date-handler filter that excludes the field makes the answer false and
				// caches it. If no handler excludes it, true is cached.
				x = !handler.ExcludeFromDateTranslation(fieldName);
				if (!x)
				{
					includeDateField[key] = false;
					return false;
				}
			}

			includeDateField[key] = true;
			return true;
		}

	}
}
