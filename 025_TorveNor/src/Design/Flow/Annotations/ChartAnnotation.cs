/*
 * Holds a chart orientation, which is serialized by data contract, and a legend marker shape,
 * which carries no serialization attributes.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public enum ChartOrientation
    {
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical        
    }

    public enum ChartLegendType
    {
        Circle,
        Square
    }    
}
