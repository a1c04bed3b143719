/*
 * Maps each ChartType offered for manual chart configuration to its display name. The table is
 * built once in the static constructor. AddChartDialogContent uses it as the default known-charts
 * list when none is given.
 */
using TorveNor.Design.Report;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ChartHost
    {
        /// <summary>
        /// All known charts for manual chart configuration.
        /// </summary>
        private static readonly Dictionary<ChartType, string> knownCharts;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each ChartType may be listed only once; a
        /// repeat would make type initialization fail.
        /// </summary>
        static ChartHost()
        {
            knownCharts = new Dictionary<ChartType, string>();
            knownCharts.Add(ChartType.Areas, "Areas");
            knownCharts.Add(ChartType.Bubbles, "Bubbles");
            knownCharts.Add(ChartType.Bars, "Bars");
            knownCharts.Add(ChartType.Bullet, "Bullet");
            knownCharts.Add(ChartType.Columns, "Columns");
            knownCharts.Add(ChartType.Counter, "Counter");
            knownCharts.Add(ChartType.Counters, "Counters");
            knownCharts.Add(ChartType.Dots, "Dots");
            knownCharts.Add(ChartType.Gauges, "Gauge");
            knownCharts.Add(ChartType.Lines, "Lines");
            knownCharts.Add(ChartType.MixedBars, "Mixed Bars");
            knownCharts.Add(ChartType.SimpleBars, "Simple Bars");
            knownCharts.Add(ChartType.StackedBars, "Stacked Bars");
            knownCharts.Add(ChartType.WinLossBars, "Win Loss Bars");
            knownCharts.Add(ChartType.Pies, "Pie");
            knownCharts.Add(ChartType.Ring, "Ring");
        }

        /// <summary>
        /// The shared dictionary itself is returned, so any change a caller makes is seen by every
        /// later reader.
        /// </summary>
        public static Dictionary<ChartType, string> KnownCharts
        {
            get { return knownCharts; }
        }
    }
}
