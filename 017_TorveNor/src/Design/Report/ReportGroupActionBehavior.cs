/*
 * Group action behavior, Dynamic or Flow, serialized as a WCF data contract.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public enum ReportGroupActionBehavior
    {
        [EnumMember]
        Dynamic,

        [EnumMember]
        Flow
    }
}
