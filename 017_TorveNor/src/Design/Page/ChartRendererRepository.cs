/*
 * Maps each chart type to one renderer in a static dictionary shared by all callers; a lookup for
 * an unregistered type returns null rather than throwing.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Report;
using TorveNor.Design.Page.Layouts;
namespace TorveNor.Design.Page
{
    public static class ChartRendererRepository
    {
        static Dictionary<ChartType, IChartRenderer> repository = new Dictionary<ChartType, IChartRenderer>();
        public static void RegisterRenderer(ChartType chartType, IChartRenderer renderer)
        {
            if (renderer == null)
                throw new ArgumentNullException("renderer");
            // Indexer assignment replaces any renderer already registered for the type instead of
            // throwing.
            repository[chartType] = renderer;
        }
        public static IChartRenderer GetRenderer(ChartType chartType)
        {
            if (repository.ContainsKey(chartType))
            {
                return repository[chartType];
            }
            return null;
        }
    }
}
