/*
 * Carries annotation changes for one flow as a serializable client event that can be folded into
 * an earlier event of the same kind. Merging appends this event's annotations to the target's
 * array. Queued notifications for the same flow and notification type therefore collapse into one
 * event that holds all their annotations in order.
 */
using TorveNor.Design.Flow.Annotations;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class FlowServiceAnnotationNotification : FlowServiceNotification, IMergeableEvent
    {
        [DataMember]
        public FlowAnnotation[] Annotations { get; set; }

        protected FlowServiceAnnotationNotification() : base()
        {
        }

        public FlowServiceAnnotationNotification(string flowId, FlowAnnotation annotation, FlowServiceNotificationType notificationType) : base(flowId, notificationType)
        {
            // Only support one annotation at a time for now.
            this.Annotations = annotation == null ? new FlowAnnotation[] { } : new FlowAnnotation[] { annotation };
        }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            if (!(ev is FlowServiceAnnotationNotification))
            {
                return false;
            }

            var item = (FlowServiceAnnotationNotification)ev;
            // Events combine only when they have the same flow id and the same notification type.
            return item.FlowId == this.FlowId && item.NotificationType == this.NotificationType;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            if (!this.CanMergeInto(ev))
            {
                throw new InvalidOperationException("Cannot merge into specified event.");
            }

            var item = (FlowServiceAnnotationNotification)ev;
            // Either array may be null, for example after deserialization or through the public
            // setter, and is treated as empty. The target's annotations come first, so a target
            // holding [a] merged with this event holding [b] ends with [a, b].
            item.Annotations = (item.Annotations ?? new FlowAnnotation[0]).Concat(this.Annotations ?? new FlowAnnotation[0]).ToArray();
        }
    }
}
