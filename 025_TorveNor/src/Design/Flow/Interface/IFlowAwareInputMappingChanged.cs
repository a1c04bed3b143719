using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// Allows for discretionary taking of action if a mapping is added or 
    /// removed from a given step.
    /// </summary>
    public interface IFlowAwareInputMappingChanged: IFlowAwareStep
    {
        /// <summary>
        /// Called with the single mapping that was added or removed.
        /// </summary>
        void MappingAdded(IInputMapping mapping);
        void MappingRemoved(IInputMapping mapping);
	}
}
