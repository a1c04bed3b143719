/*
 * Label handling for counter charts. EnumMember makes each name part of the WCF data contract.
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
