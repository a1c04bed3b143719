using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface;

public interface IFlowAwareInputMappingChanged : IFlowAwareStep
{
    /// <summary>
    /// Notification when a mapping is added, so the step can react accordingly, such as adding related output scenarios
    /// </summary>
    /// <param name="mapping"></param>
    void MappingAdded(IInputMapping mapping);

    /// <summary>
    /// Notification when a mapping is removed, so the step can react accordingly, such as removing related output scenarios
    /// </summary>
    /// <param name="mapping"></param>
    void MappingRemoved(IInputMapping mapping);
}
