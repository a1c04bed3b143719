using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;


namespace TorveNor.Design.Flow.Mapping.SelectValue;

[DataContract]
public enum SelectionType
{
    [Description("All")]
    [EnumMember]
    All, // Take all data into list

    [EnumMember]
    [Description("First")]
    First,

    [EnumMember]
    [Description("Last")]
    Last,

    [EnumMember]
    [Description("All Matching")]
    AllMatching, //Take all matching data into result

    /// <summary>
    /// PickFirst and PickLast show as First Matching and Last Matching; the member names differ
    /// from the display text.
    /// </summary>
    [Description("First Matching")]
    [EnumMember]
    PickFirst, // Take first value match

    [Description("Last Matching")]
    [EnumMember]
    PickLast // take last value match
}
