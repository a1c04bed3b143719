/*
 * BaseSliceChartStep is an abstract base for slice charts. ChartType controls both the inputs
 * declared by InputData and how GetDisplayData builds the "Chart Data" array of
 * SegmentDataWithColor. For the fixed-value types (a percentage, two values or three values),
 * Color1 to Color3 are attached to the slices in order. The MultipleValues type passes its input
 * through unchanged. The hidden boolean properties work with the visibility attributes to show
 * only the colors and label colors that apply. The ChartType, ShowLabel and ShowValue setters
 * raise change notices for those dependent properties. GetAdditionalData sends the view settings
 * as plain values.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;


namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public abstract class BaseSliceChartStep : BaseChartStep
    {
        [WritableValue]
        private SliceTextDisplay showLabel = SliceTextDisplay.No;
        [WritableValue]
        private SliceTextDisplay showValue = SliceTextDisplay.No;
        [WritableValue]
        private int separatorWidth = 0;
        /// <summary>
        /// Null means no separator color is set; GetAdditionalData then sends "transparent".
        /// </summary>
        [WritableValue]
        private DesignerColor separatorColor = null;
        /// <summary>
        /// The three slice colors start out non-null. The default palette in GetDisplayData is used
        /// for a slice only after one of these is set to null, or for passed-through data.
        /// </summary>
        [WritableValue]
        private DesignerColor color1 = new DesignerColor() { ColorName = "red" };
        [WritableValue]
        private DesignerColor color2 = new DesignerColor() { ColorName = "blue" };
        [WritableValue]
        private DesignerColor color3 = new DesignerColor() { ColorName = "yellow" };
        [WritableValue]
        private string insideLabelColor = "white";
        [WritableValue]
        private string outsideLabelColor = "black";
        [WritableValue]
        private SliceChartType chartType = SliceChartType.Percentage;

        /// <summary>
        /// Returns the base pairs followed by one "Chart Data" pair whose contents depend on
        /// ChartType.
        /// </summary>
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetDisplayData(StepStartData data)
        {
            DataPair chartDataPair = new DataPair("Chart Data", null);

            if (this.ChartType == SliceChartType.Percentage)
            {
                System.Collections.Generic.List<SegmentDataWithColor> colorList = new System.Collections.Generic.List<SegmentDataWithColor>();

                // A null input counts as 0. Any other value must be a boxed decimal, because the
                // unboxing cast throws for other types. For example, 30 gives two slices, 30 in
                // Color1 and the remaining 70 in Color2.
                decimal val = data["PercentValue"] == null ? 0 : (decimal)data["PercentValue"];

                colorList.Add(new SegmentDataWithColor { Value = val, Color = this.Color1 });
                colorList.Add(new SegmentDataWithColor { Value = 100 - val, Color = this.Color2 });
                chartDataPair.OutputValue = colorList.ToArray();
            }
            else if (this.ChartType == SliceChartType.TwoValues)
            {
                System.Collections.Generic.List<SegmentDataWithColor> colorList = new System.Collections.Generic.List<SegmentDataWithColor>();

                // Each value is read on its own; a missing (null) one becomes a zero-sized slice
                // instead of being left out.
                decimal val1 = data["Value1"] == null ? 0 : (decimal)data["Value1"];
                decimal val2 = data["Value2"] == null ? 0 : (decimal)data["Value2"];

                colorList.Add(new SegmentDataWithColor { Value = val1, Color = this.Color1 });
                colorList.Add(new SegmentDataWithColor { Value = val2, Color = this.Color2 });
                chartDataPair.OutputValue = colorList.ToArray();
            }
            else if (this.chartType == SliceChartType.ThreeValues)
            {
                System.Collections.Generic.List<SegmentDataWithColor> colorList = new System.Collections.Generic.List<SegmentDataWithColor>();

                // Same as the two-value case, with a third slice drawn in Color3.
                decimal val1 = data["Value1"] == null ? 0 : (decimal)data["Value1"];
                decimal val2 = data["Value2"] == null ? 0 : (decimal)data["Value2"];
                decimal val3 = data["Value3"] == null ? 0 : (decimal)data["Value3"];

                colorList.Add(new SegmentDataWithColor { Value = val1, Color = this.Color1 });
                colorList.Add(new SegmentDataWithColor { Value = val2, Color = this.Color2 });
                colorList.Add(new SegmentDataWithColor { Value = val3, Color = this.Color3 });
                chartDataPair.OutputValue = colorList.ToArray();
            }
            else
            {
                // MultipleValues passes the input array through; colors already set on its items
                // are kept.
                chartDataPair.OutputValue = data["Chart Data"];
            }

            // Apply the default colors if a color is not specified.
            SegmentDataWithColor[] colorArray = chartDataPair.OutputValue as SegmentDataWithColor[];
            // SegmentDataWithColor items are classes and are changed in place, so passed-through
            // input objects get their missing colors filled. The counter moves on for every slice,
            // so slice i takes colors[i % colors.Length] only when its own color is null.
            if (colorArray != null)
            {
                DesignerColor[] colors = DesignerSettings.Instance.GetAllDefaultColors();
                int count = 0;
                foreach (SegmentDataWithColor sdc in colorArray ?? new SegmentDataWithColor[0])
                {
                    if (sdc.Color==null)
                    {
                        sdc.Color = colors[count];
                    }
                    count++;
                    if (count >= colors.Length)
                        count = 0;
                }
            }

            return base.GetDisplayData(data).Concat(new DataPair[] { chartDataPair }).ToArray();
        }

        /// <summary>
        /// Read by the BooleanPropertyHidden attribute on Color1. It is true for every chart type
        /// except MultipleValues, where the colors come from the input data.
        /// </summary>
        [PropertyHidden]
        public bool ShowColor1
        {
            get
            {
                return this.ChartType != SliceChartType.MultipleValues;
            }
        }

        [PropertyHidden]
        public bool ShowColor2
        {
            get
            {
                return this.ChartType != SliceChartType.MultipleValues;
            }
        }

        /// <summary>
        /// Only the three-value type uses a third color.
        /// </summary>
        [PropertyHidden]
        public bool ShowColor3
        {
            get
            {
                return this.ChartType == SliceChartType.ThreeValues;
            }
        }

        [PropertyClassification("Chart Setup")]
        [BooleanPropertyHidden("ShowColor1", false)]
        public DesignerColor Color1
        {
            get
            {
                return this.color1;
            }
            set
            {
                this.color1 = value;
                this.OnPropertyChanged("Color1");
            }
        }
        [PropertyClassification("Chart Setup")]
        [BooleanPropertyHidden("ShowColor2", false)]
        public DesignerColor Color2
        {
            get
            {
                return this.color2;
            }
            set
            {
                this.color2 = value;
                this.OnPropertyChanged("Color2");
            }
        }
        [PropertyClassification("Chart Setup")]
        [BooleanPropertyHidden("ShowColor3", false)]
        public DesignerColor Color3
        {
            get
            {
                return this.color3;
            }
            set
            {
                this.color3 = value;
                this.OnPropertyChanged("Color3");
            }
        }

        [PropertyClassification("Chart Setup")]
        public SliceChartType ChartType
        {
            get
            {
                return this.chartType;
            }
            // Raises every dependent name, because the input list, the ShowColor flags and the
            // visibility of Color1 to Color3 all follow ChartType.
            set
            {
                this.chartType = value;
                this.OnPropertyChanged("ChartType");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("ShowColor1");
                this.OnPropertyChanged("ShowColor2");
                this.OnPropertyChanged("ShowColor3");
                this.OnPropertyChanged("Color1");
                this.OnPropertyChanged("Color2");
                this.OnPropertyChanged("Color3");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public int SeparatorWidth
        {
            get
            {
                return this.separatorWidth;
            }
            set
            {
                this.separatorWidth = value;
                this.OnPropertyChanged("SeparatorWidth");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public DesignerColor SeparatorColor
        {
            get
            {
                return this.separatorColor;
            }
            set
            {
                this.separatorColor = value;
                this.OnPropertyChanged("SeparatorColor");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public SliceTextDisplay ShowLabel
        {
            get
            {
                return this.showLabel;
            }
            set
            {
                // The extra names are the two computed properties below that read ShowLabel, so
                // their visibility refreshes whenever the label setting changes.
                this.ChangeProperty(ref this.showLabel, value, "ShowLabel", "ShouldSetInsideLabelColor", "ShouldSetOutsideLabelColor");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public SliceTextDisplay ShowValue
        {
            get
            {
                return this.showValue;
            }
            set
            {
                // Notifies the same two computed properties as ShowLabel, since each of them reads
                // both settings.
                this.ChangeProperty(ref this.showValue, value, "ShowValue", "ShouldSetInsideLabelColor", "ShouldSetOutsideLabelColor");
            }
        }
        [PropertyHidden]
        public bool ShouldSetInsideLabelColor
        {
            get
            {
                // True when either the label or the value is drawn on the slice; the attribute on
                // InsideLabelColor reads it.
                return this.ShowLabel == SliceTextDisplay.OnSlice || this.ShowValue == SliceTextDisplay.OnSlice;
            }
        }
        [PropertyHidden]
        public bool ShouldSetOutsideLabelColor
        {
            get
            {
                // True when either the label or the value is drawn next to the slice; the
                // attribute on OutsideLabelColor reads it.
                return this.ShowLabel == SliceTextDisplay.NextToSlice || this.ShowValue == SliceTextDisplay.NextToSlice;
            }
        }

        [ColorPickerEditor]
        [PropertyClassification(50, "Label Color On Slice", "Chart Setup - View")]
        [PropertyHiddenByValue("ShouldSetInsideLabelColor", false, true)]
        public string InsideLabelColor
        {
            get
            {
                return this.insideLabelColor;
            }
            set
            {
                // The string is stored and passed on unchecked as "InsideLabelColor".
                this.ChangeProperty(ref this.insideLabelColor, value, "InsideLabelColor");
            }
        }

        [ColorPickerEditor]
        [PropertyClassification(60, "Outside Label Color", "Chart Setup - View")]
        [PropertyHiddenByValue("ShouldSetOutsideLabelColor", false, true)]
        public string OutsideLabelColor
        {
            get
            {
                return this.outsideLabelColor;
            }
            set
            {
                this.ChangeProperty(ref this.outsideLabelColor, value, "OutsideLabelColor");
            }
        }

        /// <summary>
        /// Splits each SliceTextDisplay into two booleans: OnSlice sets the first, NextToSlice sets
        /// the second, and No leaves both false. A null separator color is sent as "transparent".
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[] {
                new DataPair("ShowLabelOnSlice", this.ShowLabel == SliceTextDisplay.OnSlice),
                new DataPair("ShowLabelNextToSlice", this.ShowLabel == SliceTextDisplay.NextToSlice),
                new DataPair("ShowValueOnSlice", this.ShowValue == SliceTextDisplay.OnSlice),
                new DataPair("ShowValueNextToSlice", this.ShowValue == SliceTextDisplay.NextToSlice),
                new DataPair("SeparatorWidth", this.separatorWidth),
                new DataPair("SeparatorColor", this.separatorColor?.ColorName ?? "transparent"),
                new DataPair("InsideLabelColor", this.insideLabelColor),
                new DataPair("OutsideLabelColor", this.outsideLabelColor),
            }).ToArray();
        }

        /// <summary>
        /// The input names declared here must match the keys read in GetDisplayData:
        /// "PercentValue", "Value1" to "Value3", or "Chart Data" for MultipleValues.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                if (this.chartType == SliceChartType.Percentage)
                {
                    return base.InputData.Concat(new DataDescription[]{
                        new DataDescription(typeof(decimal), "PercentValue", false)
                    }).ToArray();
                }
                else if (this.chartType == SliceChartType.TwoValues)
                {
                    return base.InputData.Concat(new DataDescription[]{
                        new DataDescription(typeof(decimal), "Value1", false),
                        new DataDescription(typeof(decimal), "Value2", false)

                    }).ToArray();
                }
                else if (this.chartType == SliceChartType.ThreeValues)
                {
                    return base.InputData.Concat(new DataDescription[]{
                        new DataDescription(typeof(decimal), "Value1", false),
                        new DataDescription(typeof(decimal), "Value2", false),
                        new DataDescription(typeof(decimal), "Value3", false)
                    }).ToArray();
                }
                else
                {
                    return base.InputData.Concat(new DataDescription[]{
                        new DataDescription(typeof(SegmentDataWithColor), "Chart Data", true)
                    }).ToArray();
                }
            }
        }
    }
}
