using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface is designed for use-cases where a StartFlowStep
    /// can offer up additional data to treat as part of flow restarts.
    /// For example, if an email is being registered with the bus
    /// though a start-event, that email would need to be stored with
    /// the flow data so that the flow can be properly restarted (as if
    /// the email had been sent immediately).
    /// </summary>
    public interface IStepWithAdditionalData : IStep, IDataProducer, IFlowEntity
    {
        /// <summary>
        /// The partial path resolves through the enclosing TorveNor namespace to TorveNor.ServiceLayer,
        /// because ContextData is not imported here.
        /// </summary>
        ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData();
    }

}
