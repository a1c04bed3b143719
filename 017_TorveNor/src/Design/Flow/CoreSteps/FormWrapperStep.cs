/*
 * Defines a flow step that picks or creates a form. When the form closes, it releases the lock on
 * the step's assignment if the current user holds that lock. It then clears the flow engine for
 * the top-level flow. FormClosed reads the FormWrapperStepData stored on the running step to find
 * the assignment.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ObjectLockService;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using System.Threading.Tasks;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [AutoRegisterStep("[Pick or Create Form]", "Designer Entities", "Forms [Interaction]")]
    public class FormWrapperStep : BaseFormStep, IValidationSource
    {
        private Log log = new Log("FlowStep");

        #region Overrides
        /// <summary>
        /// Passes an empty form id and false for avoidRefreshingRegistration to the base. Only this
        /// constructor fills in the HTML-wrapped email subjects, and only when they are empty, so a
        /// value already set is kept.
        /// </summary>
        public FormWrapperStep() : base(string.Empty, false)
        {
            if (string.IsNullOrEmpty(emailSubject))
            {
                emailSubject = string.Format("<html><body>{0}</body></html>", "Flowdesk: Respond To Task");
            }
            if (string.IsNullOrEmpty(subjectResponseDoesNotMatch))
            {
                subjectResponseDoesNotMatch = string.Format("<html><body>{0}</body></html>", "Flowdesk: Response Does Not Match");
            }

        }

        public FormWrapperStep(bool avoidRefreshingRegistration) : base(string.Empty, avoidRefreshingRegistration)
        {
        }

        public FormWrapperStep(string formId) : base(formId)
        {

        }

        public FormWrapperStep(ElementRegistration formData) : base(formData)
        {

        }

        /// <summary>
        /// Checks the lock with the root user context, so a lock held by another user is left in
        /// place. The system-context lookup only confirms that the assignment still exists before
        /// the release.
        /// </summary>
        public void FormClosed(RunningStepData runningStepData, bool forceClearData)
        {
            FormWrapperStepData stepData = runningStepData.GetStepCustomData<FormWrapperStepData>();
            if (stepData != null && stepData.AssignmentId != null)
            {
                Assignment assignment = AssignmentService.Instance.GetByID(new SystemUserContext(), stepData.AssignmentId);
                if (assignment != null && ObjectLockService.Instance.IsLockedByMe(UserContextHolder.GetRootUserContext(), stepData.AssignmentId))
                {
                    ObjectLockService.Instance.ReleaseLock(UserContextHolder.GetRootUserContext(), stepData.AssignmentId);
                }
            }
            // Runs even when no assignment id is recorded. It clears the engine under the id
            // returned by GetTopFlowTrackingId rather than the step's own tracking id, and passes
            // forceClearData through unchanged.
            FlowEngine.ClearEngine(FlowEngine.GetTopFlowTrackingId(runningStepData.FlowTrackingId), forceClearData);
        }
        #endregion

    }
}
