using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Utilities;


namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Implemented by a FlowStep, this interface provides a way to generate a shape and color for the step when it is dropped on the flow.
    /// This is used for steps that are <see cref="TorveNor.Design.Flow.Mapping.IDataProducer"/>, <see cref="TorveNor.Design.Flow.Mapping.IDataConsumer"/>, or both.  
    /// </summary>
    public interface IStepWithDefaultShapeSettings
    {
        /// <summary>
        /// Shape and color applied when the step is dropped on the flow.
        /// </summary>
        FlowStepShapeSettings DefaultShapeSettings { get; }
    }
}
