/*
 * Tells a chart type picker which chart types it may switch between. The current type of the
 * edited ChartRuntimeConfig selects a family, and the editor gets that family's types with display
 * names in the same order.
 */
using System.Collections.Generic;
using TorveNor.Design.Charts;
using TorveNor.Design.Report;

namespace TorveNor.Design.Properties.Attributes
{
    public class ChartTypePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private static string EDITOR_NAME = "ChartTypePickerEditor";
        
        public ChartTypePickerEditorAttribute() : base(EDITOR_NAME, EDITOR_NAME) { }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // A null target falls back to Bars, so a missing config shows the bar family.
            var chartType = ((ChartRuntimeConfig)target)?.ChartType ?? ChartType.Bars;
            Dictionary<string, object> data = new Dictionary<string, object>();
            switch (chartType)
            {
                case ChartType.Pies:
                case ChartType.Ring:
                    // Pies and Ring form one family, so a Ring chart is offered Ring and Pies,
                    // named "Ring" and "Pies".
                    data["CompatibleChartTypes"] = new [] { ChartType.Ring, ChartType.Pies };
                    data["ChartTypeNames"] = new[] { "Ring", "Pies" };
                    break;
                case ChartType.Bars:
                case ChartType.StackedBars:
                case ChartType.Columns:
                    data["CompatibleChartTypes"] = new[] { ChartType.Bars, ChartType.StackedBars, ChartType.Columns };
                    data["ChartTypeNames"] = new [] { "Bar", "Stacked Bar", "Columns"};
                    break;
                case ChartType.Lines:
                case ChartType.Areas:
                case ChartType.Bubbles:
                case ChartType.Dots:
                    data["CompatibleChartTypes"] = new[] { ChartType.Dots, ChartType.Areas, ChartType.Lines, ChartType.Bubbles };
                    data["ChartTypeNames"] = new[] { "Dots", "Areas", "Lines", "Bubbles"};
                    break;
                // Bullet adds neither key, so it returns an empty dictionary, while unknown types
                // get both keys with empty arrays.
                case ChartType.Bullet:
                    break;
                default:
                    data["CompatibleChartTypes"] = new ChartType[0];
                    data["ChartTypeNames"] = new string[0];
                    break;
            }

        return data;
    }
    }
}
