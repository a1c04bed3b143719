/*
 * Defines the shared settings of bar chart steps, plus their horizontal and vertical forms. Each
 * step keeps a bar color and a background color as saved settings and declares two integer inputs.
 * On display it forwards only those two inputs, after whatever the base chart step supplies.
 * GetAdditionalData chains through the hierarchy, so each subclass appends a minimum size entry
 * after the two colors.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public abstract class BaseBarStep : BaseChartStep
    {
        /// <summary>
        /// Starts as the named color "blue"; GetAdditionalData falls back to the same name if this
        /// is set to null.
        /// </summary>
        [WritableValue]
        private DesignerColor barColor = new DesignerColor()
        {
            ColorName = "blue"
        };

        public DesignerColor BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                this.ChangeProperty(ref barColor, value, nameof(this.BarColor), new string[0]);
            }
        }

        [WritableValue]
        private string barBackgroundColor = "gainsboro";

        [ColorPickerEditor]
        public string BarBackgroundColor
        {
            get { return barBackgroundColor; }
            set
            {
                this.ChangeProperty(ref barBackgroundColor, value, nameof(this.BarBackgroundColor));
            }
        }

        public override DataPair[] GetDisplayData(StepStartData data)
        {
            // Keeps only entries keyed "Value" or "Upper Limit", the names InputData declares. Any
            // other key in the start data is dropped, and a missing key simply adds no pair.
            return base.GetDisplayData(data)
                .Concat((from d in data
                           select new DataPair(d.Key, d.Value)).Where(d => d.Name == "Value" || d.Name == "Upper Limit" ))
                .ToArray();
        }
        public override DataPair[] GetAdditionalData()
        {
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair(nameof(BarColor), barColor?.ColorName ?? "blue"),
                new DataPair(nameof(BarBackgroundColor), barBackgroundColor),
            }).ToArray();
        }

        public override DataDescription[] InputData => base.InputData.Concat(new DataDescription[]
            {
                new DataDescription(typeof(int), "Value"),
                new DataDescription(typeof(int), "Upper Limit")
            }).ToArray();
    }
    [Writable]
    public class HorizontalBarChartStep : BaseBarStep
    {
        /// <summary>
        /// Horizontal bars get a minimum height of 5, while the vertical variant sets a minimum
        /// width of 5 instead.
        /// </summary>
        public override DataPair[] GetAdditionalData() => base.GetAdditionalData().Concat(new DataPair[]
        {
            new DataPair("_minHeight", 5)
        }).ToArray();

        protected override int DefaultStepHeight => 50;
    }
    [Writable]
    public class VerticalBarChartStep : BaseBarStep
    {
        public override DataPair[] GetAdditionalData() => base.GetAdditionalData().Concat(new DataPair[]
        {
            new DataPair("_minWidth", 5)
        }).ToArray();

        protected override int DefaultStepWidth => 50;
    }
}
