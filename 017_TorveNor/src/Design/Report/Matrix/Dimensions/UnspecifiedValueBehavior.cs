/*
 * Where rows with an unspecified value sort: at the beginning, at the end, or ignored. All are WCF
 * enum members, and Ignore has no Description.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum UnspecifiedValueBehavior
    {
        [EnumMember,Description("Sort at Beginning")]
        SortToBeginning,
        [EnumMember,Description("Sort at End")]
        SortToEnd,
        [EnumMember]
        Ignore
    }
}
