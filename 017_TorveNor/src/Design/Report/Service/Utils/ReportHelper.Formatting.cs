using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using Welnotec.Components.Page.ReportViewer;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// The output of one of the report's charts for the view context: built on the matrix
        /// when the chart uses it as source, else on the report's aggregation of the loaded data.
        /// </summary>
        internal static ChartOutputData BuildChartOutputData(ReportViewContext context, ChartInfo chartInfo)
        {
            Matrix.Output data = chartInfo.UseMatrixAsSource ? ReportMatrixHelper.ComputeMatrix(context) : ReportMatrixHelper.GetAggregationOutput(context, true);
            return BuildChartOutputData(data, chartInfo, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A chart output holding the chart's display settings; its data source is filled by the
        /// caller.
        /// </summary>
        private static ChartOutputData BuildChartOutputData(ChartInfo chartInfo, CultureInfo culture)
        {
            return new ChartOutputData()
            {
                Title = chartInfo.Title,
                OutputType = chartInfo.ChartType,
                LegendPosition = chartInfo.ChartLegendPosition,
                ElementsBorderColor = chartInfo.ElementsBorderColor,
                ShowDataTable = chartInfo.ShowDataTable,
                ChartLabelType = chartInfo.ChartLabelType,
                ChartLegentType = chartInfo.ChartLegendType,
                MinValue = chartInfo.SetMinimum ? chartInfo.MinimumBarsValue : (decimal?)null,
                MaxValue = chartInfo.SetMaximum ? chartInfo.MaximumBarsValue : (decimal?)null,
                Culture = culture
            };
        }

        private static ChartOutputData BuildChartOutputData(Matrix.Output data, ChartInfo chartInfo, CultureInfo culture, string path = null)
        {
            var perSeriesPerDimensionData = new Dictionary<string, List<AggregatedValueStorage>>();
            ChartOutputData results = null;

            if (data != null && chartInfo != null)
            {
                results = BuildChartOutputData(chartInfo, culture);
                if (chartInfo.UseMatrixAsSource)
                {
                    string sourceDimensionId = null;
                    string seriesFieldName = chartInfo.FieldsDefinition[0].OutputName;
                    bool byColumn = !chartInfo.FieldsDefinition[0].IsFromRowDimension;
                    if (byColumn)
                    {
                        if (data.Columns.Count > 0)
                        {
                            sourceDimensionId = data.Columns.First().DimensionId;
                        }
                    }
                    else
                    {
                        if (data.Rows.Count > 0)
                        {
                            sourceDimensionId = data.Rows.First().DimensionId;
                        }
                    }
                    perSeriesPerDimensionData = BuildSeriesDataByDimension(data.IntersectionData, seriesFieldName, sourceDimensionId, byColumn);
                }
                else
                {
                    perSeriesPerDimensionData = BuildSeriesDataBySeriesKeys((chartInfo.FieldsDefinition == null ? new string[] { } : chartInfo.FieldsDefinition.Select<SubcalcFields.SubCalcFieldDefinition, string>(item => item.OutputName)), data.IntersectionData);
                }

                var finalData = new Dictionary<string, List<AggregatedValueStorage>>();

                foreach (var categoryPair in perSeriesPerDimensionData)
                {
                    var goodItems = new List<AggregatedValueStorage>();

                    Dictionary<string, AggregatedValueStorage> keptItems = null;

                    // The group is folded only when it has more items than the limit. Otherwise
                    // keptItems stays null and every item is kept as is.
                    if (chartInfo.PutAnyGroupOverXIntoOtherCategory && chartInfo.GroupsOverXCount < categoryPair.Value.Count)
                    {
                        // find biggest N groups within this category
                        keptItems = FindNMaxElements(categoryPair.Value, chartInfo.GroupsOverXCount);
                    }

                    decimal otherValue = 0;
                    string othersItemValueFormat = null;
                    string othersItemSeries = null;

                    foreach (var item in categoryPair.Value)
                    {
                        // Items are matched to the kept set by label, ignoring case. An item whose
                        // label duplicates a kept label is kept as well, even if its own value was
                        // not among the largest.
                        if (keptItems != null && !keptItems.ContainsKey(item.Label))
                        {
                            // this one didn't make the cut, sum it up to others
                            othersItemSeries = item.Series;
                            othersItemValueFormat = item.ValueFormat;
                            otherValue += item.Value;
                        }
                        else
                        {
                            goodItems.Add(item);
                        }
                    }

                    // Folded values that sum to zero or less produce no "Other" item. Those items
                    // are then dropped from the chart entirely.
                    if (otherValue > 0)
                    {
                        // Create an "other" item for the aggregated values of everything else
                        var otherItem = new AggregatedValueStorage()
                        {
                            Series = othersItemSeries,
                            Label = "Other",
                            Value = otherValue,
                            ValueFormat = othersItemValueFormat
                        };

                        goodItems.Add(otherItem);
                    }

                    finalData[categoryPair.Key] = goodItems;
                }


                // When path is empty, only root-level categories (paths with no "\") are charted.
                // Otherwise only the category whose path equals path is charted.
                results.ChartDataSource = GetItemsByPath(finalData, path)
                    .Select(item => item.BuildDynamicDataRow()).ToArray();
            }

            return results;
        }

        /// <summary>
        /// Iterate through my IntersectionData collection for every actual calc field there is, collecting their values and row-dimension-based path information into a dictionary (keyed by the path into a field-specific list)
        /// </summary>
        /// <param name="seriesKeys">the actual calculated cell output names to examine in the intersection data</param>
        /// <param name="intersectionData">the raw intersection data</param>
        /// <returns>a dictionary keyed by row-path</returns>
        private static Dictionary<string, List<AggregatedValueStorage>> BuildSeriesDataBySeriesKeys(IEnumerable<string> seriesKeys, IEnumerable<IntersectionData> intersectionData)
        {
            // Keep track of the last/highest level we've been to
            var pathTracking = new Dictionary<string, DataDimension>();

            var perSeriesPerDimensionData = new Dictionary<string, List<AggregatedValueStorage>>();

            foreach (var item in intersectionData)
            {
                var seriesKey = item.Column.Name;

                // The key list is rebuilt on every row. A lazily evaluated seriesKeys sequence is
                // therefore re-enumerated each time.
                var positionedSeriesKeys = seriesKeys.ToList();

                if (!positionedSeriesKeys.Contains(seriesKey))
                    continue;

                if (!pathTracking.ContainsKey(seriesKey))
                {
                    pathTracking.Add(seriesKey, null);
                }

                // A data-selection row resets the tracked group for this series to that row. Each
                // following non-selection row moves one level up its parents. Rows are therefore
                // expected to arrive in the matrix's nested order, and a row is skipped once the
                // tracked parent chain reaches null.
                if (item.Row.IsDataSelectionDimension)
                {
                    pathTracking[seriesKey] = item.Row;
                }
                else if (pathTracking[seriesKey] != null)
                {
                    pathTracking[seriesKey] = pathTracking[seriesKey].Parent;
                }

                var groupDimension = pathTracking[seriesKey];

                if (groupDimension == null)
                    continue;

                var dimensionPath = GetDimensionPath(groupDimension);

                var result = new AggregatedValueStorage()
                {
                    Series = seriesKey,
                    Label = groupDimension.Name,
                    Value = item.ComputedValue ?? 0,
                    ValueFormat = item.Column.CellValueFormat
                };

                if (!perSeriesPerDimensionData.ContainsKey(dimensionPath))
                {
                    perSeriesPerDimensionData.Add(dimensionPath, new List<AggregatedValueStorage>());
                }

                perSeriesPerDimensionData[dimensionPath].Add(result);
            }

            return perSeriesPerDimensionData;
        }

        private static Dictionary<string, List<AggregatedValueStorage>> BuildSeriesDataByDimension(IEnumerable<IntersectionData> intersectionData, string dimensionName, string dimensionId, bool byColumn)
        {
            // Keep track of the last/highest level we've been to
            var pathTracking = new Dictionary<string, DataDimension>();

            var perSeriesPerDimensionData = new Dictionary<string, List<AggregatedValueStorage>>();

            foreach (var item in intersectionData)
            {
                var groupDimension = (byColumn ? item.Column : item.Row);

                if (groupDimension.DimensionId != dimensionId)
                    continue;

                // When the series field name is null, each dimension member becomes its own
                // series, named after the member.
                var seriesKey = dimensionName ?? groupDimension.Name;
                if (!pathTracking.ContainsKey(seriesKey))
                {
                    pathTracking.Add(seriesKey, null);
                }

                if (groupDimension.IsDataSelectionDimension)
                {
                    pathTracking[seriesKey] = groupDimension;
                }
                else if (pathTracking[seriesKey] != null)
                {
                    pathTracking[seriesKey] = pathTracking[seriesKey].Parent;
                }

                var currentDimension = pathTracking[seriesKey];

                if (currentDimension == null)
                    continue;

                var dimensionPath = GetDimensionPath(currentDimension);

                var result = new AggregatedValueStorage()
                {
                    Series = seriesKey,
                    Label = groupDimension.Name,
                    Value = item.ComputedValue ?? 0,
                    ValueFormat = groupDimension.CellValueFormat
                };

                if (!perSeriesPerDimensionData.ContainsKey(dimensionPath))
                {
                    perSeriesPerDimensionData.Add(dimensionPath, new List<AggregatedValueStorage>());
                }

                perSeriesPerDimensionData[dimensionPath].Add(result);
            }

            return perSeriesPerDimensionData;
        }


        private static string GetDimensionPath(DataDimension dimension)
        {
            string result = string.Empty;

            if (dimension != null)
            {
                List<string> path = new List<string>();

                path.Add(dimension.Name);

                var currentDimension = dimension;

                while (currentDimension.Parent != null)
                {
                    path.Insert(0, currentDimension.Parent.Name);

                    currentDimension = currentDimension.Parent;
                }

                // The path runs from the root to this dimension, joined by "\". For example,
                // Region > East gives "Region\East", and a top-level dimension gives only its
                // name.
                result = string.Join("\\", path);
            }

            return result;
        }

        private static List<AggregatedValueStorage> GetItemsByPath(Dictionary<string, List<AggregatedValueStorage>> seriesData, string path)
        {
            var result = new List<AggregatedValueStorage>();

            foreach (var dimension in seriesData)
            {
                var dimensionPath = dimension.Key;

                if ((string.IsNullOrEmpty(path) && IsPathRoot(dimensionPath)) || IsPathMatch(dimensionPath, path))
                {
                    result.AddRange(dimension.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if both paths hold the same levels.
        /// </summary>
        /// <param name="path1">the first path, with each level separated by "\"</param>
        /// <param name="path2">the second path, with each level separated by "\"</param>
        private static bool IsPathMatch(string path1, string path2)
        {
            // A null path2 with a non-null path1 is false. A non-null path2 with a null path1
            // throws on the length check.
            if (path1 == null && path2 == null)
                return true;
            if (path1 != null && path2 == null)
                return false;

            // Paths of different length cannot match. Empty segments are dropped only after this
            // check, so "A\\B" and "A\B" never match.
            if (path1.Length != path2.Length)
                return false;

            // Trim off the beginning and end separartors
            var strippedPath1 = path1.Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
            var strippedPath2 = path2.Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);

            return strippedPath1.ArraysMatch(strippedPath2);
        }

        private static bool IsPathRoot(string path)
        {
            if (path == null) return false;
            return !path.Contains(@"\");
        }

        /// <summary>
        /// Returns the n largets elements from a given source.
        /// </summary>
        /// <param name="max">a maximum number of elements to keep track of</param>
        private static Dictionary<string, AggregatedValueStorage> FindNMaxElements(IEnumerable<AggregatedValueStorage> source, int max)
        {
            var maxResults = new Dictionary<string, AggregatedValueStorage>(StringComparer.OrdinalIgnoreCase);
            // When every item fits under the limit, all labeled items are kept. Items with a null
            // or empty label are left out, and a duplicate label throws on Add.
            if (source.Count<AggregatedValueStorage>() <= max)
            {
                foreach (var item in source)
                {
                    var label = item.Label;
                    if (!String.IsNullOrEmpty(label))
                    {
                        maxResults.Add(label, item);
                    }
                }
            }
            else
            {
                // populate the first N items
                var maxKey = source.First().Label;
                var min = source.First().Value;

                foreach (var item in source.Take<AggregatedValueStorage>(max))
                {
                    var key = item.Label;
                    // Duplicate labels among the first max items replace the earlier entry.
                    maxResults[key] = item;

                    var itemValue = item.Value;
                    if (itemValue < min)
                    {
                        // keep track of the smallest item
                        min = itemValue;
                        maxKey = key;
                    }
                }

                // Now continue iterating through the source collection until we find a number greater than the minimum of those so far contained in our maxResults collection
                foreach (var item in source.Skip(max))
                {
                    // Strictly greater only, so ties with the current minimum keep the earlier
                    // item. This gives the N largest values, with earlier items winning on equal
                    // values.
                    if (item.Value > min)
                    {
                        // remove the smallest item from max results
                        var itemKey = item.Label;
                        maxResults.Remove(maxKey);

                        // insert this item
                        maxResults[itemKey] = item;

                        // now recalculate min.  
                        var nextMinItem = maxResults.Values.Aggregate((currentMin, next) => (currentMin == null || next.Value < currentMin.Value ? next : currentMin));

                        // Update our current min
                        maxKey = nextMinItem.Label;
                        min = nextMinItem.Value;
                    }
                }
            }
            return maxResults;
        }

        /// <summary>
        /// Returns a DataDescription for each runtime-editable, URL-aware IReportFilter of this report.
        /// </summary>
        /// <param name="userContext">the user context used to load the report</param>
        /// <param name="reportId">the id of the report in the ruleset</param>
        /// <returns>all the DataDescriptions of the IReportFilters associated with this report</returns>
        public static DataDescription[] GetUrlAwareFilterDataDescriptions(AbstractUserContext userContext, string reportId)
        {
            // The resulting collection of DataDescriptions we'll return
            List<DataDescription> dataDescriptions = new List<DataDescription>();

            // The report whose filters we're evaluating
            ReportDefinition reportDef = LoadReport(userContext, reportId);
            // A missing report is an error here rather than an empty result.
            if (reportDef == null) { throw new LoggedException("report definition not found for id:" + reportId); };

            // Iterate the filters
            foreach (IReportFilter filter in reportDef.Filters ?? new IReportFilter[] { })
            {
                // Only runtime-editable filters that are URL-aware can be encoded in the URL
                if (filter.IsRuntimeEditable && filter is IURLAwareReportFilter)
                {
                    dataDescriptions.AddRange((filter as IURLAwareReportFilter).GetFilterDataDescription());
                }
            }

            return dataDescriptions.ToArray();
        }

        /// <summary>
        /// Given the configuration of a report, figures out which specific set of calendar providers there should be.
        /// </summary>
        /// <param name="report">the report to examine</param>
        /// <returns>an array of calendar providers (names in ruleset)</returns>
        public static string[] GetCalendarProvidersByReport(ReportDefinition report)
        {
            if (report == null)
                return new string[] { };

            // An explicit timeline takes priority and names the start and end date columns as the
            // providers. If neither option applies, the single primary provider is used.
            if (report.SpecifyCalendarTimeline)
            {
                return new string[] { report.StartDateColumn, report.EndDateColumn };
            }
            else if (report.SelectSpecificCalendarProviders && report.SelectedCalendarProviders.IsNotEmpty())
            {
                return report.SelectedCalendarProviders;
            }
            else
            {
                return new string[] { report.PrimaryCalendarProvider };
            }
        }

        /// <summary>
        /// Returns whether or not the given report contains the field in it's record schema as a calculated field.
        /// </summary>
        public static bool HasReportContainsCalculatedField(ReportDefinition definition, ReportFieldData field)
        {
            var calculatedFields = definition.Columns.Where(t => t.InlineField != null).Select(t => t.FieldData)
                .ToArray();
            // Fields are compared with Contains, so this relies on ReportFieldData equality. The
            // null check never triggers, because ToArray never returns null.
            return calculatedFields != null && calculatedFields.Contains(field);
        }



        /*= = = = = = = = = = = = = = = = = = = = = = = = = = =*\
				Formatting
		\*= = = = = = = = = = = = = = = = = = = = = = = = = = =*/
        public static string GetFormattedBooleanValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            // For example, "true" becomes "True" under the current culture's title casing.
            return CultureInfo.CurrentCulture.TextInfo != null ?
                CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToString()) :
                value.ToString().JoinStringToCamelCase();
        }

        /// <summary>
        /// Formats a numeric value according to the column's number format and options.
        /// </summary>
        public static string GetFormattedNumericFieldValue(object value, ReportColumnInfo column, CultureInfo ci = null)
        {
            if (value == null)
                return null;

            var culture = ci;

            if (culture == null)
            {
                culture = UserContextHolder.GetRootUserContext().GetUserCulture();
            }

            // The culture's format is cloned so the digit and separator changes below do not alter
            // the shared culture.
            NumberFormatInfo newNumberFormat = (NumberFormatInfo)culture.NumberFormat.Clone();
            var stringFormat = string.Empty;

            // Any custom-options column gets the standard format string for its NumberFormat, even
            // when that format is Other.
            if (column.NumberFormat == NumberFormat.Number ||
                column.NumberFormat == NumberFormat.FixedPoint ||
                column.NumberFormat == NumberFormat.Currency ||
                column.NumberFormat == NumberFormat.Percent ||
                column.FormatOptions == NumberFormatOptions.Custom)
            {
                stringFormat = CultureHelper.GetNumberFormatString(column.NumberFormat);
            }
            else if (column.NumberFormat == NumberFormat.Other && !string.IsNullOrWhiteSpace(column.StringFormat))
            {
                // We set the 'NumberFormat.Other' to empty for unformatted one and for all existing reports before 7.1 release, we need to 
                // use the following section to match the functional behavior of the unformatted number.   
                stringFormat = column.StringFormat;
            }
            else
            {
                // Unformatted number
                stringFormat = @"{0}";
            }

            // Apply the numeric options from the column or from the portal settings
            if (column.FormatOptions == NumberFormatOptions.Custom)
            {
                newNumberFormat.NumberDecimalDigits = column.Decimals;
                newNumberFormat.NumberGroupSeparator = column.UseNumberGroupSeparator ? column.NumberGroupSeparator ?? string.Empty : string.Empty;
            }
            else if (column.FormatOptions == NumberFormatOptions.None)
            {
                // With no options, the decimals follow the value itself, so 1.25 is shown with 2
                // places.
                newNumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(value);
            }
            else
            {
                // Portal settings are fetched once and cached in a static field for later calls.
                portalSettings ??= ModuleSettingsAccessor<PortalSettings>.GetSettings();

                switch (portalSettings.NumberFormatSource)
                {
                    case NumberFormatSource.Define:
                        newNumberFormat.NumberDecimalDigits = portalSettings.DefaultNumberDecimalDigits;
                        newNumberFormat.NumberGroupSeparator = portalSettings.NumberGroupSeparator ?? string.Empty;
                        break;

                    default:
                        if (column.NumberFormat != NumberFormat.Other && column.NumberFormat != default(NumberFormat))
                        {
                            // When the portal does not define digits, formatted columns use the
                            // culture's currency decimal count. Unformatted columns keep the
                            // culture default.
                            newNumberFormat.NumberDecimalDigits = newNumberFormat.CurrencyDecimalDigits;
                        }
                        break;
                }
            }

            // value cannot be null here, because null returned early above.
            return value == null ? string.Empty : string.Format(newNumberFormat, stringFormat, value);
        }

        public static string GetFormattedDateTimeFieldValue(object value, ReportColumnInfo column)
        {
            if (value == null)
                return null;

            var valueToFormat = Convert.ToDateTime(value);
            // The user culture is cloned so formatting cannot change the shared instance.
            CultureInfo culture = (CultureInfo)UserContextHolder.GetRootUserContext().GetUserCulture().Clone();
            try
            {
                if (column != null && column.DateTimeFormat == DateTimeFormat.Other)
                {
                    if (string.IsNullOrEmpty(column.StringFormat))
                    {
                        return CultureHelper.DateTimeFormatting(valueToFormat, DateTimeFormat.ShortDateTime, culture);
                    }

                    try
                    {
                        // A custom pattern is applied with the current thread culture, not the
                        // user culture cloned above.
                        return valueToFormat.ToString(column.StringFormat);
                    }
                    catch
                    {
                        return "Invalid Date Format";
                    }
                }

                return CultureHelper.DateTimeFormatting(valueToFormat, column == null ? DateTimeFormat.ShortDate : column.DateTimeFormat, culture);
            }
            catch (Exception)
            {
                // If culture formatting fails, a fixed invariant-style pattern is used so the cell
                // still shows a date.
                return valueToFormat.ToString("MM-dd-yyyy tt h:mm:ss");
            }
        }

        /// <summary>
        /// Based on the value, return the display&url which are separated by the split token.
        /// </summary>
        public static string GetLinkFieldData(ReportColumnInfo columnInfo, DataPair pair, ReportRow row, bool isInDesignMode = false)
        {
            // For image values, the image URL is used as the link text source. In design mode the
            // links are rendered without actions.
            return GetInlineFieldText(pair.OutputValue is ReportImageData ? ((ReportImageData)pair.OutputValue)?.ImageUrl : pair.OutputValue.ToString(), row.RowId, columnInfo, !isInDesignMode);
        }

        /// <summary>
        /// Given a reportaction realted platform URL, it will figure out whether it's for URL or Flow
        /// </summary>
        public static PlatformUrlActionType GetPlatformActionType(string platformUrl)
        {
            PlatformUrlActionType actionType = PlatformUrlActionType.Unkown;

            Uri testUri;
            // With UriKind.RelativeOrAbsolute almost any non-empty string parses. So Unknown in
            // practice means null, empty or unparseable input.
            if (!string.IsNullOrEmpty(platformUrl) && Uri.TryCreate(platformUrl, UriKind.RelativeOrAbsolute, out testUri))
            {
                string scheme = null;
                string host = null;
                try
                {
                    scheme = testUri.Scheme;
                }
                catch (InvalidOperationException)
                {
                    // nothing to do.  just guard against scenarios where a valid URI scheme doesn't actually have a host.
                }
                try
                {
                    host = testUri.Host;
                }
                catch (InvalidOperationException)
                {
                    // nothing to do.  just guard against scenarios where a valid URI scheme doesn't actually have a host.
                }

                // Scheme and Host are read again here even though the guarded copies were taken
                // above. The null checks on the copies ensure those reads already succeeded once.
                // A relative URI throws on Scheme, which leaves scheme null and skips this branch.
                if (scheme != null && host != null && string.Compare("reportaction", testUri.Scheme, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare("flow", testUri.Host, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        actionType = PlatformUrlActionType.RunFlow;
                    } // "url" case
                    else if (string.Compare("url", testUri.Host, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        actionType = PlatformUrlActionType.OpenUrl;
                    }
                }

                // this is how we used to determine the type, by looking for the URL_TEXT_SEPARATOR.
                if (actionType == PlatformUrlActionType.Unkown)
                {
                    if (platformUrl.Contains(URL_TEXT_SEPARATOR))
                    {
                        actionType = PlatformUrlActionType.Default;
                    }
                    else if (testUri != null)
                    {
                        // This is the last case when we failed all the above tries.
                        actionType = PlatformUrlActionType.Default;
                    }
                }
            }

            return actionType;
        }

        public static string GetInlineFieldText(string platformURL, int rowID, ReportColumnInfo columnInfo, bool includeAction = true)
        {
            string fieldPreFormattedText = platformURL;
            int textSeparatorIndex = fieldPreFormattedText.IndexOf(URL_TEXT_SEPARATOR);

            // The "url" + separator + "text" form is handled first. A non-empty url always returns
            // an anchor here, and the href is dropped when the target is a non-http(s) absolute
            // scheme. An empty url, or an exception, falls through to the action-type handling
            // below.
            if (textSeparatorIndex > -1)
            {
                string url = fieldPreFormattedText.Substring(0, textSeparatorIndex);
                string displayText = fieldPreFormattedText.Substring(textSeparatorIndex + URL_TEXT_SEPARATOR.Length);

                try
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (!IsLinkTargetAllowed(url))
                        {
                            return string.Format("<a class='ReportInlineUrlField'>{0}</a>", WebUtility.HtmlEncode(displayText));
                        }
                        return string.Format("<a class='ReportInlineUrlField' href='{0}' target='_blank'>{1}</a>", WebUtility.HtmlEncode(url), WebUtility.HtmlEncode(displayText));
                    }
                }
                catch
                {
                    // If the url cannot be created, there is nothing we want to do. 
                }
            }

            var actionType = GetPlatformActionType(platformURL);

            // handle Run Flow platform URL.
            if (actionType == PlatformUrlActionType.RunFlow)
            {
                IDictionary<string, string> urlParameters = BuildParameters(platformURL);

                string flowID = urlParameters.ContainsKey("id") ? urlParameters["id"] : null;
                string showUIString = urlParameters.ContainsKey("showUI") ? urlParameters["showUI"] : null;
                string displayText = urlParameters.ContainsKey("text") ? urlParameters["text"] : string.Empty;

                string flowIdToRun = flowID;
                bool showUI = false;
                // A missing or empty showUI defaults to true. A value that is present but not a
                // valid boolean leaves it false.
                if (!string.IsNullOrEmpty(showUIString))
                {
                    bool showUITemp;
                    if (bool.TryParse(showUIString, out showUITemp))
                    {
                        showUI = showUITemp;
                    }
                }
                else
                {
                    showUI = true;
                }

                var runFlowAnchor = string.Empty;
                if (includeAction)
                {
                    runFlowAnchor = string.Format("<a class='ReportInlineUrlField run-flow-inline-field' flowId='{0}' rowId='{1}' showUI='{2}'>{3}</a>", WebUtility.HtmlEncode(flowIdToRun), rowID, showUI.ToString().ToLower(), WebUtility.HtmlEncode(displayText));
                }
                else
                {
                    runFlowAnchor = string.Format("<a class='ReportInlineUrlField'>{0}</a>", WebUtility.HtmlEncode(displayText));
                }

                return runFlowAnchor;
            }

            if (actionType == PlatformUrlActionType.OpenUrl)
            {
                IDictionary<string, string> urlParameters = new Dictionary<string, string>();

                string query = null;

                // UriBuilder throws on strings it cannot turn into a URI. That exception is not
                // caught here.
                UriBuilder uri = new UriBuilder(platformURL);
                // Query includes the leading "?", so a length of 1 means an empty query.
                if (uri.Query.Length > 1)
                {
                    query = uri.Uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
                }

                if (!string.IsNullOrEmpty(query))
                {
                    string targetKey = "target=", labelKey = "text=";
                    int targetKeyIdx = query.IndexOf(targetKey), labelKeyIdx = query.IndexOf(labelKey);

                    if (targetKeyIdx > -1)
                    {
                        string targetKeyValue = null;
                        if (targetKeyIdx < labelKeyIdx)
                        {
                            // When the target precedes the text key, this keeps everything from
                            // the target key up to the separator just before the text key. With
                            // "target=a&text=b", the target key sits at 0 and the text key at 9.
                            // The call takes 8 characters, "target=a", and the key prefix is then
                            // removed.
                            targetKeyValue = query.Substring(targetKeyIdx, labelKeyIdx - targetKeyIdx - 1);
                        }
                        else
                        {
                            targetKeyValue = query.Substring(targetKeyIdx);
                        }
                        // Not doint uri decoding, because form would do it before invoking the particular target.    
                        urlParameters.Add("target", targetKeyValue.Substring(targetKey.Length));
                    }
                    if (labelKeyIdx > -1)
                    {
                        string labelKeyValue = null;
                        if (labelKeyIdx < targetKeyIdx)
                        {
                            // The length argument here counts from the label key, so the value
                            // ends at the separator just before the target key.
                            labelKeyValue = query.Substring(labelKeyIdx, targetKeyIdx - labelKeyIdx - 1);
                        }
                        else
                        {
                            labelKeyValue = query.Substring(labelKeyIdx);
                        }
                        urlParameters.Add("text", labelKeyValue.Substring(labelKey.Length));
                    }
                }

                string openUrlIn = urlParameters.ContainsKey("target") ? urlParameters["target"] : null;
                string displayText = urlParameters.ContainsKey("text") ? urlParameters["text"] : string.Empty;

                string showPopup = urlParameters.ContainsKey("showPopup") ? urlParameters["showPopup"] : null;
                bool isPopup = false;
                // The value is left false when showPopup is missing, empty or not a boolean. Only
                // a parsed "true" opens the sized popup window. urlParameters is filled only with
                // "target" and "text" above, so this lookup finds nothing in the code shown here.
                if (!(string.IsNullOrEmpty(showPopup) || !bool.TryParse(showPopup, out var isPopupTemp)))
                {
                    isPopup = isPopupTemp;
                }

                var popupOptions = string.Empty;
                if (isPopup)
                {
                    popupOptions = string.Format(", 'directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=yes,width=800,height=600'");
                }

                string onClickJS = string.Empty;
                // An empty or null target passes IsLinkTargetAllowed. The link is then still wired
                // to window.open with an empty address.
                if (includeAction && IsLinkTargetAllowed(openUrlIn))
                {
                    string target = "_blank";
                    OpenURLInlineField fieldInfo = columnInfo?.InlineField as OpenURLInlineField;
                    if (fieldInfo != null && fieldInfo.UseExistingWindow)
                    {
                        target = fieldInfo.WindowName;
                    }

                    // JavaScriptStringEncode escapes the values for the quoted JS literals. The
                    // whole script is HTML-encoded again afterwards because it is placed inside a
                    // double-quoted onclick attribute.
                    string javascipt = "window.open('" + HttpUtility.JavaScriptStringEncode(openUrlIn) + "', '" + HttpUtility.JavaScriptStringEncode(target) + "' " + popupOptions + ")";
                    onClickJS = string.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", WebUtility.HtmlEncode(javascipt), WebUtility.HtmlEncode(displayText));
                }
                else
                {
                    onClickJS = string.Format("<a class='ReportInlineUrlField'>{0}</a>", WebUtility.HtmlEncode(displayText));
                }

                return onClickJS;
            }

            // Fall back: as it cannot parse the platformURL as either "Run Flow" or "Open URL" type of action. 
            // We would like to just handle it as an anchor tag, still consider it as all right. 
            // Somebody might have other style of using actionurl. 
            if (actionType == PlatformUrlActionType.Default)
            {
                string fullyFormedPlatformURl = string.Empty;
                // Reached for addresses that contain the separator with an empty or unusable url
                // part, which GetPlatformActionType classes as Default.
                if (platformURL.IndexOf(URL_TEXT_SEPARATOR) > -1)
                {
                    string separator = URL_TEXT_SEPARATOR;
                    int separatorIdx = platformURL.IndexOf(separator);
                    string real_url = platformURL.Substring(0, separatorIdx);
                    string displayText = platformURL.Substring(separatorIdx + separator.Length);

                    if (includeAction && !string.IsNullOrEmpty(real_url) && IsLinkTargetAllowed(real_url))
                    {
                        string onClickJS = string.Format("window.open('{0}', '_blank');", HttpUtility.JavaScriptStringEncode(real_url));
                        fullyFormedPlatformURl = string.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", WebUtility.HtmlEncode(onClickJS), WebUtility.HtmlEncode(displayText));
                    }
                    else
                    {
                        fullyFormedPlatformURl = string.Format("<a class='ReportInlineUrlField'>{0}</a>", WebUtility.HtmlEncode(displayText));
                    }
                    return fullyFormedPlatformURl;
                }
                else
                {
                    // Have no more better choice, downgrade the platformUrl to display string to keep it useful.  
                    if (IsGeneralUrlValid(platformURL))
                    {
                        if (includeAction)
                        {
                            string onClickJS = string.Format("window.open('{0}', '_blank');", HttpUtility.JavaScriptStringEncode(platformURL));
                            fullyFormedPlatformURl = string.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", WebUtility.HtmlEncode(onClickJS), WebUtility.HtmlEncode(platformURL));
                        }
                        else
                        {
                            fullyFormedPlatformURl = string.Format("<a class='ReportInlineUrlField'>{0}</a>", WebUtility.HtmlEncode(platformURL));
                        }
                    }
                    else
                    {
                        // Text that is not an absolute http(s) URL is shown as an encoded plain
                        // span, never as a link.
                        fullyFormedPlatformURl = string.Format("<span>{0}</span>", WebUtility.HtmlEncode(platformURL));
                    }
                    return fullyFormedPlatformURl;
                }

            }

            // Gracefully exit, return a display-only version.
            return WebUtility.HtmlEncode(platformURL);
        }


        public static IDictionary<string, string> BuildParameters(string platformUrl)
        {
            IDictionary<string, string> urlParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            string query = null;
            if (!string.IsNullOrEmpty(platformUrl))
            {
                UriBuilder uri = new UriBuilder(platformUrl);
                if (uri.Query.Length > 1)
                {
                    query = uri.Uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
                }

                if (!string.IsNullOrEmpty(query))
                {
                    urlParameters = query.UriQueryToDictionary();
                }
            }
            return urlParameters;
        }

        // Important enough, it's totally decoupled from some application specific scheme, because including but not limited to url defination coming from designer could be totally customized. 
        private static bool IsGeneralUrlValid(string url)
        {
            // Only absolute http and https addresses count as valid. Relative and other schemes
            // are rejected.
            if (Uri.TryCreate(url, UriKind.Absolute, out var testedUri))
            {
                return testedUri.Scheme == Uri.UriSchemeHttp || testedUri.Scheme == Uri.UriSchemeHttps; ;
            }
            return false;
        }

        // A link target is either relative (no scheme before the first path, query or fragment character) or a general http(s) URL.
        private static bool IsLinkTargetAllowed(string url)
        {
            if (string.IsNullOrEmpty(url))
                return true;

            // The text before the first ':' counts as a scheme only if no '/', '?' or '#' comes
            // before it. For example, "a/b:c" is treated as relative and allowed. "javascript:x"
            // goes on to the http(s) check and is rejected.
            int schemeEnd = url.IndexOf(':');
            if (schemeEnd < 0)
                return true;

            // This ordering check keeps paths or queries that contain a colon, such as
            // "/page?t=10:30", from being read as a scheme.
            int pathStart = url.IndexOfAny(new[] { '/', '?', '#' });
            if (pathStart > -1 && pathStart < schemeEnd)
                return true;

            return IsGeneralUrlValid(url);
        }

        private static string GetActualFieldname(string fieldName)
        {
            // The part before the first splitter is the field name. A leading splitter makes the
            // first non-empty piece the result.
            if (fieldName.Contains(NAME_INDEX_SPLITTER))
            {
                var splitFieldName = fieldName.Split(new[] { NAME_INDEX_SPLITTER }, StringSplitOptions.RemoveEmptyEntries);
                return splitFieldName[0];
            }

            return fieldName;
        }

        private static string GetSixDigitHexColorCode(string colorCode)
        {
            if (!string.IsNullOrEmpty(colorCode) && colorCode.Contains("#"))
            {
                // Longer codes, for example the 9-character "#AARRGGBB", have the two characters
                // after '#' removed, giving "#RRGGBB". This happens only when the rest parses as
                // hex.
                if (colorCode.Length > 7)
                {
                    int val;
                    if (int.TryParse(colorCode.Remove(0, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
                    {
                        return colorCode.Remove(1, 2);
                    }
                }
            }
            return colorCode;
        }

        private static string GetFontAttributes(LabelAttributes labelAttributes)
        {
            if (labelAttributes == null)
                return string.Empty;

            var toReturn = "";
            if (labelAttributes.IsBold)
                toReturn += "font-weight: bold;";
            if (labelAttributes.IsItalic)
                toReturn += "font-style: italic;";
            if (labelAttributes.IsUnderlined)
                toReturn += "text-decoration: underline;";
            //will handle Left, right and center in another way.
            toReturn += String.Format("font-size:{0}px; font-family:{1};color:{2}", labelAttributes.FontSize, labelAttributes.FontFamily, labelAttributes.LabelColor.ColorName);

            return toReturn;
        }

        /// <summary>
        /// Gets the grid view result data.
        /// </summary>
        /// <param name="reportViewContext">The report view context.</param>
        /// <param name="selectionParams">The selection params.</param>
        /// <param name="isInDesignMode">Whether it's running in designer</param>
        /// <returns>An report view structure that can used to GridViewResultData's constructor.</returns>
        public static GridViewResultData GetGridViewResultData(ReportViewContext reportViewContext, DataPair[] selectionParams, bool isInDesignMode = false)
        {
            GridViewRowsData gridRows = GetGridViewData(reportViewContext, reportViewContext.ReportViewResult.Rows, selectionParams, isInDesignMode);

            return new GridViewResultData(reportViewContext, gridRows);
        }
    }
}
