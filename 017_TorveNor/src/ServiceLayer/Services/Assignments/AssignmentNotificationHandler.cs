using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Escalation handler that notifies the assigned users each time the assignment becomes
    /// current, warns, is late, expires or escalates.
    /// </summary>
    [DataContract]
    public class AssignmentNotificationHandler : BaseAssignmentEscalationHandler
    {
        #region Event methods
        public override void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment)
        {
            AssignmentNotificationHelper.QueueNotification(assignment);
        }

        public override void AssignmentWarn(AbstractUserContext userContext, Assignment assignment)
        {
            AssignmentNotificationHelper.QueueNotification(assignment);
        }

        public override void AssignmentLate(AbstractUserContext userContext, Assignment assignment)
        {
            AssignmentNotificationHelper.QueueNotification(assignment);
        }

        public override void AssignmentExpired(AbstractUserContext userContext, Assignment assignment)
        {
            AssignmentNotificationHelper.QueueNotification(assignment);
        }

        public override void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment)
        {
            AssignmentNotificationHelper.QueueNotification(assignment);
        }

        /// <summary>
        /// A completed assignment needs no notice.
        /// </summary>
        public override void AssignmentComplete(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// The state changes above carry the notices, so the periodic check adds none.
        /// </summary>
        public override void AssignmentCheck(AbstractUserContext userContext, Assignment assignment)
        { }
        #endregion

        /// <summary>
        /// This handler offers no actions of its own.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[0];
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[0];
        }
    }
}
