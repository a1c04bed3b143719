/*
 * Label handling for counter charts: none, standard, clip or wrap, each an EnumMember for
 * data-contract serialization.
 */
using System.Linq.Expressions;
using TorveNor.Utilities;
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
