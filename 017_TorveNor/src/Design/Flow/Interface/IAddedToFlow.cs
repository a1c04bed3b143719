using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Interface for FlowSteps that need notification if they are added or removed from a flow.  Good for adding output mappings, etc.
/// </summary>
public interface IAddedToFlow : IFlowAwareStep, IDataProducer
{
    /// <summary>
    /// Called when the step is placed in a flow, after which Flow and FlowStep can be used to add
    /// output mappings.
    /// </summary>
    void AddedToFlow();
    void RemovedFromFlow();
}
