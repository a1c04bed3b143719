/*
 * Line chart step whose stored view settings (axis labels, label and value display, rounding,
 * grid, border and value points) reach the renderer through GetAdditionalData. ChartStyle and
 * SpecifyUpperBound decide which inputs InputData declares. Their setters also raise InputData, so
 * listeners re-read the input list when the shape changes. The other setters notify only their own
 * property.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class LinesChartStep : BaseChartStep
    {

        [WritableValue]
        private SeriesChartStyle chartStyle = SeriesChartStyle.SimpleSingleSeries;

        [WritableValue]
        private string xAxisLabel;

        [WritableValue]
        private string yAxisLabel;

        /// <summary>
        /// The TextDisplay choices are sent to the renderer as booleans that are true only for Yes.
        /// </summary>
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

        [WritableValue]
        private bool specifyUpperBound;

        [PropertyClassification("Chart Setup")]
        public SeriesChartStyle ChartStyle
        {
            get {  return chartStyle; }
            set
            {
                chartStyle = value;
                OnPropertyChanged("ChartStyle");
                // InputData depends on the style, so it is announced as changed too.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification("Chart Setup")]
        public bool SpecifyUpperBound
        {
            get { return specifyUpperBound; }
            set
            {
                specifyUpperBound = value;
                OnPropertyChanged("SpecifyUpperBound");
                // Toggling this adds or removes the Upper Bound input.
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public string XAxisLabel
        {
            get { return xAxisLabel; }
            set
            {
                xAxisLabel = value;
                OnPropertyChanged("XAxisLabel");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public string YAxisLabel
        {
            get { return yAxisLabel; }
            set
            {
                yAxisLabel = value;
                OnPropertyChanged("YAxisLabel");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public TextDisplay ShowLabel
        {
            get { return showLabel;  }
            set 
            {
                showLabel = value;
                OnPropertyChanged("ShowLabel");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public TextDisplay ShowValue
        {
            get { return showValue; }
            set 
            { 
                showValue = value;
                OnPropertyChanged("ShowValue");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public bool LinesRounded
        {
            get { return linesRounded; }
            set
            {
                linesRounded = value;
                OnPropertyChanged("LinesRounded");
            }
        }
        [PropertyClassification("Chart Setup - View")]
        public bool ShowGrid
        {
            get { return showGrid; }
            set
            {
                showGrid = value;
                OnPropertyChanged("ShowGrid");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public bool ShowLeftAndBottomBorder
        {
            get { return showLeftAndBottomBorder; }
            set
            {
                showLeftAndBottomBorder = value;
                OnPropertyChanged("ShowLeftAndBottomBorder");
            }
        }

        [PropertyClassification("Chart Setup - View")]
        public bool ShowValuePoint
        {
            get { return showValuePoint; }
            set
            {
                // Unlike the other setters, ChangeProperty raises ShowValuePoint only when the
                // value actually changes.
                ChangeProperty(ref showValuePoint, value, "ShowValuePoint");
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            // Any TextDisplay value other than Yes becomes false. The axis labels are read
            // straight from the fields.
            return base.GetAdditionalData().Concat(new DataPair[]{
                new DataPair("ShowLabel", ShowLabel == TextDisplay.Yes),
                new DataPair("ShowValue", ShowValue == TextDisplay.Yes),
                new DataPair("XAxisLabel", xAxisLabel),
                new DataPair("YAxisLabel", yAxisLabel),
                new DataPair("ShowValuePoint",ShowValuePoint),
                new DataPair("LinesRounded",LinesRounded),
                new DataPair("ShowGrid",ShowGrid),
                new DataPair("ShowLeftAndBottomBorder",ShowLeftAndBottomBorder)
            }).ToArray();
        }

        public override DataDescription[] InputData { 
            get 
            {
                // Order is base inputs, then the optional Upper Bound, then the series. For
                // example, double series with an upper bound gives base inputs, Upper Bound,
                // Series1, Series2.
                DataDescription[] baseData = base.InputData;

                if (specifyUpperBound)
                {
                    baseData = baseData.Concat(new DataDescription[]{
                        new DataDescription(typeof(int), "Upper Bound")
                    }).ToArray();
                }

                if(chartStyle == SeriesChartStyle.SimpleSingleSeries)
                {
                    return baseData.Concat(new DataDescription[]{
                        new DataDescription(typeof(Decimal), "Series1", true)
                    }).ToArray();
                }else if (chartStyle == SeriesChartStyle.SimpleDoubleSeries)
                {
                    return baseData.Concat(new DataDescription[]{
                        new DataDescription(typeof(Decimal), "Series1", true),
                        new DataDescription(typeof(Decimal), "Series2", true)
                    }).ToArray();
                }else
                {
                    // Every other style, including any value beyond the two simple ones, takes a
                    // single array of LineDefinition under "Line Data".
                    return baseData.Concat(new DataDescription[]{
                        new DataDescription(typeof(LineDefinition), "Line Data", true)
                    }).ToArray();
                }
            }
        }
        
    }
}
