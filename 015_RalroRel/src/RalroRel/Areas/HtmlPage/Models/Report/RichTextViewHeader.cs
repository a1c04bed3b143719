/*
 * Describes one header of a rich text view: its id, row and group positions, font sizes,
 * indentation, group-by pairs, aggregation keys and data, and a flag for using aggregations.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class RichTextViewHeader
    {
        public string Id { get; set; }
        public int RowIndex { get; set; }
        public int GroupIndex { get; set; }
        /// <summary>
        /// Both integer arrays are null until set; nothing here ties their lengths to each other.
        /// </summary>
        public int[] FontSizes { get; set; }
        public int[] SubLevelIndentionData { get; set; }
        public DataPair[] GroupByData { get; set; }
        public string []AggKey { get; set; }
        public AggregationDataInfo AggregatedData { get; set; }
        public bool UseAggregationsInTextViews { get; set; }
    }
}
