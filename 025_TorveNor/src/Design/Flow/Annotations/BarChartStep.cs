/*
 * Declares chart annotation steps: a legend step, an abstract bar step, and horizontal and
 * vertical bars built on it, plus the LegendData item the legend consumes. Every override keeps
 * what BaseChartStep and its base return and appends to it with Concat. InputData declares the
 * extra named inputs. GetDisplayData copies the start-data entries with those same names into the
 * display pairs. GetAdditionalData adds fixed settings such as colors, orientation or minimum
 * sizes. The input names in InputData and GetDisplayData must stay spelled identically, or the
 * filtered values silently drop out.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.Formats;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// Legend step; it takes a "Legend Data" input and tells the renderer its orientation and
    /// marker shape as two booleans.
    /// </summary>
    [Writable]
    public class ChartLegendStep : BaseChartStep
    {
        /// <summary>
        /// Defaults to vertical; GetAdditionalData reduces it to the single IsVertical flag.
        /// </summary>
        [WritableValue]
        ChartOrientation orientation = ChartOrientation.Vertical;

        /// <summary>
        /// Orientation of the legend
        /// </summary>
        public ChartOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                this.ChangeProperty(ref orientation, value);
            }
        }

        [WritableValue]
        int gap = 10;

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value until set.
        /// </summary>
        [WritableValue]
        ChartLegendType legendType;
        /// <summary>
        /// Shape of the legend markers
        /// </summary>
        public ChartLegendType LegendType
		{
			get
			{
				return legendType;
			}
			set
			{
                this.ChangeProperty(ref legendType, value);
            }
		}

        /// <summary>
        /// Walks the start data as key/value pairs and keeps only the entry named "Legend Data",
        /// appended after the rule-driven pairs from the base class; if no such entry exists
        /// nothing extra is added.
        /// </summary>
        public override DataPair[] GetDisplayData(StepStartData data)
        {
            return base.GetDisplayData(data).Concat(data.Select(d=>new DataPair(d.Key, d.Value)).Where(d=>d.Name == "Legend Data")).ToArray();
        }

        /// <summary>
        /// Both flags are plain comparisons; for example a horizontal legend with circle markers
        /// yields IsVertical=false and IsCircle=true after the base's _chartType pair.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("IsVertical", orientation == ChartOrientation.Vertical),
                new DataPair("IsCircle", legendType == ChartLegendType.Circle),
            }).ToArray();
        }

        /// <summary>
        /// Adds a LegendData-typed input named "Legend Data" after whatever inputs the enabled
        /// rules already declare.
        /// </summary>
        public override DataDescription[] InputData 
            => base.InputData.Concat(new DataDescription[]
            {
                new DataDescription(typeof(LegendData), "Legend Data", true)
            }).ToArray();
    }

    /// <summary>
    /// Item passed as legend data, serialized through DataContract with its color and label as
    /// members.
    /// </summary>
    [DataContract]
    public class LegendData
    {
        DesignerColor color;
        [DataMember]
        public DesignerColor Color
        {
            get { return color; }
            set { color = value; }
        }
        string label;

        [DataMember]
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
    }

    /// <summary>
    /// Shared base for bar charts: declares integer "Value" and "Upper Limit" inputs, passes them
    /// to the display, and supplies a bar color and background color.
    /// </summary>
    [Writable]
    public abstract class BaseBarStep : BaseChartStep
    {
        [WritableValue]
        DesignerColor barColor = new DesignerColor()
        {
            ColorName = "blue"
        };
        /// <summary>
        ///  Bar Color
        /// </summary>
        public DesignerColor BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                this.ChangeProperty(ref barColor, value);
            }
        }

        /// <summary>
        /// Kept as a raw color string edited with a color picker and sent unchanged to the display,
        /// unlike BarColor which is a DesignerColor.
        /// </summary>
        [WritableValue]
        string barBackgroundColor = "gainsboro";
        /// <summary>
        /// The Background Color
        /// </summary>
        [ColorPickerEditor]
        public string BarBackgroundColor
        {
            get
            {
                return barBackgroundColor;
            }
            set
            {
                this.ChangeProperty(ref barBackgroundColor, value);
            }
        }

        /// <summary>
        /// Keeps only the "Value" and "Upper Limit" entries from the start data, in the order they
        /// appear there.
        /// </summary>
        public override DataPair[] GetDisplayData(StepStartData data)
        {
            return base.GetDisplayData(data).Concat(data.Select(d => new DataPair(d.Key, d.Value)).Where(d => d.Name == "Value" || d.Name == "Upper Limit")).ToArray() ;
        }

        /// <summary>
        /// A null BarColor or a null ColorName both fall back to "blue", so the display always
        /// receives a color name.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("BarColor", barColor?.ColorName ?? "blue"),
                new DataPair("BarBackgroundColor", barBackgroundColor)
            }).ToArray();
        }

        /// <summary>
        /// Both inputs are declared as int; they are appended after any rule inputs from the base
        /// classes.
        /// </summary>
        public override DataDescription[] InputData 
            => base.InputData.Concat(new DataDescription[]
            {
                new DataDescription(typeof(int), "Value"),
                new DataDescription(typeof(int), "Upper Limit")
            }).ToArray();
    }

    [Writable]
    public  class HorizontalBarChartStep : BaseBarStep
    {
        /// <summary>
        /// Adds a _minHeight of 5 to the bar settings.
        /// </summary>
        public override DataPair[] GetAdditionalData()
            => base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("_minHeight", 5),
            }).ToArray();

        /// <summary>
        /// Replaces the 200 default height from BaseChartStep with 50.
        /// </summary>
        protected override int DefaultStepHeight => 50;
    }
    [Writable]
    public class VerticalBarChartStep : BaseBarStep
    {
        /// <summary>
        /// Adds a _minWidth of 5 to the bar settings.
        /// </summary>
        public override DataPair[] GetAdditionalData()
            => base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair("_minWidth", 5),
            }).ToArray();
        /// <summary>
        /// Replaces the 200 default width from BaseChartStep with 50.
        /// </summary>
        protected override int DefaultStepWidth => 50;
    }
}
