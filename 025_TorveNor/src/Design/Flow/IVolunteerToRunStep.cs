using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// These steps are steps that volunteer to execute in order to
    /// perform some action on dehydration.
    /// </summary>
    public interface IVolunteerToRunStep : IAsyncStep
    {
        /// <summary>
        /// ShouldRun and CanRunMultipleTimes both judge from the current tracking data.
        /// </summary>
        bool ShouldRun(AbstractFlowTrackingData trackingData);
        bool CanRunMultipleTimes(AbstractFlowTrackingData trackingData);
    }

}
