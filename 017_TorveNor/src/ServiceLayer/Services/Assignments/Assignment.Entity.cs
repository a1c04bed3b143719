using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// A task given to accounts, groups, roles or folder rights (the AssignedTo rows that share its
    /// id). What the task offers and how it completes comes from its Handler; the dates drive the
    /// escalation from Current through Warn, Late and Escalated to expiry.
    /// </summary>
    [ORMEntity("entity_assignment")]
    [DataContract]
    [Writable]
    public class Assignment : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        private string assignmentId;

        [WritableValue, ORMField(typeof(ORMWritableFieldConverter))]
        private IAssignmentHandler handler;
        [WritableValue, ORMField(typeof(ORMWritableFieldConverter))]
        private IAssignmentEscalationHandler[] escalationHandlers;

        [WritableValue, ORMField]
        private string assignmentType;

        [WritableValue, ORMField]
        private DateTime? startDate;

        [WritableValue, ORMField]
        private DateTime? warnDate;

        [WritableValue, ORMField]
        private DateTime? lateDate;

        [WritableValue, ORMField]
        private DateTime? escalateDate;

        [WritableValue, ORMField]
        private DateTime? expirationDate;

        [WritableValue, ORMField]
        private bool isCurrent;

        [WritableValue, ORMField]
        private bool completed;

        [WritableValue, ORMField]
        private DateTime? completedDateTime;

        [WritableValue, ORMField]
        private string completedBy;

        [WritableValue, ORMField]
        private string completedResult;

        [WritableValue, ORMField(typeof(TextFieldConverter))]
        private string notes;

        [WritableValue, ORMField]
        private string priority;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string flowId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string stepId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string flowTrackingId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string stepTrackingId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string assignmentStartFlowId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string assignmentWarnFlowId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string assignmentLateFlowId;

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        private string assignmentEscalteFlowId;

        [WritableValue, ORMField]
        private bool doNotSendDefaultNotification;

        [WritableValue, ORMField]
        private string notificationSubject;

        [WritableValue, ORMField(typeof(TextFieldConverter))]
        private string notificationMessage;

        [WritableValue, ORMField]
        private bool bringUpOnLogin;

        [WritableValue, ORMField]
        private string folderState;

        [WritableValue, ORMField]
        private string validOnlyInFolderState;

        [WritableValue, ORMField(typeof(ORMWritableFieldConverter))]
        private ViewOnlyFormInstruction viewInstructions;

        /// <summary>
        /// Names of everyone the assignment is given to, rebuilt by AssignedTo.BuildAllAssignTo.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        private string allAssignments;

        [ORMField]
        private DateTime? interactionStartedDate;

        [WritableValue, ORMField]
        private DateTime? nextCheckTime;

        [DataMember]
        public string AssignmentId
        {
            get { return assignmentId; }
            set { assignmentId = value; }
        }

        /// <summary>
        /// Gives the actions of the assignment and its short name.
        /// </summary>
        public IAssignmentHandler Handler
        {
            get { return handler; }
            set { handler = value; }
        }

        /// <summary>
        /// The handlers told when the assignment becomes current, warns, is late, escalates,
        /// expires or completes.
        /// </summary>
        public IAssignmentEscalationHandler[] EscalationHandlers
        {
            get { return escalationHandlers; }
            set { escalationHandlers = value; }
        }

        /// <summary>
        /// The handler's short name, stored on save so that assignments can be picked by type.
        /// </summary>
        [DataMember]
        public string AssignmentType
        {
            get { return assignmentType; }
            set { assignmentType = value; }
        }

        [DataMember]
        public DateTime? StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        [DataMember]
        public DateTime? WarnDate
        {
            get { return warnDate; }
            set { warnDate = value; }
        }

        [DataMember]
        public DateTime? LateDate
        {
            get { return lateDate; }
            set { lateDate = value; }
        }

        [DataMember]
        public DateTime? EscalateDate
        {
            get { return escalateDate; }
            set { escalateDate = value; }
        }

        [DataMember]
        public DateTime? ExpirationDate
        {
            get { return expirationDate; }
            set { expirationDate = value; }
        }

        /// <summary>
        /// Worked out on save: not completed and started (no start date or one already past).
        /// </summary>
        [DataMember]
        public bool IsCurrent
        {
            get { return isCurrent; }
            set { isCurrent = value; }
        }

        /// <summary>
        /// The earliest of the escalation handlers' check times, worked out on save; null when
        /// completed or when nothing is to be checked. AssignmentEscalationJob runs the checks due.
        /// </summary>
        [DataMember]
        public DateTime? NextCheckTime
        {
            get { return nextCheckTime; }
            set { nextCheckTime = value; }
        }

        [DataMember]
        public bool Completed
        {
            get { return completed; }
            set { completed = value; }
        }

        [DataMember]
        public DateTime? CompletedDateTime
        {
            get { return completedDateTime; }
            set { completedDateTime = value; }
        }

        /// <summary>
        /// Names of everyone the assignment is given to (see allAssignments).
        /// </summary>
        [DataMember]
        public string AllAssignments
        {
            get { return allAssignments; }
            set { allAssignments = value; }
        }

        /// <summary>
        /// Seconds from the assignment's creation to its completion, or to now while it is open.
        /// </summary>
        public double AssignmentTimeInSeconds
        {
            get { return ((completed && completedDateTime.HasValue ? completedDateTime.Value : DateUtilities.Now()) - CreatedOnDate).TotalSeconds; }
        }

        /// <summary>
        /// Seconds from the first opening of the assignment's form to its completion, or to now while
        /// it is open; 0 when the form was never opened.
        /// </summary>
        public double AssignmentInteractionTimeInSeconds
        {
            get
            {
                if (!interactionStartedDate.HasValue)
                    return 0;
                return ((completed && completedDateTime.HasValue ? completedDateTime.Value : DateUtilities.Now()) - interactionStartedDate.Value).TotalSeconds;
            }
        }

        [DataMember]
        public string CompletedBy
        {
            get { return completedBy; }
            set { completedBy = value; }
        }

        [DataMember]
        public string CompletedResult
        {
            get { return completedResult; }
            set { completedResult = value; }
        }

        [DataMember]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        /// <summary>
        /// Name of an AssignmentPriority, e.g. "High".
        /// </summary>
        [DataMember]
        public string Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        [DataMember]
        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        [DataMember]
        public string StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }

        [DataMember]
        public string FlowTrackingId
        {
            get { return flowTrackingId; }
            set { flowTrackingId = value; }
        }

        [DataMember]
        public string StepTrackingId
        {
            get { return stepTrackingId; }
            set { stepTrackingId = value; }
        }

        [DataMember]
        public string AssignmentStartFlowId
        {
            get { return assignmentStartFlowId; }
            set { assignmentStartFlowId = value; }
        }

        [DataMember]
        public string AssignmentWarnFlowId
        {
            get { return assignmentWarnFlowId; }
            set { assignmentWarnFlowId = value; }
        }

        [DataMember]
        public string AssignmentLateFlowId
        {
            get { return assignmentLateFlowId; }
            set { assignmentLateFlowId = value; }
        }

        [DataMember]
        public string AssignmentEscalteFlowId
        {
            get { return assignmentEscalteFlowId; }
            set { assignmentEscalteFlowId = value; }
        }

        [DataMember]
        public bool DoNotSendDefaultNotification
        {
            get { return doNotSendDefaultNotification; }
            set { doNotSendDefaultNotification = value; }
        }

        [DataMember]
        public string NotificationSubject
        {
            get { return notificationSubject; }
            set { notificationSubject = value; }
        }

        [DataMember]
        public string NotificationMessage
        {
            get { return notificationMessage; }
            set { notificationMessage = value; }
        }

        [DataMember]
        public bool BringUpOnLogin
        {
            get { return bringUpOnLogin; }
            set { bringUpOnLogin = value; }
        }

        [DataMember]
        public string FolderState
        {
            get { return folderState; }
            set { folderState = value; }
        }

        [DataMember]
        public string ValidOnlyInFolderState
        {
            get { return validOnlyInFolderState; }
            set { validOnlyInFolderState = value; }
        }

        public ViewOnlyFormInstruction ViewInstructions
        {
            get { return viewInstructions; }
            set { viewInstructions = value; }
        }

        /// <summary>
        /// The portal page that runs the assignment.
        /// </summary>
        public string URL
        {
            get
            {
                return PortalHelper.MakePortalUrl("AssignmentRun.aspx?" + AssignmentService.ASSIGNMENT_RUN_PAGE_ID_ARG + "=" + HttpUtility.UrlEncode(assignmentId));
            }
        }

        /// <summary>
        /// Every account, group, role and folder-rights row the assignment is given to.
        /// </summary>
        public static List<AssignedTo> GetAllAssignedTos(string assignmentId)
        {
            List<AssignedTo> assignedTos = new List<AssignedTo>();
            WhereCondition[] byAssignment = new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId) { FieldConverter = new KeyFieldConverter() } };
            assignedTos.AddRange(new ORM<AssignedToAccount>().Fetch(byAssignment));
            assignedTos.AddRange(new ORM<AssignedToGroup>().Fetch(byAssignment));
            assignedTos.AddRange(new ORM<AssignedToRole>().Fetch(byAssignment));
            assignedTos.AddRange(new ORM<AssignedToFolder>().Fetch(byAssignment));
            return assignedTos;
        }

        /// <summary>
        /// True when some account or group is left out of this assignment.
        /// </summary>
        public bool HasAnyExclusion()
        {
            return ExcludeAssignToAccount.GetForAssignment(assignmentId).Any() || ExcludeAssignToGroup.GetForAssignment(assignmentId).Any();
        }

        /// <summary>
        /// Called once the account's row is gone: the list of names is rebuilt from the rows left.
        /// </summary>
        public void RemoveUserFromAssignedUsers(string emailAddress)
        {
            allAssignments = AssignedTo.BuildAllAssignTo(assignmentId);
        }

        /// <summary>
        /// Called once the group's row is gone: the list of names is rebuilt from the rows left.
        /// </summary>
        public void RemoveGroupFromAssignedGroups(string groupName)
        {
            allAssignments = AssignedTo.BuildAllAssignTo(assignmentId);
        }

        /// <summary>
        /// Records when a user first opened the assignment's form; later calls keep the first time.
        /// </summary>
        public void SetAssignmentInteractionStarted()
        {
            if (interactionStartedDate.HasValue)
            {
                return;
            }
            interactionStartedDate = DateUtilities.Now();
            new ORM<Assignment>().Store(this, false, false, "interaction_started_date");
        }

        /// <summary>
        /// True when nobody holds a lock on the assignment or the lock is held by the caller: the
        /// root user context when asRootUser is set, else the current one.
        /// </summary>
        public bool AmILeaseHolderOrUnleased(bool asRootUser)
        {
            AbstractUserContext context = asRootUser ? UserContextHolder.GetRootUserContext() : UserContextHolder.GetCurrent();
            if (!ObjectLockService.ObjectLockService.Instance.IsLocked(context, assignmentId))
            {
                return true;
            }
            return ObjectLockService.ObjectLockService.Instance.IsLockedByMe(context, assignmentId);
        }

        public override void BeforeSave()
        {
            if (handler != null)
            {
                assignmentType = handler.GetEntityShortName(this);
            }
            isCurrent = !completed && (!startDate.HasValue || startDate.Value <= DateUtilities.Now());
            if (!completed)
            {
                // A new assignment starts its escalation as current or waiting for its start date;
                // later states are set by AssignmentEscalationJob as their dates pass.
                if (string.IsNullOrEmpty(State))
                    State = isCurrent ? "Current" : "Pending Date";
                if (!isCurrent && (escalationHandlers == null || escalationHandlers.Length == 0))
                    escalationHandlers = new IAssignmentEscalationHandler[] { new StartDateAssignmentEscalationHandler() };
            }
            nextCheckTime = completed ? null : (escalationHandlers ?? new IAssignmentEscalationHandler[0])
                .SelectMany(h => h.NextCheckDateTimes(new SystemUserContext(), this) ?? new AssignmentEscalationCheckData[0])
                .Select(c => (DateTime?)c.When).Min();
            base.BeforeSave();
        }

        public override string GetEntityShortName()
        {
            if (handler != null)
            {
                return handler.GetEntityShortName(this);
            }
            return base.GetEntityShortName();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (handler == null)
            {
                return new BaseActionType[0];
            }
            return handler.GetAssignmentActions(userContext, this) ?? new BaseActionType[0];
        }
    }
}
