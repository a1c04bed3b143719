/*
 * Async step that decides from flow tracking data whether it should run, and whether it may run
 * more than once.
 */
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    public interface IVolunteerToRunStep : IAsyncStep
    {
        bool ShouldRun(AbstractFlowTrackingData trackingData);
        bool CanRunMultipleTimes(AbstractFlowTrackingData trackingData);
    }
}
