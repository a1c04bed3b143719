/*
 * Describes one chart in a report's output and renders it through a renderer chosen by OutputType.
 * Most settings are auto-properties marked [WritableValue]. Culture is the exception: it is stored
 * through its marked backing field, and the getter falls back to the invariant culture.
 * GetChartOutputImage is the only behavior. It can apply a caller's size for a single render and
 * always puts the stored size back afterward.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Page;
using NorbeTix.UI.Utilities;
using System.Collections.Generic;
using System.Globalization;

namespace TorveNor.Design.Report
{
    [Writable]
    public class ChartOutputData
    {
        [WritableValue]
        private CultureInfo culture;

        /// <summary>
        /// These assignments only restate the default of decimal?, so a new chart starts with
        /// neither bound set.
        /// </summary>
        public ChartOutputData()
        {
            this.MinValue = null;
            this.MaxValue = null;
        }

        [WritableValue]
        public string Title { get; set; }

        [WritableValue]

        public DynamicDataRow[] ChartDataSource { get; set; }

        [WritableValue]
        public DynamicDataRow ExtraSettings { get; set; }

        [WritableValue]
        public ChartType OutputType { get; set; }

        [WritableValue]

        public int Width { get; set; }

        [WritableValue]
        public int Height { get; set; }

        [WritableValue]
        public ChartLegendPosition LegendPosition { get; set; }

        [WritableValue]

        public DesignerColor ElementsBorderColor { get; set; }

        /// <summary>
        /// A null stored culture reads back as CultureInfo.InvariantCulture, so callers never get
        /// null from this getter.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return this.culture ?? CultureInfo.InvariantCulture;
            }
            set
            {
                this.culture = value;
            }
        }

        [WritableValue]
        public decimal? MaxValue { get; set; }

        [WritableValue]
        public decimal? MinValue { get; set; }

        [WritableValue]
        public bool ShowDataTable { get; set; }

        [WritableValue]
        public ChartLabelType ChartLabelType { get; set; }

        [WritableValue]
        public ChartLabelType ChartLegentType { get; set; }

        /// <summary>
        /// Overrides change Width and Height on this instance itself, because the renderer reads
        /// the size from the object it is given. Example: with Width 400 and overrideWidth 800, the
        /// renderer sees 800, and Width is 400 again after the call.
        /// </summary>
        public IEnumerable<byte[]> GetChartOutputImage(int? overrideWidth = null, int? overrideHeight = null)
        {
            int originalWidth = this.Width, originalHeight = this.Height;
            try
            {
                if (overrideWidth != null)
                    this.Width = overrideWidth.Value;
                if (overrideHeight != null)
                    this.Height = overrideHeight.Value;

                // When ChartRendererRepository has no renderer for OutputType, the method returns
                // null instead of an empty sequence.
                IChartRenderer renderer = ChartRendererRepository.GetRenderer(this.OutputType);
                if (renderer != null)
                {
                    return renderer.RenderChart(this);
                }
                return null;
            }
            finally
            {
                // Running in finally restores the caller's size even if lookup or rendering
                // throws.
                this.Width = originalWidth;
                this.Height = originalHeight;
            }
        }
    }

}
