/*
 * Defines the serializable notifications the flow designer service raises about a flow. Each
 * carries the flow id, a notification type and optional validation issues, and subclasses add
 * step, connection, toolbox, settings or copy-paste data. Step, settings and connection
 * notifications implement IMergeableEvent. CanMergeInto is called on the newer event with the
 * earlier queued event as its argument, and MergeInto then copies the newer event's data onto that
 * earlier event, so only the earlier object is sent. MergeInto throws InvalidOperationException on
 * pairs it does not accept.
 */
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Every subclass that may be sent where this base type is declared must be listed as a
    /// KnownType; otherwise the data contract serializer rejects it.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FlowServiceDesignerNotification))]
    [KnownType(typeof(FlowPropertyChangedNotification))]
    [KnownType(typeof(FlowServiceStepNotification))]
    [KnownType(typeof(FlowServiceConnectionNotification))]
    [KnownType(typeof(FlowServiceAnnotationNotification))]
    [KnownType(typeof(FlowServiceCopyPasteDataNotification))]
    [KnownType(typeof(FlowServiceToolboxNotification))]
    [KnownType(typeof(FlowServiceRunFlowValidationNotification))]
    [KnownType(typeof(FlowServiceReloadDesignerNotification))]
    [KnownType(typeof(FlowServiceSettingsNotification))]
    public class FlowServiceNotification : IPlatformEvent, ILocalPlatformEvent
    {
        /// <summary>
        /// One static log instance is shared by all notification types; in this code only the step
        /// merge writes to it.
        /// </summary>
        protected static Log log = new Log("Flow Engine");

        /// <summary>
        /// The associated flow id
        /// </summary>
        [DataMember]
        public string FlowId { get; private set; }

        /// <summary>
        /// An optional array of issues that should be displayed.
        /// </summary>
        [DataMember]
        public ValidationIssue[] ValidationIssues { get; set; }

        /// <summary>
        /// The update type of the notification
        /// </summary>
        [DataMember]
        public FlowServiceNotificationType NotificationType { get; set; }

        protected FlowServiceNotification() { }

        public FlowServiceNotification(string flowId, FlowServiceNotificationType notificationType)
        {
            this.FlowId = flowId;
            this.NotificationType = notificationType;
        }
    }

    [DataContract]
    public class FlowServiceDesignerNotification : FlowServiceNotification
    {
        [DataMember]
        public string UserMessage { get; set; }

        /// <summary>
        /// Designer notifications are always of type Update.
        /// </summary>
        public FlowServiceDesignerNotification(string flowId)
          : base(flowId, FlowServiceNotificationType.Update)
        {
        }

        protected FlowServiceDesignerNotification() { }
    }

    [DataContract]
    public class FlowPropertyChangedNotification : FlowServiceNotification
    {
        [DataMember]
        public string ChangedPropertyName { get; set; }

        protected FlowPropertyChangedNotification() { }

        /// <summary>
        /// The argument becomes FlowId.
        /// </summary>
        public FlowPropertyChangedNotification(string ruleId)
          : base(ruleId, FlowServiceNotificationType.Update)
        {

        }
    }

    [DataContract]
    public class FlowServiceToolboxNotification : FlowServiceNotification
    {
        [DataMember]
        public string[] ToolboxPath { get; set; }

        protected FlowServiceToolboxNotification() { }
        public FlowServiceToolboxNotification(string flowId) : base(flowId, FlowServiceNotificationType.Update)
        {
        }

        public FlowServiceToolboxNotification(string flowId, string toolboxNode) : base(flowId, FlowServiceNotificationType.Update)
        {
            // A null, empty or whitespace node leaves ToolboxPath null rather than a one-element
            // array, so a blank name never becomes a path entry.
            ToolboxPath = string.IsNullOrWhiteSpace(toolboxNode) ? null : new[] { toolboxNode };
        }
    }

    [DataContract]
    public class FlowServiceRunFlowValidationNotification : FlowServiceNotification
    {
        protected FlowServiceRunFlowValidationNotification() { }

        public FlowServiceRunFlowValidationNotification(string flowId)
          : base(flowId, FlowServiceNotificationType.Update)
        {

        }
    }

    [DataContract]
    public class FlowServiceCopyPasteDataNotification : FlowServiceNotification
    {

        protected FlowServiceCopyPasteDataNotification() { }

        /// <summary>
        /// The caller's notification type decides HasCopyPasteData.
        /// </summary>
        public FlowServiceCopyPasteDataNotification(string flowId, FlowServiceNotificationType notificationType)
          : base(flowId, notificationType)
        {

        }

        [DataMember]
        public bool HasCopyPasteData
        {
            get
            {
                return this.NotificationType != FlowServiceNotificationType.Delete;
            }
            // Because the setter discards its value, a deserialized object recomputes this value
            // from NotificationType.
            set { } // to appease serlializer
        }
    }

    [DataContract]
    public class FlowServiceStepNotification : FlowServiceNotification, IMergeableEvent
    {
        /// <summary>
        /// The associated flow step id
        /// </summary>
        [DataMember]
        public string FlowStepId { get; private set; }
        /// <summary>
        /// The changed property name.  Used only for subproperty notifications
        /// </summary>
        [DataMember]
        public string ChangedPropertyName { get; set; }

        [DataMember]
        public StepDisplayData DisplayData { get; set; }

        protected FlowServiceStepNotification() { }

        public FlowServiceStepNotification(string flowId, string flowStepId, FlowServiceNotificationType notificationType)
          : base(flowId, notificationType)
        {
            this.FlowStepId = flowStepId;
        }

        /// <summary>
        /// ev is the earlier event. A newer Delete never merges, so it is sent on its own.
        /// Otherwise the earlier event must be an Add or Update for the same step id and flow id.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            FlowServiceStepNotification lastStep = ev as FlowServiceStepNotification;
            if (lastStep == null || this.NotificationType == FlowServiceNotificationType.Delete)
            {
                return false;
            }

            return (lastStep.NotificationType == FlowServiceNotificationType.Add || lastStep.NotificationType == FlowServiceNotificationType.Update) &&
              this.FlowStepId == lastStep.FlowStepId &&
              this.FlowId == lastStep.FlowId;
        }

        /// <summary>
        /// Repeats the CanMergeInto conditions and throws instead of returning false, so a pair
        /// that was not checked cannot be merged silently.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            FlowServiceStepNotification lastStep = ev as FlowServiceStepNotification;
            if (lastStep == null ||
              lastStep.FlowStepId != this.FlowStepId ||
              lastStep.FlowId != this.FlowId ||
              (lastStep.NotificationType != FlowServiceNotificationType.Add && lastStep.NotificationType != FlowServiceNotificationType.Update) ||
              this.NotificationType == FlowServiceNotificationType.Delete)
            {
                throw new InvalidOperationException("Client event cannot be merged with provided object.");
            }



            // The newer display data and validation issues replace the earlier ones, even when the
            // newer values are null.
            lastStep.DisplayData = this.DisplayData;
            // Property names accumulate as a comma list. For example, an earlier "Name" and a
            // newer "Color" give "Name,Color". If the earlier name was null, the result is
            // ",Color", because a null interpolates as empty.
            lastStep.ChangedPropertyName = $"{lastStep.ChangedPropertyName},{this.ChangedPropertyName}"; //collect property names of what changed (collecting for performance reasons)
            lastStep.ValidationIssues = this.ValidationIssues;
            // Add wins over Update. An earlier Add followed by an Update stays Add, so the merged
            // event still reports the step as new.
            lastStep.NotificationType = lastStep.NotificationType == FlowServiceNotificationType.Add || this.NotificationType == FlowServiceNotificationType.Add ? FlowServiceNotificationType.Add : FlowServiceNotificationType.Update;

            log.Debug("Flow step update notification merged for: {0}.", lastStep.ChangedPropertyName);
        }
    }

    [DataContract]
    public class FlowServiceSettingsNotification : FlowServiceNotification, IMergeableEvent
    {
        [DataMember]
        public FlowDisplayData DisplayData { get; set; }

        protected FlowServiceSettingsNotification() { }

        public FlowServiceSettingsNotification(string flowId)
          : base(flowId, FlowServiceNotificationType.Update)
        {

        }

        /// <summary>
        /// Merges only an Update into an earlier Update for the same flow. Add or Delete
        /// notifications are always sent separately.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            FlowServiceSettingsNotification other = ev as FlowServiceSettingsNotification;
            if (other == null || this.NotificationType != FlowServiceNotificationType.Update ||
              other.NotificationType != FlowServiceNotificationType.Update)
            {
                return false;
            }

            return this.FlowId == other.FlowId;
        }

        /// <summary>
        /// Checks only the event type and FlowId, not the notification types that CanMergeInto
        /// tests.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            FlowServiceSettingsNotification other = ev as FlowServiceSettingsNotification;
            if (other == null || other.FlowId != this.FlowId)
            {
                throw new InvalidOperationException("Client event cannot be merged with provided object.");
            }
            // Only DisplayData is carried over. The earlier event keeps its own validation issues
            // and notification type.
            other.DisplayData = this.DisplayData;
        }

    }

    [DataContract]
    public class FlowServiceConnectionNotification : FlowServiceNotification, IMergeableEvent
    {
        [DataMember]
        public string FlowStepConnectionId { get; private set; }

        [DataMember]
        public StepConnectionData DisplayData { get; set; }


        protected FlowServiceConnectionNotification() { }

        public FlowServiceConnectionNotification(string flowId, string flowStepConnectionId, FlowServiceNotificationType notificationType)
          : base(flowId, notificationType)
        {
            this.FlowStepConnectionId = flowStepConnectionId;
        }

        /// <summary>
        /// The newer event must be an Update. The earlier one may be any type except Delete, for
        /// the same connection id and flow id.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            FlowServiceConnectionNotification lastConnection = ev as FlowServiceConnectionNotification;
            if (lastConnection == null || this.NotificationType != FlowServiceNotificationType.Update ||
              lastConnection.NotificationType == FlowServiceNotificationType.Delete)
            {
                return false;
            }

            return this.FlowStepConnectionId == lastConnection.FlowStepConnectionId &&
                   this.FlowId == lastConnection.FlowId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            FlowServiceConnectionNotification lastConnection = ev as FlowServiceConnectionNotification;
            if (lastConnection == null || this.NotificationType != FlowServiceNotificationType.Update ||
              this.FlowStepConnectionId != lastConnection.FlowStepConnectionId || this.FlowId != lastConnection.FlowId ||
              lastConnection.NotificationType == FlowServiceNotificationType.Delete)
            {
                throw new InvalidOperationException("Client event cannot be merged with provided object.");
            }
            // Only display data is copied, so the earlier event keeps its type. For example, an
            // Add followed by an Update is still sent as an Add, now with the newest display data.
            lastConnection.DisplayData = this.DisplayData;
        }
    }
}
