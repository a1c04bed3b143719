using TorveNor.Design.Flow.Debugging.Debugger;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Strategy.Step.Execution;
using TorveNor.ServiceLayer.Data.EntityFramework;
using TorveNor.ServiceLayer.Services.Persistence.Provider;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Documentation.XMLAttributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Persistence;
using TorveNor.ServiceLayer.Data.EntityFramework.Query;
using TorveNor.Utilities.DescriptionHelpers;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Step that warns the user before it is deleted.
    /// </summary>
    public interface IStepWithDeleteWarning : IStep, IDataProducer
    {
        /// <summary>
        /// Text of the warning shown before the step is deleted.
        /// </summary>
        string GetDeleteWarning();
    }
}
