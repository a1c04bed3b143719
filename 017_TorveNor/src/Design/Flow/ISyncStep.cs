using TorveNor.Design.Flow.Service.Debugging;

using TorveNor.Design.Flow.Mapping;


using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Step that does its work inside Run and returns the result.
    /// </summary>
    public interface ISyncStep : IStep, IDataProducer
    {
        /// <summary>
        /// Should Run synchronously.  It's possible to run asynchronously, but that's taken care of in the flow execution engine,
        /// so that developers of Functions never need to worry about the complexity
        /// </summary>
        ResultData Run(StepStartData data);
    }
}
