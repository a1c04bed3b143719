/*
 * Declares three writable data-contract types. The shape entry holds a metric id, a tile name, an
 * indicator, a highlight flag and an array of metric entries. Each metric entry pairs a display
 * type with a value already turned into text. The step entry holds a step id and a highlight flag.
 * The shape and step entries extend AbstractTileReturn, while the metric entry stands alone and is
 * reached only through the shape's Metrics array.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor;
using System.Web;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Statistics;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    [DataContract]
    [Writable]
    public class TileShapeReturn : AbstractTileReturn
    {
        [DataMember]
        [WritableValue]
        public string MetricId { get; set;}
        [DataMember]
        [WritableValue]
        public string TileName { get; set;}
        [DataMember]
        [WritableValue]
        public TileMetricReturn[] Metrics { get; set;}
        [DataMember]
        [WritableValue]
        public IndicatorType Indicator { get; set;}
        [DataMember]
        [WritableValue]
        public bool Highlighted { get; set; }
    }

    [DataContract]
    [Writable]
    public class TileMetricReturn
    {
        [DataMember]
        [WritableValue]
        public MetricDisplayType MetricName { get; set; }
        /// <summary>
        /// Held as a string, so any number formatting must be done before the value is set.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string MetricValue { get; set; }
    }

    [DataContract]
    [Writable]
    public class TileStepReturn : AbstractTileReturn
    {
        [DataMember]
        [WritableValue]
        public string StepId { get; set; }

        [DataMember]
        [WritableValue]
        public bool Highlighted { get; set; } 
    }
}
