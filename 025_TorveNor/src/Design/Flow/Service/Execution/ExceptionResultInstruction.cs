using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that an exception has occured
    /// </summary>
    [DataContract]
    [Writable]
    public class ExceptionResultInstruction : FlowExecutionStateInstruction
    {
        public ExceptionResultInstruction()
        {
        }


        /// <summary>
        /// Makes an instruction describing an exception
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <param name="stepTrackingId1"></param>
        /// <param name="exceptionMessage"></param>
        /// <param name="exceptionText"></param>
        public ExceptionResultInstruction(string flowTrackingId, string stepTrackingId1, string exceptionMessage, string exceptionText)
            : base(flowTrackingId)
        {
            ExceptionMessage = exceptionMessage;
            ExceptionText = exceptionText;
            stepTrackingId = stepTrackingId1;
        }

        /// <summary>
        /// Wraps an exception with no step tracking id; ExceptionValue is set after the chained
        /// constructor, so any described-exception fields override the defaults copied from the
        /// message and text.
        /// </summary>
        public ExceptionResultInstruction(string flowTrackingId, Exception ex)
            : this(flowTrackingId, null, ex.Message, ex.ToString())
        {
            ExceptionValue = ex;
        }

        /// <summary>
        /// Same as the two-argument form but keeps the step tracking id, which PlatformEntityId
        /// joins to the flow tracking id.
        /// </summary>
        public ExceptionResultInstruction(string flowTrackingId, string stepTrackingId, Exception ex)
            : this(flowTrackingId, stepTrackingId, ex.Message, ex.ToString())
        {
            ExceptionValue = ex;
        }


        private Exception _exceptionValue;

        /// <summary>
        /// Setting this copies the rich name, description, entity type and entity id from an
        /// IDescribedException; other exceptions leave those fields unchanged, so their getters
        /// fall back to the message and text.
        /// </summary>
        public Exception ExceptionValue
        {
            get => _exceptionValue;
            set
            {
                _exceptionValue = value;
                if (value is IDescribedException)
                {
                    IDescribedException exception = value as IDescribedException;

                    RichDescription = exception.GetRichDescription();
                    RichName = exception.GetRichName();
                    // A null entity type yields a null name here, and PlatformEntityTypeName then
                    // falls back to the FlowStepErrorPlatformEntity name.
                    platformEntityType = exception.GetEntityType()?.FullName;
                    platformEntityId = exception.GetEntityId();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the exception message.
        /// </summary>
        /// <value>
        /// The exception message.
        /// </value>
        [DataMember]
        [WritableValue]
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Gets or sets the exception text.
        /// </summary>
        /// <value>
        /// The exception text.
        /// </value>
        [DataMember]
        [WritableValue]
        public string ExceptionText { get; set; }



        /// <summary>
        /// Not a data member, so the step tracking id reaches the client only through
        /// PlatformEntityId.
        /// </summary>
        private string stepTrackingId;

        /// <summary>
        /// Gets or sets the step tracking id.
        /// </summary>
        /// <value>
        /// The step tracking id.
        /// </value>
        public string StepTrackingId
        {
            get { return stepTrackingId; }
            set { stepTrackingId = value; }
        }

        private string title;
        /// <summary>
        /// Simple title for the exception.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string Title
        {
            // Defaults to "Flow Run Error" while unset; setting null restores the default.
            get => title ?? "Flow Run Error";
            set => title = value;
        }

        private string richName;
        /// <summary>
        /// The exception's rich name.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string RichName
        {
            // Falls back to ExceptionMessage until a rich name is set.
            get => richName ?? ExceptionMessage;
            set => richName = value;
        }

        private string richDescription;
        /// <summary>
        /// Exception's rich description.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string RichDescription
        {
            // Falls back to ExceptionText until a rich description is set.
            get => richDescription ?? ExceptionText;
            set => richDescription = value;
        }

        [WritableValue]
        private string platformEntityType;

        /// <summary>
        /// Fully qualified entity type name (platform entity type) to be used by the client.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string PlatformEntityTypeName
        {
            get
            {
                // No entity id means no entity type either, so the client gets both or neither.
                if (string.IsNullOrEmpty(PlatformEntityId)) return null;
                if (!string.IsNullOrEmpty(platformEntityType)) return platformEntityType;

                // Default type name is built from this class's namespace, so moving the class
                // changes the name sent to the client.
                return GetType().Namespace + "." + "FlowStepErrorPlatformEntity";
            }
            set => platformEntityType = value;
        }

        [WritableValue]
        private string platformEntityId;

        /// <summary>
        /// Entity id to be consumed by the client.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string PlatformEntityId
        {
            get
            {
                if (!string.IsNullOrEmpty(platformEntityId)) return platformEntityId;

                // Example: flow "F1" with no step gives "F1"; flow "F1" with step "S2" gives
                // "F1|S2"; neither gives null. A step with no flow gives "|S2".
                if (string.IsNullOrEmpty(FlowTrackingId) && string.IsNullOrEmpty(StepTrackingId)) return null;
                if (!string.IsNullOrEmpty(FlowTrackingId) && string.IsNullOrEmpty(StepTrackingId)) return FlowTrackingId;

                return FlowTrackingId + "|" + StepTrackingId;
            }
            set => platformEntityId = value;
        }
    }
}
