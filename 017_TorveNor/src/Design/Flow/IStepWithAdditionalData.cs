using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides the ability to output extra data when running in debug mode.  Useful for situations like sub flows, or 
    /// persistence when getting state during a run.
    /// </summary>
    public interface IStepWithAdditionalData : IStep, IDataProducer
    {
        /// <summary>
        /// Returns the list of additional data that was produced on the last iteration.
        /// </summary>
        ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData();
    }
}
