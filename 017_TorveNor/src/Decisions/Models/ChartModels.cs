/*
 * Holds the request data for building and drilling into charts, and turns aggregated data items
 * into plot points. ChartArrayModel carries a chart's settings and resolves its series names from
 * whichever of three sources is filled. ChartDrilldownModel carries the report context and
 * identifiers of a drilldown. ChartAggregatedItem copies one AggregatedDataItem, optionally
 * shortening its label for display, and uses the item's row and column intersection to build a
 * path-shaped key and a readable title from the parent chains.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Chart;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ChartType = TorveNor.Design.Report.ChartType;

namespace Decisions.Models
{
    public class ChartArrayModel
    {
        public string OldContextId { get; set; }
        public ChartType ChartType { get; set; }
        public bool UseMatrixAssource { get; set; }
        public bool IsFromRowDimension { get; set; }
        public string OutputName { get; set; }
        public List<string> ChartSeries { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public List<string> SeriesInfo { get; set; }
        public string SeriesName { get; set; }
        public List<string> GroupingField { get; set; }
        public string AvailabelSeriesName { get; set; }
        public SubCalcFieldDefinition[] FieldsDefinition { get; set; }
        public bool UseUserDefinedColors { get; set; }
        public DataPair[] UserDefinedColors { get; set; }
        public string ReportContextId { get; set; }
        public bool IsInDesignMode { get; set; }
        public int LimitInRows { get; set; }

        /// <summary>
        /// Sources are checked in a fixed order: FieldsDefinition, then SeriesInfo, then
        /// AvailabelSeriesName. The first non-null one wins, so an empty FieldsDefinition array
        /// gives an empty result without falling through. The name string is split on "|~|" with
        /// empty entries dropped, so "A|~||~|B" gives ["A", "B"]. When all three are unset the
        /// result is null.
        /// </summary>
        public string[] GetSeries()
        {
            if (FieldsDefinition != null)
                return FieldsDefinition.Select(s => s.OutputName).ToArray();
            if (SeriesInfo != null)
                return SeriesInfo.ToArray();
            if (!string.IsNullOrWhiteSpace(AvailabelSeriesName))
                return AvailabelSeriesName.Split(new string[] { "|~|" },
                    StringSplitOptions.RemoveEmptyEntries);
            return null;
        }
    }

    /// <summary>
    /// Model for chart drilldown requests.
    /// </summary>
    public class ChartDrilldownModel
    {
        public ReportViewContext ReportContext { get; set; }
        public string ChardID { get; set; }
        public string ChartInstanceID { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public bool UseMatrixAsSource { get; set; }
        public string OldContextId { get; set; }
        public bool PutAnyGroupOverXIntoOtherCategory { get; set; }
        public int GroupsOverXCount { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// DTO for chart plot data.
    /// </summary>
    public class ChartAggregatedItem
    {
        public string Label { get; private set; }
        public string DisplayLabel { get; private set; }
        public object Value { get; private set; }
        public bool Navigable { get; private set; }

        private string colorString;
        /// <summary>
        /// This is the only member that can be set after construction. The constructor leaves it
        /// null, so the caller assigns the color afterwards.
        /// </summary>
        public string ColorString
        {
            get { return colorString; }
            set { colorString = value; }
        }

        public string IntersectionDataKey { get; private set; }
        public string Title { get; private set; }
        public string RowName { get; private set; }
        public string ColumnName { get; private set; }

        /// <summary>
        /// When shortenLabelsAt is zero or negative, or the label already fits, the label is used
        /// as is. For example, shortenLabelsAt 20 with a longer label calls CreateShortVariableName
        /// with 20, 7 and 12, which are 35% and 60% of the limit, truncated to int. Item and its
        /// Label must be non-null here, because both are read directly.
        /// </summary>
        public ChartAggregatedItem(AggregatedDataItem item, int shortenLabelsAt = 0)
        {
            this.IntersectionDataKey = GenerateKey(item);
            this.Label = item.Label;
            this.DisplayLabel = shortenLabelsAt <= 0 || item.Label.Length <= shortenLabelsAt ? 
                                    item.Label : 
                                    TorveNor.StringUtils.CreateShortVariableName(
                                        item.Label, shortenLabelsAt, (int)(shortenLabelsAt * 0.35), (int)(shortenLabelsAt * 0.6), false);
            this.Value = item.Value;
            this.Navigable = item.Navigable;

            // A missing intersection, or a missing row or column in it, gives an empty name rather
            // than null.
            this.RowName = item.Intersection != null && item.Intersection.Row != null ? item.Intersection.Row.Name : string.Empty;
            this.ColumnName = item.Intersection != null && item.Intersection.Column != null ? item.Intersection.Column.Name : string.Empty; 

            this.SetTitle(item.Intersection);
        }

        /// <summary>
        /// Generates additional unique identifier for the clicked segment.
        /// </summary>
        /// <param name="item">The item - value pair for the chart segment.</param>
        /// <returns>String for the unique key.</returns>
        public static string GenerateKey(AggregatedDataItem item)
        {
            // A column is required for a key. The row is optional and becomes an empty segment.
            if (item == null || item.Intersection == null || item.Intersection.Column == null)
                return string.Empty;

            var baseColumnName = item.Intersection.Column.Name;
            var itemRowName = item.Intersection.Row?.Name ?? string.Empty;

            // For column "Sales", row "East", Path ["A"] and Label "B", this builds
            // "chart_unique_path/Sales/East/A/B". Without a row it builds
            // "chart_unique_path/Sales//A/B".
            var sb = new StringBuilder("chart_unique_path");
            sb.AppendFormat("/{0}/{1}", baseColumnName, itemRowName);
            // A null Path counts as empty, so the label is always the last segment.
            foreach (var name in (item.Path ?? new string[] { }).Concat(new string[] { item.Label }))
                sb.AppendFormat("/{0}", name);

            return sb.ToString();
        }

        /// <summary>
        /// Sets the Title to string representing data intersection.
        /// </summary>
        /// <param name="intersection">The data intersection for the chart segment.</param>
        private void SetTitle(IntersectionData intersection)
        {
            // Without an intersection the title is empty; a missing column or row gives an empty
            // part.
            if (intersection == null)
            {
                this.Title = string.Empty;
                return;
            }

            // Each ancestor is put in front of the name built so far. A column "Q1" whose parent
            // is "Year" becomes "Year > Q1". A null column skips the loop and leaves the name
            // null.
            var columnName = intersection.Column?.Name;
            for (var parent = intersection.Column?.Parent; parent != null; parent = parent.Parent)
                columnName = parent.Name + " > " + columnName;

            var rowName = intersection.Row?.Name;
            for (var parent = intersection.Row?.Parent; parent != null; parent = parent.Parent)
                rowName = parent.Name + " > " + rowName;

            // With both parts this gives "Year > Q1 x Sales data". With a row only it gives "Sales
            // data". With a column only it gives "Year > Q1 x  data". When neither part is present
            // it gives " data".
            this.Title = string.Format("{0}{1} data", string.IsNullOrWhiteSpace(columnName) ? string.Empty : string.Format("{0} x ", columnName), string.IsNullOrWhiteSpace(rowName) ? string.Empty : rowName);
        }
    }
}
