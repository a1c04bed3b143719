/*
 * Configures a line chart step whose ChartStyle decides which inputs it declares and how they
 * become line definitions. In the multiple series style the "Line Data" input is passed through as
 * given. In the simple styles, one or two decimal arrays named "Series1" and "Series2" are wrapped
 * into lines of segments. GetDisplayData then gives each line lacking a color a default from the
 * designer's palette and appends an optional "Upper Bound" input. The view settings are saved
 * fields shown under "Chart Setup - View" and reach the renderer through GetAdditionalData.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class LinesChartStep : BaseChartStep
    {
        [WritableValue]
        private string xAxisLabel;
        [WritableValue]
        private string yAxisLabel;
        [WritableValue]
        private TextDisplay showLabel;
        [WritableValue]
        private TextDisplay showValue;
        [WritableValue]
        private bool linesRounded;
        [WritableValue]
        private bool showValuePoint;
        [WritableValue]
        private bool showGrid;
        [WritableValue]
        private bool showLeftAndBottomBorder;
        /// <summary>
        /// This value also decides which inputs InputData declares, so those names must match what
        /// GetDisplayData reads. The enum's default value applies until it is set.
        /// </summary>
        [WritableValue]
        private SeriesChartStyle chartStyle;        
        /// <summary>
        /// When true, InputData adds the "Upper Bound" integer input, which GetDisplayData
        /// forwards.
        /// </summary>
        [WritableValue]
        private bool specifyUpperBound;

        public override DataPair[] GetDisplayData(StepStartData data)
        {
            // Starts with a null value, which is what gets returned when the single series input
            // is missing or is not a decimal array.
            var outputValue = new DataPair("Line Data", null);
            if(this.chartStyle is SeriesChartStyle.MultipleSeries)
            {
                // Passed through as given; defaults are applied below only if it turns out to be a
                // LineDefinition array.
                outputValue.OutputValue = data["Line Data"];
            }
            else if(this.chartStyle is SeriesChartStyle.SimpleSingleSeries)
            {
                var data1 = data["Series1"] as decimal[];
                if(data1 != null)
                {
                    var val = new LineDefinition();
                    val.SegmentData = data1
                        .Select(v => new SegmentData { Value = v }).ToArray();
                    // A single series becomes one line whose segments carry only values, with no
                    // labels or emphasis set.
                    outputValue.OutputValue = new LineDefinition[] { val };
                }
            }
            else
            {
                // Covers SimpleDoubleSeries and any other style value. A missing series is
                // skipped, so the result holds zero, one or two lines.
                var data1 = data["Series1"] as decimal[];
                var data2 = data["Series2"] as decimal[];
                var vals = new List<LineDefinition>();
                if (data1 != null)
                {
                    var val = new LineDefinition();
                    val.SegmentData = data1
                        .Select(v => new SegmentData { Value = v }).ToArray();
                    vals.Add(val);
                }
                if (data2 != null)
                {
                    var val = new LineDefinition();
                    val.SegmentData = data2
                        .Select(v => new SegmentData { Value = v }).ToArray();
                    vals.Add(val);
                }
                outputValue.OutputValue = vals.ToArray();
            }
            // The type check also guards the multiple series case, where the pass-through value
            // may be of any type or null.
            if (outputValue.OutputValue is LineDefinition[] lineDef)
            {
                // In the multiple series style these lines are the input objects themselves, so
                // the assigned defaults are written into them.
                var allColors = DesignerSettings.Instance.GetAllDefaultColors();
                var colorIndex = 0;
                // The palette index advances for every line, colored or not, so each line's
                // default depends only on its position. With three palette colors and five lines,
                // the fourth and fifth lines get the first and second colors.
                foreach (var line in lineDef ?? new LineDefinition[0])
                {
                    // Colors already supplied on a line are kept.
                    if (line.LineColor == null)
                    {
                        line.LineColor = allColors[colorIndex];
                    }
                    colorIndex++;
                    if (colorIndex >= allColors.Length)
                    {
                        colorIndex = 0;
                    }
                }
            }
            // An "Upper Bound" entry is forwarded if the start data has one; InputData declares it
            // only while SpecifyUpperBound is true.
            return base.GetDisplayData(data).Concat(new DataPair[] { outputValue })
                .Concat((from d in data
                           select new DataPair(d.Key, d.Value)).Where(d => d.Name == "Upper Bound"))
                .ToArray();
        }
        [PropertyClassification(0, "Chart Style", new[] { "Chart Setup" })]
        public SeriesChartStyle ChartStyle
        {
            get { return chartStyle; }
            set
            {
                // InputData is named alongside because its getter reads chartStyle, so the step's
                // declared inputs change with this setting.
                this.ChangeProperty(ref chartStyle, value, nameof(ChartStyle), nameof(InputData));
            }
        }
        [PropertyClassification(1, "Specify Upper Bound", new[] { "Chart Setup" })]
        public bool SpecifyUpperBound
        {
            get { return specifyUpperBound; }
            set
            {
                // Also names InputData, since the upper bound input appears only while this is
                // true.
                this.ChangeProperty(ref specifyUpperBound, value, nameof(SpecifyUpperBound), nameof(InputData));
            }
        }
        [PropertyClassification(0, "Lines Rounded", new[] { "Chart Setup - View" })]
        public bool LinesRounded
        {
            get
            {
                return this.linesRounded;
            }
            set
            {
                this.ChangeProperty(ref this.linesRounded, value, "LinesRounded", new string[0]);
            }
        }
        [PropertyClassification(1, "Show Grid", new[] { "Chart Setup - View" })]
        public bool ShowGrid
        {
            get
            {
                return this.showGrid;
            }
            set
            {
                this.ChangeProperty(ref this.showGrid, value, "ShowGrid", new string[0]);
            }
        }
        [PropertyClassification(2, "Show Label", new[] { "Chart Setup - View" })]
        public TextDisplay ShowLabel
        {
            get
            {
                return this.showLabel;
            }
            set
            {
                this.ChangeProperty(ref this.showLabel, value, "ShowLabel", new string[0]);
            }
        }
        [PropertyClassification(3, "Show Left And Bottom Border", new[] { "Chart Setup - View" })]
        public bool ShowLeftAndBottomBorder
        {
            get
            {
                return this.showLeftAndBottomBorder;
            }
            set
            {
                this.ChangeProperty(ref this.showLeftAndBottomBorder, value, "ShowLeftAndBottomBorder", new string[0]);
            }
        }
        [PropertyClassification(4, "Show Value", new[] { "Chart Setup - View" })]
        public TextDisplay ShowValue
        {
            get
            {
                return this.showValue;
            }
            set
            {
                this.ChangeProperty(ref this.showValue, value, "ShowValue", new string[0]);
            }
        }
        [PropertyClassification(5, "Show Value Point", new[] { "Chart Setup - View" })]
        public bool ShowValuePoint
        {
            get
            {
                return this.showValuePoint;
            }
            set
            {
                this.ChangeProperty(ref this.showValuePoint, value, "ShowValuePoint", new string[0]);
            }
        }
        [PropertyClassification(6, "X-Axis Label", new[] { "Chart Setup - View" })]
        public string XAxisLabel
        {
            get
            {
                return this.xAxisLabel;
            }
            set
            {
                this.ChangeProperty(ref this.xAxisLabel, value, "XAxisLabel", new string[0]);
            }
        }
        [PropertyClassification(7, "Y-Axis Label", new[] { "Chart Setup - View" })]
        public string YAxisLabel
        {
            get
            {
                return this.yAxisLabel;
            }
            set
            {
                this.ChangeProperty(ref this.yAxisLabel, value, "YAxisLabel", new string[0]);
            }
        }
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("ShowLabel", ShowLabel == TextDisplay.Yes),
                new DataPair("ShowValue", ShowValue == TextDisplay.Yes),
                new DataPair(nameof(XAxisLabel), xAxisLabel),
                new DataPair(nameof(YAxisLabel), yAxisLabel),
                new DataPair(nameof(ShowValuePoint), ShowValuePoint),
                new DataPair(nameof(LinesRounded), LinesRounded),
                new DataPair(nameof(ShowGrid), ShowGrid),
                new DataPair(nameof(ShowLeftAndBottomBorder), ShowLeftAndBottomBorder)
            }).ToArray();
        }
        public override DataDescription[] InputData
        {
            get
            {
                DataDescription[] desc = base.InputData;
                // The upper bound input comes before the series inputs in the declared list.
                if (specifyUpperBound)
                {
                    desc = desc.Concat(new DataDescription[]
                    {
                        new DataDescription(typeof(int), "Upper Bound"),
                    }).ToArray();
                }
                if (this.chartStyle is SeriesChartStyle.SimpleSingleSeries)
                {
                    // The series are declared as decimal inputs, and GetDisplayData reads them
                    // back as decimal arrays under the same names.
                    return desc.Concat(new DataDescription[]
                    {
                        new DataDescription(typeof(decimal), "Series1", true),
                    }).ToArray();
                }
                if (this.chartStyle is SeriesChartStyle.SimpleDoubleSeries)
                {
                    return desc.Concat(new DataDescription[]
                    {
                        new DataDescription(typeof(decimal), "Series1", true),
                        new DataDescription(typeof(decimal), "Series2", true)
                    }).ToArray();
                }
                // MultipleSeries and any other style fall through to a single "Line Data" input of
                // line definitions.
                return desc.Concat(new DataDescription[]
                {
                    new DataDescription(typeof(LineDefinition), "Line Data", true)
                }).ToArray();
            }
        }
    }
}
