using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A flow aware step that can be set up from a data description.
    /// </summary>
    public interface IDataAwareFlowStep : IFlowAwareStep
    {
        /// <summary>
        /// Whether the step applies to the given data.
        /// </summary>
        bool IsApplicable(DataDescription dataDescription);

        /// <summary>
        /// Sets the step up for the given data.
        /// </summary>
        void Setup(DataDescription data);
    }
}
