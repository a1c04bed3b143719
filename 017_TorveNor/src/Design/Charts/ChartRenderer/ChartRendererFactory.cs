/*
 * Gives one shared renderer instance per renderer type, created on first use of Instance.
 * Instances are reused across exports, so renderers must keep no per-export state.
 */
using System;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using Aspose.Cells.Charts;
using TorveNor.Design.Page;
using TorveNor.Design.Report;
using Aspose.Cells;

namespace TorveNor.Design.Charts.ChartRenderer
{
    public class ChartRendererFactory<T> where T : IChartRenderer, new ()
    {
        /// <summary>
        /// Lazy's default mode builds the instance once, even when several threads ask for it at
        /// the same time.
        /// </summary>
        private static readonly Lazy<T> instance = new Lazy<T>(() =>new T() );

        public static T Instance { get { return instance.Value; } }
    }
}
