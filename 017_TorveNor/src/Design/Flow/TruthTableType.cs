/*
 * Kinds of truth-table rule, each with a display description: single data return, action, or
 * multiple data return.
 */
namespace TorveNor.Design.Flow
{
    using System.ComponentModel;
    public enum TruthTableType
    {
        [Description("Data Return Rule (Single)")]
        DataReturnRule = 0x00,
        [Description("Action Rule")]
        ActionRule = 0x01,
        [Description("Data Return Rule (Multiple)")]
        MultipleDataRule = 0x02
    }
}
