/*
 * Holds the index and group count of an iteration that is in progress, kept between runs.
 * CloneData returns a separate copy, so callers can advance Index without changing the stored
 * instance.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    internal class ForEachStepData : ICloneableData
    {
        [WritableValue]
        public int Index { get; set; }

        [WritableValue]
        public int Count { get; set; }

        public object CloneData()
        {
            return new ForEachStepData()
            {
                Count = this.Count,
                Index = this.Index
            };
        }
    }
}
