using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that is given the chance to produce a result before it runs.
    /// </summary>
    public interface IConditionalRunStep : IStep
    {
        /// <summary>
        /// Called before the step runs.
        /// </summary>
        /// <param name="currentData">The current flow data.</param>
        /// <returns>The result of the pre run.</returns>
        ResultData PreRun(FlowStateData currentData);
    }
}
