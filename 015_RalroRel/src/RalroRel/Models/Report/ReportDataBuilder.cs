/*
 * Lays a flat sequence of report text outputs out as grid rows of up to columnCount cells named
 * TextOutput_0, TextOutput_1 and so on, each row also carrying the group data pairs of its group.
 * A new row begins when the group data changes or when the current row fills. The cells of a row
 * closed by a group change are marked IsLastSlot. The result lists hidden columns for group fields
 * first, then the visible text columns. GetCountAggregation builds a short aggregation label for
 * the grouping path given by its key names.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using RalroRel.Areas.HtmlPage.Models.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace RalroRel.Models.Report
{
	public class ReportDataBuilder
	{
		/// <summary>
		/// Example with columnCount 2 and three entries A, B and C that have no group data: A and B
		/// form the first row, and C alone forms a second row. C is marked IsLastSlot and its row
		/// is not padded. A null reportText yields no rows but still the columnCount text columns.
		/// </summary>
		public static Tuple<ReportColumnInfo[], ReportRow[]> BuildReportData(ReportCustomOutput[] reportText, int columnCount = 1)
		{
			List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();
			List<ReportRow> reportRows = new List<ReportRow>();
			int currentColIndex = 0;
			List<DataPair> currentRowDataPairs = new List<DataPair>();
			List<DataPair> groupDataAsList = new List<DataPair>();
			for (int i = 0; i < reportText?.Length; i++)
			{
				var rt = reportText[i];
				
				if (!ArrayUtilities.IsEmpty( rt.GroupData))
				{
					// Group data counts as changed when the pairs differ by position in name or in
					// the ToString of their value (see AreTheSame).
					if (!AreTheSame(groupDataAsList.ToArray(), rt.GroupData))
					{
						// A new row must be created
						if (currentRowDataPairs.Count > 0)
						{
							// An incomplete row
							while (currentColIndex < columnCount)
							{
								currentColIndex++;
								// Padding cells have a null OutputValue, so the IsLastSlot marking
								// skips them.
								currentRowDataPairs.Add(new DataPair()
								{
									Name = string.Format("TextOutput_{0}", currentColIndex),
									OutputValue = null
								});
							}
							if (currentRowDataPairs.Count > 0)
							{
								// The current Table has verified the last cell, the last cell, on the last row
								foreach (var item in currentRowDataPairs)
								{
									// Every non-null text cell of the row being closed is marked,
									// not only the last one.
									if (item.Name.StartsWith("TextOutput_") && item.OutputValue != null) // is type of ReportTextCellModel
									{
										((ReportTextCellModel)item.OutputValue).IsLastSlot = true;
									}
								}
							}
							ReportRow reportRow = new ReportRow();
							reportRow.Data = groupDataAsList.Union(currentRowDataPairs).ToArray();
							// The closed row takes its id and selection from its own last entry,
							// not from the entry that starts the next group.
							reportRow.RowId = reportText[i - 1].RowId;
							reportRow.SelectionParameters = reportText[i - 1].SelectionParameters;
							reportRows.Add(reportRow);
							currentRowDataPairs = new List<DataPair>();
						}
						else
						{
							// The previous row already closed because it filled up, so its cells
							// are marked instead.
							if (reportRows.Count > 0)
							{
								// The current Table has verified the last cell, the last cell, on the last row
								foreach (var item in reportRows[reportRows.Count - 1].Data)
								{
									if (item.Name.StartsWith("TextOutput_") && item.OutputValue != null) // is type of ReportTextCellModel
									{
										((ReportTextCellModel)item.OutputValue).IsLastSlot = true;
									}
								}
							}
						}
						if (rt.GroupData != null)
						{
							groupDataAsList = new List<DataPair>(rt.GroupData);
						}
						// Verify if our columns already contain this group data
						foreach (var item in groupDataAsList)
						{
							var columnName = item.Name;
							// Each distinct group field name gets one hidden, groupable column,
							// added the first time the name appears.
							ReportColumnInfo currentConvertedReportText = reportColumns.FirstOrDefault(item => item.FieldName == columnName);
							if (currentConvertedReportText == null)
							{
								reportColumns.Add(new ReportColumnInfo()
								{
									FieldName = columnName,
									Title = columnName,
									Width = Double.PositiveInfinity,
									IsVisible = false,
									AllowGroup = true,
									FullTypeName = (typeof(object)).FullName
								});
							}
						}
						// The first entry of the new group lands in TextOutput_0.
						currentColIndex = 0;
					}
					else
					{
						// Same group: the entry moves to the next column, wrapping to 0 after the
						// last column, whose row was closed below.
						if (currentColIndex < columnCount - 1)
						{
							currentColIndex++;
						}
						else
						{
							currentColIndex = 0;
						}
					}
				}
				else
				{
					// Without group data, an empty current row restarts at column 0; otherwise the
					// column advances. A full row has already been closed below.
					if (currentRowDataPairs.Count == 0)
					{ 
						currentColIndex = 0;
					}
					else 
					{ 
						if (currentColIndex < columnCount - 1)
						{
							currentColIndex++;
						}
					}
				}
				// Worked numbers: the first cell of the first row gives (0 - 1 + 0) % 2 = -1,
				// which is false; the second cell gives 0, which is true.
				bool isAlternate = (reportRows.Count - 1 + currentRowDataPairs.Count) % 2 == 0; // If the number of rows already added, plus the number of rows that still have not been added is even, then this row is an alternate
				string key = string.Format("TextOutput_{0}", currentColIndex);
				currentRowDataPairs.Add(new DataPair()
				{
					Name = key,
					OutputValue = new ReportTextCellModel() { Data = rt, IsAlternate = isAlternate }
				});
				// A row closes as soon as the cell just placed is in the last column. It takes its
				// id and selection from that entry.
				if (currentColIndex == columnCount - 1)
				{
					ReportRow reportRow = new ReportRow();
					reportRow.Data = groupDataAsList.Union(currentRowDataPairs).ToArray();
					reportRow.Data = groupDataAsList.Union(currentRowDataPairs).ToArray();
					reportRow.RowId = reportText[i].RowId;
					reportRow.SelectionParameters = reportText[i].SelectionParameters;
					reportRows.Add(reportRow);
					currentRowDataPairs = new List<DataPair>();
				}
			}
			// A trailing partial row is marked and added without padding, taking its id from the
			// final entry.
			if (currentRowDataPairs.Count > 0)
			{
				ReportRow reportRow = new ReportRow();
				foreach (var item in currentRowDataPairs)
				{
					if (item.Name.StartsWith("TextOutput_") && item.OutputValue != null) // is type of ReportTextCellModel
					{
						((ReportTextCellModel)item.OutputValue).IsLastSlot = true;
					}
				}
				reportRow.Data = groupDataAsList.Union(currentRowDataPairs).ToArray();
				reportRow.Data = groupDataAsList.Union(currentRowDataPairs).ToArray();

				reportRow.RowId = reportText[reportText.Length - 1].RowId;
				reportRow.SelectionParameters = reportText[reportText.Length - 1].SelectionParameters;
				reportRows.Add(reportRow);
				currentRowDataPairs = new List<DataPair>();
			}
			// Visible text columns are appended after any hidden group columns and titled "Index
			// 0", "Index 1" and so on.
			for (int i = 0; i < columnCount; i++)
			{
				reportColumns.Add(new ReportColumnInfo()
			  {
				  FieldName = string.Format("TextOutput_{0}", i),
				  Title = string.Format("Index {0}", i),
				  IsRichText = false,
				  IsVisible = true,
				  AllowSort = false,
				  AllowGroup = false,
				  AllowFilter = false,
				  FullTypeName = typeof(ReportTextCellModel).FullName,
				  Width = Double.PositiveInfinity
			  });
			}
			return new Tuple<ReportColumnInfo[], ReportRow[]>(reportColumns.ToArray(), reportRows.ToArray());
		}

		/// <summary>
		/// Two nulls count as equal; otherwise pairs are compared in order by name and by the
		/// ToString of their values. The same pairs in a different order count as different.
		/// </summary>
		private static bool AreTheSame(DataPair[] first, DataPair[] second)
		{
			if (first == null)
			{
				return second == null;
			}
			if (second == null)
			{
				return first == null;
			}
			if (first.Length != second.Length)
			{
				return false;
			}
			for (int i = 0; i < first.Length; i++)
			{
				if (first[i].Name != second[i].Name)
				{
					return false;
				}
				if (first[i].OutputValue == null)
				{
					if (second[i].OutputValue != null)
					{
						return false;
					}
					continue;
				}
				if (second[i].OutputValue == null)
				{
					return false;
				}
				if (first[i].OutputValue.ToString() != second[i].OutputValue.ToString())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an empty string unless aggregation is allowed in the text view.
		/// </summary>
		public static string GetBlurbReportCountAggregation(string[] keyName, string[] Series, AggregationGroupInfo[] aggData, bool useCount = false, bool canUseAggregationInTextView = false)
		{
			return canUseAggregationInTextView ? GetCountAggregation(keyName, Series, aggData, useCount) : string.Empty;
		}

		/// <summary>
		/// Null key names are dropped and the rest form a path. The aggregation group whose
		/// PathInfo equals that path's string is found, and its data groups named in Series are
		/// kept, first occurrence per name. With useCount the result is like "(3 items)"; otherwise
		/// it is "Name: value " per kept group. For example, Series ["Sales"] with value 1200.5 and
		/// no format gives "Sales: 1200.5 ".
		/// </summary>
		public static string GetCountAggregation(string[] keyName, string[] Series, AggregationGroupInfo[] aggData, bool useCount = false)
		{
			System.Collections.Generic.List<string> keyNameList = keyName.ToList<string>();
			keyNameList = keyNameList.Where<string>(i => i != null).ToList<string>();
			System.Collections.Generic.List<AggregationDataGroup> currentContextGroups = new System.Collections.Generic.List<AggregationDataGroup>();
			TorveNor.Design.Report.Chart.ChartSource.PathInfo testPath = new TorveNor.Design.Report.Chart.ChartSource.PathInfo(keyNameList);
			// An empty path skips the lookup, and the result is an empty string.
			if (!testPath.IsEmpty)
			{
				var group = aggData.FirstOrDefault<AggregationGroupInfo>(t => t.PathInfo == testPath.ToString());
				if (group != null)
				{
					foreach (var aggragationDataGroup in group.AggregationDataGroup)
					{
						if (Series.Contains<string>(aggragationDataGroup.Name) && !currentContextGroups.Any(t => t.Name == aggragationDataGroup.Name))
						{
							currentContextGroups.Add(new AggregationDataGroup() { Name = aggragationDataGroup.Name, AggregationDataItem = aggragationDataGroup.AggregationDataItem });
						}
					}
				}
			}
			string aggregatedNumericValue = "";
			if (currentContextGroups.Count > 0)
			{
				if (useCount)
				{
					AggregatedDataItemInfo aggregatedValue = currentContextGroups.FirstOrDefault().AggregationDataItem.FirstOrDefault();
					// A missing first item counts as 0, and a value of zero or less produces no
					// text.
					decimal dvalue = System.Convert.ToDecimal(aggregatedValue == null ? 0 : aggregatedValue.Value);
					if (dvalue > 0)
					{
						// F0 rounds to a whole number, so 2.4 is shown as "(2 items)".
						aggregatedNumericValue = dvalue == 1 ? string.Format("({0:F0} item)", dvalue) : string.Format("({0:F0} items)", dvalue);
					}
				}
				else
				{
					// Each part ends with a space, so the returned string has a trailing space.
					foreach (var item in currentContextGroups)
					{
						// Will write only the value of the first aggregation for this level
						aggregatedNumericValue += item.Name + ": " + string.Format(item.AggregationDataItem[0].Format ?? "{0:G}", item.AggregationDataItem[0].Value) + " ";
					}
				}
			}
			return aggregatedNumericValue;
		}
	}
}
