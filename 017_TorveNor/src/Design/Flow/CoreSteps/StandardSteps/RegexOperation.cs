/*
 * Data-contract enum of four regular expression operations, each opted in by EnumMember and given
 * Description text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps;

[DataContract]
public enum RegexOperation
{
    [EnumMember]
    [Description("First Occurrence")]
    FirstOccurrence,
    [EnumMember]
    [Description("All Occurrences")]
    AllOccurrences,
    [EnumMember]
    [Description("Is Match")]
    IsMatch,
    [EnumMember]
    [Description("Replace")]
    Replace
}
