/*
 * BarsChartStep is a designer step for bar charts. Its fields marked WritableValue hold the chart
 * settings. The InputData getter declares which inputs the step needs, based on ChartStyle and
 * SpecifyUpperBound. GetDisplayData reads those same input names back and turns them into a
 * LineDefinition array under "Bar Data", giving any line without a color one from the designer's
 * default palette. GetAdditionalData sends the view settings as plain values. Setters that change
 * the input list also raise "InputData", so anything bound to it reads the list again.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class BarsChartStep : BaseChartStep
    {
        /// <summary>
        /// Passed unchanged as "BarWidth" by GetAdditionalData; the setter does no range check, so
        /// the default -1 or any other int goes through as is.
        /// </summary>
        [WritableValue]
        private int barWidth = -1;
        [WritableValue]
        private string xAxisLabel = null;
        [WritableValue]
        private string yAxisLabel = null;
        [WritableValue]
        private TextDisplay showLabel = TextDisplay.No;
        [WritableValue]
        private TextDisplay showValue = TextDisplay.No;
        [WritableValue]
        private ChartOrientation orientation = ChartOrientation.Vertical;
        [WritableValue]
        private bool showGrid = false;
        [WritableValue]
        private bool showLeftAndBottomBorder = true;
        [WritableValue]
        private SeriesChartStyle chartStyle = SeriesChartStyle.SimpleSingleSeries;
        [WritableValue]
        private bool specifyUpperBound = false;


        /// <summary>
        /// Builds the "Bar Data" pair according to ChartStyle. It returns the base pairs first,
        /// then any input named "Upper Bound", then the chart pair last.
        /// </summary>
        public override DataPair[] GetDisplayData(StepStartData data)
        {
            DataPair chartDataPair = new DataPair("Bar Data", null);

            if (this.ChartStyle == SeriesChartStyle.MultipleSeries)
            {
                // For multiple series the input value is passed through untouched. If it is not a
                // LineDefinition array, the color step below is skipped.
                chartDataPair.OutputValue = data["Bar Data"];
            }
            else if (this.ChartStyle == SeriesChartStyle.SimpleSingleSeries)
            {
                // The "as" cast yields null when the value is not a decimal array, and OutputValue
                // then stays null.
                decimal[] decArr = data["Series1"] as decimal[]; ;
                if (decArr != null)
                {
                    LineDefinition line1 = new LineDefinition();
                    // Each decimal becomes one segment in the same order, so {3, 5} gives a single
                    // line with segments of value 3 and 5.
                    line1.SegmentData = decArr.Select((v) => new SegmentData { Value = v }).ToArray();

                    chartDataPair.OutputValue = new LineDefinition[] { line1 };
                }
            }
            else
            {
                // Covers every style other than the two above, which InputData treats as the
                // double-series case. A series that is null or not a decimal array is skipped, so
                // the result holds zero, one or two lines. If only Series2 is present, it becomes
                // the first line and takes the first default color.
                decimal[] decArr1 = data["Series1"] as decimal[];
                decimal[] decArr2 = data["Series2"] as decimal[];

                List<LineDefinition> lines = new List<LineDefinition>();

                if (decArr1 != null)
                {
                    LineDefinition line1 = new LineDefinition();
                    line1.SegmentData = decArr1.Select((v) => new SegmentData { Value = v }).ToArray();

                    lines.Add(line1);
                }

                if (decArr2 != null)
                {
                    LineDefinition line2 = new LineDefinition();
                    line2.SegmentData = decArr2.Select((v) => new SegmentData { Value = v }).ToArray();

                    lines.Add(line2);
                }

                chartDataPair.OutputValue = lines.ToArray();
            }

            // Apply the default colors if a color is not specified
            LineDefinition[] linesArray = chartDataPair.OutputValue as LineDefinition[];
            // Lines are classes and are changed in place, so for multiple series the caller's own
            // LineDefinition objects get their colors filled. The counter moves on for every line,
            // even one that already has a color, so line i takes colors[i % colors.Length]. With
            // three default colors, the fourth line gets colors[0].
            if (linesArray != null)
            {
                DesignerColor[] colors = DesignerSettings.Instance.GetAllDefaultColors();
                int count = 0;
                foreach (LineDefinition line in linesArray ?? new LineDefinition[0])
                {
                    if (line.LineColor==null)
                    {
                        line.LineColor = colors[count];
                    }
                    count++;
                    if (count >= colors.Length)
                        count = 0;
                }
            }

            // The input data is turned into name/value pairs and filtered, so only entries named
            // "Upper Bound" are carried into the result.
            return base.GetDisplayData(data).Concat(
                                            data.Select(p => new DataPair(p.Key, p.Value)).Where(d => d.Name == "Upper Bound")
                                        ).Concat(
                                            new DataPair[] {
                                                chartDataPair
                                            }
                                        ).ToArray();
        }

        /// <summary>
        /// Also raises "InputData", because the declared inputs depend on the chart style.
        /// </summary>
        [PropertyClassification("Chart Setup")]
        public SeriesChartStyle ChartStyle
        {
            get
            {
                return this.chartStyle;
            }
            set
            {
                this.chartStyle = value;
                this.OnPropertyChanged("ChartStyle");
                this.OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// When true, InputData adds an int input named "Upper Bound", which GetDisplayData then
        /// passes on. Raising "InputData" lets the input list refresh.
        /// </summary>
        [PropertyClassification("Chart Setup")]
        public bool SpecifyUpperBound
        {
            get
            {
                return this.specifyUpperBound;
            }
            set
            {
                this.specifyUpperBound = value;
                this.OnPropertyChanged("SpecifyUpperBound");
                this.OnPropertyChanged("InputData");
            }
        }


        [PropertyClassification("Chart Setup - View")]
        public int BarWidth
        {
            get
            {
                return this.barWidth;
            }
            set
            {
                this.barWidth = value;
                this.OnPropertyChanged("BarWidth");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public string XAxisLabel
        {
            get
            {
                return this.xAxisLabel;
            }
            set
            {
                this.xAxisLabel = value;
                this.OnPropertyChanged("XAxisLabel");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public string YAxisLabel
        {
            get
            {
                return this.yAxisLabel;
            }
            set
            {
                this.yAxisLabel = value;
                this.OnPropertyChanged("YAxisLabel");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public TextDisplay ShowLabel
        {
            get
            {
                return this.showLabel;
            }
            set
            {
                this.showLabel = value;
                this.OnPropertyChanged("ShowLabel");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public TextDisplay ShowValue
        {
            get
            {
                return this.showValue;
            }
            set
            {
                this.showValue = value;
                this.OnPropertyChanged("ShowValue");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public ChartOrientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                this.ChangeProperty(ref this.orientation, value, "Orientation");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public bool ShowGrid
        {
            get
            {
                return this.showGrid;
            }
            set
            {
                this.showGrid = value;
                this.OnPropertyChanged("ShowGrid");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public bool ShowLeftAndBottomBorder
        {
            get
            {
                return this.showLeftAndBottomBorder;
            }
            set
            {
                this.showLeftAndBottomBorder = value;
                this.OnPropertyChanged("ShowLeftAndBottomBorder");
            }
        }

        /// <summary>
        /// Appends the view settings after the base data. ShowLabel and ShowValue become true only
        /// for TextDisplay.Yes, and the orientation becomes a single IsVertical flag.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(
                new DataPair[] {
                    new DataPair("ShowLabel", this.ShowLabel == TextDisplay.Yes),
                    new DataPair("ShowValue", this.ShowValue == TextDisplay.Yes),
                    new DataPair("BarWidth", this.barWidth),
                    new DataPair("IsVertical", this.orientation == ChartOrientation.Vertical),
                    new DataPair("XAxisLabel", this.xAxisLabel),
                    new DataPair("YAxisLabel", this.yAxisLabel),
                    new DataPair("ShowGrid", this.showGrid),
                    new DataPair("ShowLeftAndBottomBorder", this.showLeftAndBottomBorder)
                }
            ).ToArray();
        }

        /// <summary>
        /// The order is base inputs, then "Upper Bound" when enabled, then the series inputs. The
        /// names here must match the keys GetDisplayData reads: "Series1", "Series2" or "Bar Data".
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                DataDescription[] inputData = base.InputData;

                if (this.specifyUpperBound)
                {
                    inputData = inputData.Concat(new DataDescription[] { new DataDescription(typeof(int), "Upper Bound") }).ToArray();
                }

                if (this.chartStyle == SeriesChartStyle.SimpleSingleSeries)
                {
                    return inputData.Concat(new DataDescription[] {
                        new DataDescription(typeof(decimal), "Series1", true)
                    }).ToArray();
                }
                else if (this.chartStyle == SeriesChartStyle.SimpleDoubleSeries)
                {
                    return inputData.Concat(new DataDescription[] {
                        new DataDescription(typeof(decimal), "Series1", true),
                        new DataDescription(typeof(decimal), "Series2", true)
                    }).ToArray();
                }
                else
                {
                    // Any style other than the single or double series, such as MultipleSeries,
                    // takes one LineDefinition input named "Bar Data".
                    return inputData.Concat(new DataDescription[] {
                        new DataDescription(typeof(LineDefinition), "Bar Data", true)
                    }).ToArray();
                }
            }
        }

    }
}
