/*
 * How a rule import group combines its parts: And or Or.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public enum GroupType
    {
        And,

        Or,
    }
}
