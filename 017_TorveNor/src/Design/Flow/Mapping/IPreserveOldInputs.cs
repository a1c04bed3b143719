/*
 * A data consumer that, given input mappings, yields the data descriptions to keep for those
 * inputs.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
    internal interface IPreserveOldInputs : IDataConsumer
    {
        IEnumerable<DataDescription> GetPreservedDataDescriptionsForInputs(IEnumerable<IInputMapping> mappings);

    }
}
