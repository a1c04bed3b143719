using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Flow Steps or Rule Steps that require preserving inputs should implement this interface.
/// </summary>
internal interface IPreserveUpgradedInputs : IDataConsumer
{
    /// <summary>
    /// Lets a step keep input descriptions during an upgrade so mappings that already exist are not
    /// dropped.
    /// </summary>
    IEnumerable<DataDescription> GetPreserveUpgradedDataDescriptionsForInputs(IEnumerable<IInputMapping> mappings, DataDescription[] inputData);
}
