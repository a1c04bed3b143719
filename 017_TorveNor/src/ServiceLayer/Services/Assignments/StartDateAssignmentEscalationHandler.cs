using System.Web;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Represens an escalation handler class.
    /// </summary>
    public class StartDateAssignmentEscalationHandler : BaseAssignmentEscalationHandler
    {
        #region Event methods
        /// <summary>
        /// Handles CURRENT state check.
        /// </summary>
        public override void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles WARN state check.
        /// </summary>
        public override void AssignmentWarn(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles LATE state check.
        /// </summary>
        public override void AssignmentLate(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles EXPIRED state check.
        /// </summary>
        public override void AssignmentExpired(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles ESCALATE state check.
        /// </summary>
        public override void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles COMPLETE state check.
        /// </summary>
        public override void AssignmentComplete(AbstractUserContext userContext, Assignment assignment)
        { }

        /// <summary>
        /// Handles CHECK state for every escalation check for every assignment.
        /// </summary>
        public override void AssignmentCheck(AbstractUserContext userContext, Assignment assignment)
        { }
        #endregion

        /// <summary>
        /// Creates a list of actions for an assignment.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment)
        {
            // No actions are offered for assignments handled here.
            return new BaseActionType[0];
        }

        /// <summary>
        /// Creates a list of create actions for an assignment.
        /// </summary>
        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[0];
        }
    }
}
