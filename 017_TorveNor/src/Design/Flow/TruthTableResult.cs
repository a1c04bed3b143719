/*
 * Pairs a truth-table row's step id with an associated value.
 */
#nullable disable

namespace TorveNor.Design.Flow
{
    public sealed class TruthTableResult
    {
        public string RowStepId { get; set; }
        public object Value { get; set; }
    }
}
