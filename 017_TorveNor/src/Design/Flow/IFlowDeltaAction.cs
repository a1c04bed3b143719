
namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A "delta" action is basically something done in a flow that is saved in a journal-like fashion, so that flow can be replayed.
    /// </summary>
    public interface IFlowDeltaAction
    {
        /// <summary>
        /// This applies the action to the flow
        /// </summary>
        /// <param name="data"></param>
        void ProcessFlowAction(AbstractFlowTrackingData data);

        /// <summary>
        /// This performs any validation or extra behaviors on the primary flow data
        /// </summary>
        /// <param name="data"></param>
        void PreSave(PrimaryFlowTrackingData data);

        /// <summary>
        /// This is the tracking id used to correlated a given flow action to the other flow actions executed in the flow
        /// </summary>
        string ActionFlowTrackingId { get; set; }
    }
}
