/*
 * Data-contract enum of date layouts; each member's Description attribute holds its pattern text,
 * for example "dd/MM/yyyy" for DD_MM_YYYY.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
    [DataContract]
    public enum DateFormat
    {
        [Description("MM/dd/yyyy")][EnumMember]
        MM_DD_YYYY,
        [Description("dd/MM/yyyy")][EnumMember]
        DD_MM_YYYY,
        [Description("yyyy/MM/dd")][EnumMember]
        YYYY_MM_DD
    }
}
