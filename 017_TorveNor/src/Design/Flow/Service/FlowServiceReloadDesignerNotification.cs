/*
 * Asks the designer to reload a flow, sent as an Update notification that merges only into another
 * reload notification for the same flow id.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class FlowServiceReloadDesignerNotification : FlowServiceNotification, IMergeableEvent
    {
        public FlowServiceReloadDesignerNotification(string flowId) : base(flowId, FlowServiceNotificationType.Update)
        {
        }

        #region IMergeableEvent Members

        public bool CanMergeInto(IMergeableEvent ev)
        {
            FlowServiceReloadDesignerNotification notification = ev as FlowServiceReloadDesignerNotification;
            return notification != null && notification.FlowId == this.FlowId;
        }

        /// <summary>
        /// Nothing needs copying because both events carry only the flow id, so the target already
        /// says what this one would.
        /// </summary>
        public void MergeInto(IMergeableEvent ev) { }

        #endregion
    }
}
