/*
 * Configures a chart legend step whose orientation and marker shape are saved settings, and whose
 * single input is a list of color and label entries. At display time it forwards just the "Legend
 * Data" input after the base chart step's pairs. It also turns the two enum settings into booleans
 * in the extra data for the renderer. LegendData is the serializable entry type carried by that
 * input.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class ChartLegendStep : BaseChartStep
    {
        /// <summary>
        /// Defaults to Vertical, so IsVertical is true until this is changed.
        /// </summary>
        [WritableValue]
        private ChartOrientation orientation = ChartOrientation.Vertical;

        public ChartOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                this.ChangeProperty(ref orientation, value, nameof(Orientation));
            }
        }

        [WritableValue]
        private ChartLegendType legendType;

        public ChartLegendType LegendType
        {
            get
            {
                return legendType;
            }
            set
            {
                this.ChangeProperty(ref legendType, value, nameof(LegendType));
            }
        }

        [WritableValue]
        private int gap = 10;

        public override DataPair[] GetDisplayData(StepStartData data)
        {
            
            // Only the entry keyed "Legend Data", matching the name InputData declares, is passed
            // through; other start data is ignored.
            return base.GetDisplayData(data)
                .Concat((from d in data
                           select new DataPair(d.Key, d.Value)).Where(d => d.Name == "Legend Data"))
                .ToArray();
        }
        public override DataPair[] GetAdditionalData()
        {
            // The enums are reduced to flags: any orientation other than Vertical gives IsVertical
            // false, and any legend type other than Circle gives IsCircle false.
            return base.GetAdditionalData()
                .Concat(new DataPair[]
                {
                    new DataPair("IsVertical", (object) (this.orientation == ChartOrientation.Vertical)),
                    new DataPair("IsCircle", (object) (this.legendType == ChartLegendType.Circle))
                })
                .ToArray();
        }
        public override DataDescription[] InputData
        {
            get
            {
                return base.InputData.Concat(new DataDescription[]
                {
                    new DataDescription(typeof(LegendData), "Legend Data", true)
                }).ToArray();
            }
        }

    }
   
    /// <summary>
    /// One legend entry, a color with its label, with both properties marked as data members for
    /// serialization.
    /// </summary>
    [DataContract]
    public class LegendData
    {
        private DesignerColor color;
        private string label;

        [DataMember]
        public DesignerColor Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        [DataMember]
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
    }
}
