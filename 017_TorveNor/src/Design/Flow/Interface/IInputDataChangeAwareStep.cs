using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// This interface is used to detect changes in the available data sets from "Add Flow Input" or "Add Rule Input".
/// It is not used for detecting changes to persisted input mappings.
/// </summary>
public interface IInputDataChangeAwareStep : IStep, IDataProducer
{
    /// <summary>
    /// inputs is the full current set of flow or rule inputs, not only the ones that changed.
    /// </summary>
    void OnFlowInputDataChanged(IEnumerable<DataDescription> inputs);
}
