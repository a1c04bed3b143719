/*
 * A delta action whose only WritableValue is ActionFlowTrackingId. Its processing, pre-save, Read
 * and Save bodies are all empty, so it names the tracking data it targets and changes nothing when
 * applied.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow
{
    [Writable]
    public class StepCountDeltaAction : IFlowDeltaAction
    {

        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        DataPair[] allCounts;

        public void ProcessFlowAction(AbstractFlowTrackingData data)
        {
        }

        public void PreSave(PrimaryFlowTrackingData data)
        {
        }

        #region IWritable Members

        public void Read(ReadStream stream)
        {
        }

        public void Save(WriteStream stream)
        {
        }

        #endregion
        public override string ToString()
        {
            return GetType().ToString() + " for " + this.ActionFlowTrackingId;
        }
    }
}
