/*
 * Implements a flow delta action and IWritable with members that do nothing: processing, pre-save,
 * read and save all return at once. Only ActionFlowTrackingId holds data, and ToString reports the
 * type name with that id.
 */
using System.Security.Cryptography.X509Certificates;


using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class StepCountDeltaAction : IFlowDeltaAction, IWritable
    {
        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        private DataPair[] allCounts; //  used to fulfill old json tests where this was an array

        public void ProcessFlowAction( AbstractFlowTrackingData data )
        {
            return;
        }

        public void PreSave( PrimaryFlowTrackingData data )
        {
            return;
        }

        /// <summary>
        /// Read consumes nothing from the stream and Save writes nothing to it.
        /// </summary>
        public void Read( ReadStream stream )
        {
            return;
        }

        public void Save( WriteStream stream )
        {
            return;
        }

        /// <summary>
        /// Only used for debugging
        /// 
        /// </summary>
        public override string ToString() => GetType().ToString() + " for " + ActionFlowTrackingId;
    }
}
