/*
 * Draws a bar split into coloured segments, one per entry in Series, each as wide as its share of
 * the series total. RenderBar rebuilds the segments in a grid and then sizes the inherited
 * indicator and overlay to the bar's value. UpdateStackColors recolours existing segments without
 * a rebuild. Colours come from SeriesColors by index, and a segment with no matching colour gets
 * no brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    [TemplatePart(Name = "SeriesHost", Type = typeof(Grid))]
    public class CompositeBar : Bar
    {
        #region Fields
        List<Tuple<string, double>> series;
        Grid seriesHost;
        #endregion

        #region Constructor

        public CompositeBar()
        {
            series = new List<Tuple<string, double>>();
            ThemeManager.SetStyleKey(this, "ChartsPrimitives.Bar");
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Returns the underlying series data used when rendering this composite bar.
        /// </summary>
        public List<Tuple<string, double>> Series
        {
            get { return series; }
        }

        public bool FullWidth { get; set; } = false;

        #endregion

        #region Public methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            seriesHost = (Grid)GetTemplateChild("SeriesHost");
            // Clears the indicator's own fill, leaving the colour to the series segments.
            if (indicator != null) indicator.Background = null;
        }

        internal DesignerColor[] SeriesColors { get; set; }

        /// <summary>
        /// Does nothing unless the host exists and there are at least as many segments and colours
        /// as series entries.
        /// </summary>
        internal void UpdateStackColors()
        {
            if (seriesHost == null) return;
            if (seriesHost.Children.Count < series.Count) return;
            if (ArrayUtilities.IsEmpty(this.SeriesColors)) return;
            if (this.SeriesColors.Length < this.Series.Count) return;

            for(int q=0; q<series.Count; q++)
            {
                ((Border)seriesHost.Children[q]).Background = GetBrushByIndex(q);
            }
        }
        
        #endregion

        protected override void RenderBar(double value)
        {
            if (seriesHost != null)
            {
                seriesHost.Children.Clear();
                seriesHost.ColumnDefinitions.Clear();

                // Star widths come from each value's share: values 2 and 6 sum to 8 and give 0.25*
                // and 0.75*. With a sum of 0, every segment gets 1* and an equal width.
                double totalSum = Series.Sum(item => item.Item2);

                for (int i = 0; i < series.Count; i++)
                {
                    Tuple<string, double> data = series[i];

                    double widthByPercentage = totalSum != 0 ? data.Item2 / totalSum : 1;
                    seriesHost.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(widthByPercentage, System.Windows.GridUnitType.Star),
                    });

                    // Only the last segment gets rounded right corners, matching the indicator's
                    // rounded right end.
                    Border barPart = new Border
                    {
                        Background = GetBrushByIndex(i),
                        CornerRadius = i == series.Count -1 ?
                            new CornerRadius(0, 3, 3, 0) :
                            new CornerRadius(0),
                    };

                    barPart.SetValue(Grid.ColumnProperty, i);
                    seriesHost.Children.Add(barPart);
                }
            }
            
            // With FullWidth, any positive value fills the whole container; zero and negative
            // values are left as they are.
            if(FullWidth && value > 0){
                value = 1;
            }

            // The value is a fraction of the container width: 0.5 on a container 300 wide gives
            // 150.
            indicator.Width = overlay.Width = value * container.ActualWidth;
            indicator.CornerRadius =
                overlay.CornerRadius =
                    new CornerRadius(0, 3, 3, 0);

            indicator.SetValue(Grid.ColumnSpanProperty, 2);
            overlay.SetValue(Grid.ColumnSpanProperty, 2);

            indicator.HorizontalAlignment = overlay.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Returns null, so no background, when no colours are set or the index is past the end of
        /// SeriesColors.
        /// </summary>
        Brush GetBrushByIndex(int index)
        {
            if (ArrayUtilities.IsEmpty(this.SeriesColors)) return null;
            if (this.SeriesColors.Length <= index) return null;

            return ColorUtilities.GetBrush(this.SeriesColors[index]);
        }
    }
}
