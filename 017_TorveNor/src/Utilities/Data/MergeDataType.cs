/*
 * Merge data kinds are numbered from 1, so the value 0 matches no named member.
 */
using System.Xml.Serialization;

namespace TorveNor.Utilities.Data
{
    public enum MergeDataType
    {
        PlainText = 1,
        Html = 2
    }
}
