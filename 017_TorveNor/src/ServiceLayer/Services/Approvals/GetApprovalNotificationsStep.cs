/*
 * Picks the user accounts and groups to notify for an approval event from the approval level
 * history recorded in the current flow run. Run finds that history under a key derived by
 * GetNextApproversStep, keeps each level whose notification policy fits NotificationType, expands
 * its approvers and splits them into user and group names. The two deduplicated lists leave on the
 * Done path under the names that OutcomeScenarios declares, so the names in both places must stay
 * in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Data;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Approvals;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// A step that determines the list of notification recepient accounts and groups
    /// based on the step tracking data of the current step and all steps' tracking data within the flow.
    /// </summary>
    [AutoRegisterStep("Get Notifications", "Integration", "Approvals")]
    [Writable]
    public sealed class GetApprovalNotificationsStep : ISyncStep, IFlowAwareValidationStep, INotifyPropertyChanged
    {
        /// <summary>
        /// Outcome path name shared by Run's result and the scenario in OutcomeScenarios; the two
        /// must match.
        /// </summary>
        const string DONE_PATH = "Done";

        /// <summary>
        /// Defaults to NewLevel, so without configuration the only levels kept are those with
        /// AfterEachApproval or with a policy that none of the checks in Run names.
        /// </summary>
        private ApprovalNotificationType notificationType = ApprovalNotificationType.NewLevel;

        [WritableValue]
        public ApprovalNotificationType NotificationType
        {
            get
            {
                return notificationType;
            }
            set
            {
                // Assigning the current value returns early, so listeners hear only real changes.
                if (notificationType == value)
                    return;
                notificationType = value;
                OnPropertyChanged("NotificationType");
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Key under which the approval history is looked up, derived from the run data by
            // GetNextApproversStep's helper.
            string approvalStepTrackingKey = GetNextApproversStep.GetTrackingDataId(data);

            PrimaryFlowTrackingData ftd = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID);

            ApproversStepTrackingData ast = null;

            // Missing data ends the run with an exception rather than an empty result.
            var stepData = ftd.GetExecutionData(approvalStepTrackingKey);
            if (stepData == null)
            {
                throw new Exception("No approval level history data found in flow."); 
            }

			// An entry of another type becomes null through the as cast and fails the check below,
			// with a message that names the key.
			ast = stepData as ApproversStepTrackingData;

			if (ast == null)
				throw new Exception(string.Format("Execution data with key '{0}' is null or of a wrong type.", approvalStepTrackingKey));

			List<string> notificationGroupAccountList = new List<string>();
            List<string> notificationAccountsList = new List<string> ();

            // A null LevelHistory is treated as empty, which yields two empty arrays on the Done
            // path.
            foreach (var approvalData in ast.LevelHistory ?? new ApprovalData[]{})
            {
                if (approvalData.NotificationPolicy == NotifyWhen.Never)
                {
                    continue;
                }

                // skip approvers that don't need to be notified
                if (approvalData.NotificationPolicy == NotifyWhen.OnCompletion && NotificationType != ApprovalNotificationType.Approval)
                    continue;
                // Example: a level with OnCompletion is kept only when NotificationType is
                // Approval, and is skipped for NewLevel or Rejection. Any policy value not tested
                // here passes all three checks and is kept for every NotificationType.
                if (approvalData.NotificationPolicy == NotifyWhen.OnRejection && NotificationType != ApprovalNotificationType.Rejection)
                    continue;
                if (approvalData.NotificationPolicy == NotifyWhen.AfterEachApproval && NotificationType != ApprovalNotificationType.NewLevel)
                    continue;

                // Expansion is called with both extra arguments null, and a null result counts as
                // no approvers.
                var approvers = ApprovalsHelper.ExpandApprovals(approvalData.Approvers, null, null) ?? new Tuple<string, ApproverType>[0];
				
				// Item2 sorts each name into groups or users; entries of any other ApproverType go
				// into neither list.
				notificationGroupAccountList.AddRange(approvers.Where(x => x.Item2 == ApproverType.Group).Select(x => x.Item1));
                notificationAccountsList.AddRange(approvers.Where(x => x.Item2 == ApproverType.User).Select(x => x.Item1));
            }

            var outputData = new Dictionary<string, object>();
            // Ordinal comparison is case-sensitive, so "u1" and "U1" both survive, while u2 named
            // under level A and again under level B appears once.
            outputData.Add("NotificationAccountsList", notificationAccountsList.Distinct(StringComparer.Ordinal).ToArray());
            outputData.Add("NotificationGroupsList", notificationGroupAccountList.Distinct(StringComparer.Ordinal).ToArray());

            return new ResultData(DONE_PATH, outputData);
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Builds a new array on each read holding the single Done scenario; its two names
                // must equal the dictionary keys that Run adds.
                return new OutcomeScenarioData[]{
                    new OutcomeScenarioData(DONE_PATH, 
                            new DataDescription(new QuameVex(typeof(String)),"NotificationAccountsList", true, false, true), 
                            new DataDescription(new QuameVex(typeof(String)),"NotificationGroupsList", true, false, true))
                };
            }
        }

        #region IFlowAwareStep interface
        
        /// <summary>
        /// Reference to the flow that contains this step.
        /// </summary>
        public Flow Flow
        {
            // Run never reads Flow or FlowStep; they only keep whatever is assigned to them.
            get;
            set;
        }

        /// <summary>
        /// Reference to the flow step that contains a reference to this step itself.
        /// </summary>
        public FlowStep FlowStep
        {
            get;
            set;
        }

        #endregion

        #region IFlowAwareValidationStep interface

        /// <summary>
        /// This functions returns an array of errors if the Step is configured improperly
        /// Use the parameter flowStepValidationIssues to get all flow level errors and warnings.
        /// </summary>
        /// <param name="flowStepValidationIssues">Outputs any errors with the step</param>
        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            // Copies the incoming issues, adds none of its own and turns null into an empty array,
            // so a new array is always returned.
            var validationIssuesList = new List<ValidationIssue>(flowStepValidationIssues ?? new ValidationIssue[] { });
            
            return validationIssuesList.ToArray();
        }
        #endregion

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local stops a subscriber that unsubscribes on another
            // thread, between the check and the call, from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
