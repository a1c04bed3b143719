/*
 * Pairs a row step id with a value of any type.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public sealed class TruthTableResult
    {
        public string RowStepId { get; set; }

        public object Value { get; set; }
    }
}
