/*
 * Label handling for counter charts: None, Standard, Clip or Wrap. The values are implicit, 0 to 3
 * in declared order.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public enum CounterChartLabelBehavior
    {
        [EnumMember]
        None,
        [EnumMember]
        Standard,
        [EnumMember]
        Clip,
        [EnumMember]
        Wrap
    }
}
