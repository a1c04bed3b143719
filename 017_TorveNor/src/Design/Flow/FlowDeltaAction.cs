/*
 * Generic base for flow delta actions that carry a tracking id and a typed data payload, both
 * marked WritableValue. Subclasses must implement ProcessFlowAction to apply the payload to
 * tracking data, and may override PreSave, which does nothing here.
 */
using Newtonsoft.Json;

using TorveNor.Design.ConfigurationStorage;


using TorveNor.ServiceLayer.Services.ContextData;

using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{
    [Writable]
    public abstract class FlowDeltaAction<T> : IFlowDeltaAction
    {
        [WritableValue]
        private string _actionFlowTrackingId;

        [WritableValue]
        private T data;

        public abstract void ProcessFlowAction( AbstractFlowTrackingData data );

        public virtual void PreSave( PrimaryFlowTrackingData data )
        {
        }

        public string ActionFlowTrackingId
        {
            get { return this._actionFlowTrackingId; }
            set { this._actionFlowTrackingId = value; }
        }

        public T Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        /// <summary>
        /// Only used for debugging
        /// </summary>
        public override string ToString()
        {
            // Guards both a null Data and any exception from Data.ToString, falling back to the
            // type name and tracking id.
            if ( this.Data == null )
                return GetType().ToString() + " for " + this.ActionFlowTrackingId;

            try
            {
                return $"{GetType().ToString()} for {this.ActionFlowTrackingId} with data {this.Data?.ToString()}";
            }
            catch {
                return GetType().ToString() + " for " + this.ActionFlowTrackingId;
            }
        }

        protected FlowDeltaAction()
        {
        }

        /// <summary>
        /// As a static field of a generic class, one log instance exists per closed type, such as
        /// FlowDeltaAction&lt;int&gt;.
        /// </summary>
        protected static Log log = new Log("Flow Engine");
    }
}
