/*
 * Handles an email reply to a form assignment that is still current and not completed. IsHandled
 * runs the same checks as Handle, but it answers false where Handle would throw. When the
 * assignment's step is a BaseAssignmentStep set to process email responses, Handle builds flow
 * state from three sources: the tracked flow's last state, the suggestion-email merge data and the
 * parsed email fields. It then runs the configured response flow synchronously and either
 * completes the waiting step with that flow's result or sends a does-not-match reply. Otherwise it
 * maps the response text straight to an outcome and submits it.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.Design.Form;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ObjectLockService;

namespace TorveNor.ServiceLayer.Services.Email
{
    public class FormAssignmentEmailHandler : IEmailHandler
    {
        /// <summary>
        /// The log is created for the IFormAssignmentHandler type rather than this class, so its
        /// entries are grouped under that type.
        /// </summary>
        private Log log = new Log(typeof(IFormAssignmentHandler));
        public bool IsHandled(string id)
        {
            var assignment = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), id);

            //no assignment found means assignment handler didnt fire. It is not assignment process.
            if (assignment == null)
                return false;

            // A non-current or completed assignment has already been answered. Returning false
            // leaves the email to other handlers instead of reprocessing it.
            if (!assignment.IsCurrent || assignment.Completed)
                return false;

            if (!(assignment.Handler is IFormAssignmentHandler))
                return false;

            return true;
        }

        /// <summary>
        /// responseSection is the text matched against the assignment's outcomes. commentsSection
        /// is passed on as the comment, and emailData supplies the sender, subject, bodies and
        /// attachments.
        /// </summary>
        public void Handle(EmailData emailData, string id, string responseSection, string commentsSection)
        {
            var assignment = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), id);
            if (assignment == null)
                throw new LoggedException("Assignment is not found with Id: " + id);

            if (!assignment.IsCurrent || assignment.Completed)
                throw new LoggedException($"The form assignment with Id '{id}' processed already");

            var recipientAssignmentHandler = assignment.Handler as IFormAssignmentHandler;
            if (recipientAssignmentHandler == null)
                throw new LoggedException("Assignment handler is not valid");

            // The custom parsing path needs both ids, a flow that exists, a matching step wrapping
            // a BaseAssignmentStep, and ProcessEmailResponses set. If any of these is missing,
            // control falls through to direct outcome matching below.
            var flowId = assignment.FlowId;
            var flowStepId = assignment.StepId;

            //checks if its configured as single-step email parsing flow
            if (!string.IsNullOrEmpty(flowId) && !string.IsNullOrEmpty(flowStepId))
            {
                var flow = FlowEngine.GetFlow(flowId);

                if (flow != null)
                {
                    var flowStep = flow.GetStepById(flowStepId);
                    if (flowStep != null && flowStep.WrappedStep is BaseAssignmentStep)
                    {
                        var assignmentStep = (BaseAssignmentStep)flowStep.WrappedStep;
                        //Configured as single-step email parsing flow
                        if (assignmentStep.ProcessEmailResponses)
                        {
                            // The state is filled in order: copied flow values, then merge data,
                            // then email fields. A later write overwrites an earlier one on the
                            // same key.
                            var emailResponseData = new FlowStateData();

                            var flowTrackingData = FlowEngine.GetFlowTrackingData(assignment.FlowTrackingId);

                            if (flowTrackingData != null && flowTrackingData.LastFlowStateData != null)
                            {
                                foreach (var item in FlowEngine.GetFlowTrackingData(assignment.FlowTrackingId).LastFlowStateData)
                                {
                                    // Only keys that Flow.IsConstantName does not report as
                                    // constants are copied into the new state.
                                    if (!Flow.IsConstantName(item.Key))
                                        emailResponseData[item.Key] = item.Value;
                                }
                            }

                            //update data as per Suggestion Email Data
                            Array.ForEach(assignmentStep.GetDataToMergeSuggestionEmail(assignment, flowTrackingData?.LastFlowStateData, assignmentStep.ProcessEmailResponseFlow).ToArray(),
                                d => emailResponseData[d.Key] = d.Value);

                            // The email fields are written last, so they win over any copied or
                            // merged value that has the same key.
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_BODY] = emailData.Text;
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_BODY_HTML] = emailData.HtmlText;
                            // This is true only when the comments contain non-whitespace text. For
                            // example, a comments section of " " gives false, while the value key
                            // still holds " ".
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_COMMENT_PARSED] = !string.IsNullOrWhiteSpace(commentsSection);
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_COMMENT_VALUE] = commentsSection;
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_FILES] = emailData.Attachments;
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_FROM] = emailData.From;
                            // The outcome is matched here only to fill the parsed and value keys.
                            // The response flow decides what happens next. For example, a reply of
                            // "ok" against outcomes "approve" and "reject" gives parsed false,
                            // value null and raw "ok".
                            var outcomeFromResponse = recipientAssignmentHandler.GetOutcomeByResponse(responseSection);
                            if (outcomeFromResponse == null)
                            {
                                emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_RESPONSE_PARSED] = false;
                                emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_RESPONSE_VALUE] = null;
                            }
                            else
                            {
                                emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_RESPONSE_PARSED] = true;
                                emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_RESPONSE_VALUE] = outcomeFromResponse.OutcomeName;
                            }
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_RESPONSE_VALUE_RAW] = responseSection;
                            emailResponseData[CustomEmailParsingFlowBehavior.EMAIL_SUBJECT] = emailData.Subject;

                            // The flow runs synchronously, so its ResultName is available on the
                            // next line and decides whether the assignment closes.
                            var startedEmailResponseFlow = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(assignmentStep.ProcessEmailResponseFlow), emailResponseData);
                            //email parsing flow exits on Invalid response. So, not going to match the email response
                            if (startedEmailResponseFlow.ResultName == CustomEmailParsingFlowBehavior.DO_NOT_EXIT_STEP)
                            {
                                // A DO_NOT_EXIT_STEP result leaves the assignment open. A
                                // does-not-match reply goes out only if the step is configured to
                                // send one.
                                if (assignmentStep.SendDoNotMatchEmailOnProcessInvalid)
                                {
                                    //send one don't match email
                                    recipientAssignmentHandler.ProcessResponseDoesNotMatch(emailData.From);
                                }
                            }
                            else
                            {
                                // Any other result completes the assignment's step in its own
                                // flow, passing the response flow's result name and data as that
                                // step's result.
                                FlowEngine.GetEngine(assignment.FlowTrackingId, true).Done(assignment.FlowTrackingId, assignment.StepTrackingId, new ResultData(startedEmailResponseFlow.ResultName, startedEmailResponseFlow.ResultData));
                            }
                            // Returning here keeps the direct matching below from processing the
                            // same email a second time.
                            return;
                        }
                    }
                }
            }


            // On the direct path, a null or empty response gets a does-not-match reply without any
            // outcome lookup.
            if (string.IsNullOrEmpty(responseSection))
            {
                log.Info("Form Assignment cannot be processed. Response is not provided");
                recipientAssignmentHandler.ProcessResponseDoesNotMatch(emailData.From);
                return;
            }
            var outcome = recipientAssignmentHandler.GetOutcomeByResponse(responseSection);
            if (outcome != null)
            {
                // The lock is checked only once an outcome has matched. A locked assignment makes
                // this throw instead of submitting the outcome twice.
                if (ObjectLockService.ObjectLockService.Instance.IsLocked(UserContextHolder.GetCurrent(), id))
                {
                    throw new LoggedException("Form Assignment cannot be processed because the assignment is currently leased.  This usually happens when two emails are received for the same task at the same time.");
                }
                // The matched outcome name is submitted together with the comments and the email's
                // attachments.
                AssignmentService.Instance.ProcessFormAssignmentResponse(UserContextHolder.GetCurrent(), id, outcome.OutcomeName, commentsSection, emailData.Attachments);
            }
            else
            {
                recipientAssignmentHandler.ProcessResponseDoesNotMatch(emailData.From);
            }
        }

        /// <summary>
        /// This handler reports false for full reply and true for comments, the same pair that
        /// PutOnCommentEmailHandler returns.
        /// </summary>
        public bool HandleFullReply
        {
            get { return false; }
        }

        public bool HandleComments
        {
            get { return true; }
        }
    }
}
