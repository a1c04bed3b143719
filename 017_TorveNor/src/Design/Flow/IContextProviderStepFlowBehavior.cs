using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines the contract a flow behavior that alters the way the blender context provider works through a step.
    /// </summary>
    public interface IContextProviderStepFlowBehavior : IFlowBehavior
    {
        /// <summary>
        /// This method injects itself by receiving the blender context provider as well as the step its being determined for.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="contextProvider"></param>
        void ProcessStepContextProvider(FlowStep step, BlenderContextProvider contextProvider);
    }
}
