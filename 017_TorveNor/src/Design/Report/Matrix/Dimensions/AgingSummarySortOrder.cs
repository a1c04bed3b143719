/*
 * Order of aging summary items, oldest first or newest first, serialized by member name in a WCF
 * data contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum AgingSummarySortOrder
    {
        [EnumMember]
        [Description("Oldest to Newest")]
        OlderFirst,
        [EnumMember]
        [Description("Newest to Oldest")]
        NewerFirst
    }
}
