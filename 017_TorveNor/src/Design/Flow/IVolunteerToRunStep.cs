using TorveNor.Design.Flow.Debugging.Debugger;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Strategy.Step.Execution;
using TorveNor.Data.EntityFramework;
using TorveNor.ServiceLayer.Services.Persistence.Provider;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Documentation.XMLAttributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Persistence;
using TorveNor.Data.EntityFramework.Query;
using TorveNor.Utilities.DescriptionHelpers;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Async step that decides for itself whether it runs for the current tracking data.
    /// </summary>
    public interface IVolunteerToRunStep : IAsyncStep
    {
        bool ShouldRun(AbstractFlowTrackingData trackingData);
        /// <summary>
        /// Whether the step may run more than once for the same tracking data.
        /// </summary>
        bool CanRunMultipleTimes(AbstractFlowTrackingData trackingData);
    }
}
