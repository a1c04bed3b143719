/*
 * Base handler for an assignment raised by a form step in a running flow. Subclasses supply the
 * flow, step and tracking ids; the shared methods use them in two ways. GetFormWrapperStep loads
 * the flow definition by FlowId, finds StepId and unwraps its BaseAssignmentStep, which the
 * response-path and email methods read. The ProcessOutcome methods look up the running engine by
 * FlowTrackingId and complete StepTrackingId with a chosen path name, plus optional data keyed by
 * that name. The three writable email members hold the message sent when an emailed response
 * matches no path.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Notification;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;


namespace TorveNor.Design.Form
{
    [Writable]
    public abstract class AbstractCustomFormAssignmentHandler : IAssignmentHandler, IFormAssignmentHandler, IAssignmentHandlerAdministrationActions
    {
        #region IFormHandler
        public abstract string FlowId
        {
            get;
        }
        public abstract string StepId
        {
            get;
        }
        public abstract string FlowTrackingId
        {
            get;
        }
        public abstract string StepTrackingId
        {
            get;
        }
        public abstract IFormInstructionWithStepTrackingId Instruction
        {
            get;
        }
        #endregion

        #region IAssignmentHandler
        public abstract BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment);
        public abstract string GetEntityShortName(Assignment assignment);
        #endregion

        public void ProcessResponseDoesNotMatch(string emailTo)
        {
            BaseAssignmentStep step = GetFormWrapperStep();
            // Mail goes out only when the step asks for a merge email, and the sender address
            // comes from the step rather than from the caller.
            if (step.SendMergeEmail)
            {
                SendEmailWhenResponseDoesNotMatch(step.EmailFrom, emailTo);
            }
        }

        internal void SendEmailWhenResponseDoesNotMatch(string fromAddress, string toAddress)
        {
            string body = this.MergedEmailBodyWhenResponseDoesNotMatch;
            // Only the body is required. A blank subject or null MergedFiles are handed to
            // MailHelper as they are.
            if (String.IsNullOrWhiteSpace(body))
            {
                throw new LoggedException("The email body must be defined for when response does not match");
            }

            MailHelper.SendHtmlMail(fromAddress, toAddress, MergedEmailSubjectWhenResponseDoesNotMatch, body, MergedFiles);
        }

        #region Email outcome methods

        /// <summary>
        /// The subject, body and attachments used by SendEmailWhenResponseDoesNotMatch, stored on
        /// the handler.
        /// </summary>
        [WritableValue]
        public FileData[] MergedFiles { get; set; }
        [WritableValue]
        public string MergedEmailSubjectWhenResponseDoesNotMatch { get; set; }
        [WritableValue]
        public string MergedEmailBodyWhenResponseDoesNotMatch { get; set; }
        #endregion

        #region IFormAssignmentHandler Members


        public virtual string[] GetResponseOutcomes()
        {
            BaseAssignmentStep step = this.GetFormWrapperStep();
            // GetFormWrapperStep turns load failures into null, so the null check here reports
            // them as an exception instead.
            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            return step.GetEmailHandlingOutcomes();
        }

        public virtual NonFormResponsePath[] GetResponsePaths()
        {
            BaseAssignmentStep step = this.GetFormWrapperStep();
            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            // This can be null; GetOutcomeByResponse treats a null array as empty.
            return step.ExtraResponsePaths;
        }

        public virtual NonFormResponsePath GetOutcomeByResponse(string response)
        {
            BaseAssignmentStep step = this.GetFormWrapperStep();
            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            // The first path that allows email replies and accepts the response wins. For example,
            // if path A does not allow email and path B does, and both accept "yes", then B is
            // returned.
            foreach (NonFormResponsePath path in step.ExtraResponsePaths ?? new NonFormResponsePath[0])
            {
                if (path.CanRespondViaEmail)
                {
                    if (path.CanHandleResponse(response))
                    {
                        return path;
                    }
                }

            }

            // Null means that no email-enabled path accepts the response, including the case where
            // there are no paths.
            return null;
        }

        public virtual void ProcessOutcome(string outcomePathName)
        {
            string engineId = this.FlowTrackingId;
            FlowEngine engine = FlowEngine.GetEngine(engineId, true);
            if (engine == null)
            {
                // Without a running engine there is nothing to complete, so this throws rather
                // than dropping the outcome.
                throw new LoggedException("Engine is not found for flow tracking Id: " + engineId);
            }
            // The step is completed with only the outcome path name and no extra data.
            engine.Done(engineId, StepTrackingId, new ResultData(outcomePathName));
        }

        public virtual void ProcessOutcomeWithComment(string outcomePathName, string comment)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // Data keys are prefixed with the path name, so outcome "Approve" stores its comment
            // under "Approve_Comment".
            data[outcomePathName + "_Comment"] = comment;
            string engineId = this.FlowTrackingId;
            FlowEngine engine = FlowEngine.GetEngine(engineId, true);
            if (engine == null)
            {
                throw new LoggedException("Engine is not found for flow tracking Id: " + engineId);
            }
            engine.Done(engineId, StepTrackingId, new ResultData(outcomePathName, data));
        }

        public void ProcessOutcomeWithCommentAndFile(string outcomePathName, string s, FileData[] files)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[outcomePathName + "_Comment"] = s;
            // The responder email comes from the current user context, not from a parameter. For
            // path "Approve" this fills "Approve_Comment", "Approve_ResponderEmail" and
            // "Approve_Files".
            data[outcomePathName + "_ResponderEmail"] = UserContextHolder.GetCurrent().GetAccount().EmailAddress;
            data[outcomePathName + "_Files"] = files;
            string engineId = this.FlowTrackingId;
            FlowEngine engine = FlowEngine.GetEngine(engineId, true);
            if (engine == null)
            {
                throw new LoggedException("Engine is not found for flow tracking Id: " + engineId);
            }
            engine.Done(engineId, StepTrackingId, new ResultData(outcomePathName, data));
        }


        #endregion


        #region administration Actions


        public abstract BaseActionType[] GetAdministrationActions(AbstractUserContext userContext, Assignment assignment);
                
        /// <summary>
        /// Get FormWrapperStep.
        /// This step is needed for email outcome related methods
        /// </summary>
        protected BaseAssignmentStep GetFormWrapperStep()
        {
            try
            {
                var flow = FlowEngine.LoadFlowByID(FlowId, false, true, false);

                FlowStep step = flow.GetStepById(StepId);


                // This returns null when the step id is not found or when the wrapped step is not
                // a BaseAssignmentStep.
                return step?.WrappedStep as BaseAssignmentStep;
            }
            catch(Exception ex)
            {
                // Any failure is logged as a warning and becomes null, so every caller must check
                // for null.
                new Log("Form Step").Warn(ex, "Could not load flow for assignments");
                return null;
            }
        }

        #endregion

    }
}
