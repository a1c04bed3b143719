/*
 * Enum whose values start at 1, so the default value 0 matches no member.
 */
namespace TorveNor.Utilities.Data
{
    public enum MergeDataType
    {
        PlainText = 1,
        Html = 2
    }
}
