using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Pluggable handler for assignment lifecycle events. Each method matches a state from
    /// AssignmentHandlerEscalationType. Writable, as the assignment stores its handlers.
    /// </summary>
    [Writable]
    public interface IAssignmentEscalationHandler
    {
        /// <summary>
        /// Settable so the stored handler can carry its own id.
        /// </summary>
        String ID { get; set; }

        /// <summary>
        /// Each void callback takes the same pair of arguments, the user context and the
        /// assignment.
        /// </summary>
        void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment);
        void AssignmentWarn(AbstractUserContext userContext, Assignment assignment);
        void AssignmentLate(AbstractUserContext userContext, Assignment assignment);
        void AssignmentExpired(AbstractUserContext userContext, Assignment assignment);
        void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment);
        /// <summary>
        /// There is no AssignmentHandlerEscalationType value named Complete, so this callback has
        /// no matching enum entry.
        /// </summary>
        void AssignmentComplete(AbstractUserContext userContext, Assignment assignment);
        void AssignmentCheck(AbstractUserContext userContext, Assignment assignment);
        /// <summary>
        /// Returns an array, so one handler can report several check times for the same assignment.
        /// </summary>
        AssignmentEscalationCheckData[] NextCheckDateTimes(AbstractUserContext userContext, Assignment assignment);
        BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment);
        /// <summary>
        /// Both action methods take the same inputs and return BaseActionType arrays; only their
        /// names tell the two sets apart.
        /// </summary>
        BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment);
    }
}
