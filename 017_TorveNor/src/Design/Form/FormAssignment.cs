/*
 * Handles a flow assignment that is worked through a form. It keeps the running flow's instruction
 * and a few settings in fields marked WritableValue, and builds the actions a user sees for a
 * current assignment. It also reports the chosen outcome back to the flow engine. The constructor
 * looks up the form's registration to capture its name for the default action label. Outcome
 * methods find the engine by flow tracking id and call Done with one ResultData, whose dictionary
 * keys are prefixed by the outcome name. FormResponseHandler binds one outcome name to this
 * handler so UI action callbacks reach those methods, and most methods reload the flow step on
 * each call through GetFormWrapperStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow.CoreSteps;
using System.Diagnostics.Contracts;
using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Data.DataTypes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Form
{
    [Writable]
    public class FormAssignmentHandler : IAssignmentHandler, IAssignmentHandlerAdministrationActions, IFormAssignmentHandler
    {
        /// <summary>
        /// Returned by GetEntityShortName for every assignment, whatever the assignment passed in.
        /// </summary>
        public const string FORM_ASSIGNMENT_SHORT_NAME = "Form Assignment";

        /// <summary>
        /// Registration name resolved in the constructor; GetAssignmentActions uses it to build the
        /// default "Review: ..." label.
        /// </summary>
        [WritableValue]
        string formName;
        [WritableValue]
        string assignmentActionName;
        [WritableValue]
        RunFlowWithFormInstruction instruction;
        /// <summary>
        /// Subject and body used only by SendEmailWhenResponseDoesNotMatch; the body must be set
        /// before that email can be sent, but the subject is not checked.
        /// </summary>
        [WritableValue]
        string mergedSubjectResponseDoesNotMatch;
        [WritableValue]
        string mergedBodyResponseDoesNotMatch;
        /// <summary>
        /// When non-empty, GetAssignmentActions offers a folder "View" action, subject to a
        /// permission check.
        /// </summary>
        [WritableValue]
        string openFolderId;
        [WritableValue]
        FileData[] _mergedFiles;

        /// <summary>
        /// Exposes the stored instruction through the interface type; callers get the same object
        /// held in the field.
        /// </summary>
        public IFormInstructionWithStepTrackingId Instruction
        {
            get
            {
                return this.instruction;
            }
        }

        public FormAssignmentHandler() { }

        /// <summary>
        /// Throws ArgumentNullException for a null instruction before anything is stored. It also
        /// throws EntityNotFoundException when instruction.FormID has no registration, so a
        /// successfully built handler always has formName taken from an existing registration.
        /// </summary>
        public FormAssignmentHandler(RunFlowWithFormInstruction instruction, string assignmentActionName)
        {
            if (instruction == null)
            {
                throw new ArgumentNullException("instruction");
            }
            this.assignmentActionName = assignmentActionName;
            this.instruction = instruction;

            // The lookup runs under the current user context from UserContextHolder, so it depends
            // on who creates the handler.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), instruction.FormID); ;
            if (registration == null)
            {
                throw new EntityNotFoundException(String.Format("ElementRegistration '{0}' does not exist", instruction.FormID))
                {
                    EntityID = instruction.FormID,
                    EntityTypeName = typeof(ElementRegistration).FullName
                };
            }
            this.formName = registration.Name;
        }

        /// <summary>
        /// Returns an empty array when the form step cannot be loaded, and otherwise at most one
        /// action. The "Resend Emails" confirmation is offered only when the step's EmailHandling
        /// is not None.
        /// </summary>
        public BaseActionType[] GetAdministrationActions(AbstractUserContext userContext, Assignment assignment)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            RunFlowWithFormInstruction instruction = this.instruction;

            var formStep = GetFormWrapperStep();

            if (formStep == null)
                return new BaseActionType[0];

            if (formStep.EmailHandling != BaseAssignmentStep.EmailHandlingEnum.None)
            {
                actions.Add(new ConfirmAction("Resend Emails", "Manage Assignment", "Resend Assignment Email", "Do you want to resend the emails?", () =>
                {
                    // This body runs only when the user confirms, so the tracking data is read
                    // then, not when the action list is built.
                    var flowTrackingData = FlowEngine.GetFlowTrackingData(instruction.FlowTrackingId);

                    var currentStepRunning = flowTrackingData.GetFlowStepRunData(instruction.StepTrackingId);

                    // Rebuilds the step's start data from each recorded data point's name and
                    // output value, then resends with the same flow and step tracking ids.
                    formStep.HandleAssignmentViaEmail(assignment, new StepStartData(currentStepRunning.StepStartData.Select(
                        (dp) => new KeyValuePairDataStructure(dp.Name, dp.OutputValue)).ToArray(), instruction.FlowTrackingId, instruction.StepTrackingId));
                }));
            }

            return actions.ToArray();
        }

        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            // Assignments that are not current get an empty action array.
            if (assignment.IsCurrent)
            {
                List<BaseActionType> actions = new List<BaseActionType>();
                RunFlowWithFormInstruction instruction = this.instruction;
                // Mobile HTML display with a MobileId, or tablet HTML display with a TabletId,
                // swaps the form shown. The swap is made on the object returned by reading back
                // the written instruction, not on the stored field.
                if (userContext.DisplayType == DisplayType.HtmlMobile && !string.IsNullOrEmpty(this.instruction.MobileId))
                {
                    instruction = WritableHelper.Read<RunFlowWithFormInstruction>(WritableHelper.Write(this.instruction), ReferenceUpdatePolicy.ForceUpdate);
                    instruction.FormID = this.instruction.MobileId;
                }
                else if (userContext.DisplayType == DisplayType.HtmlTablet && !string.IsNullOrEmpty(this.instruction.TabletId))
                {
                    instruction = WritableHelper.Read<RunFlowWithFormInstruction>(WritableHelper.Write(this.instruction), ReferenceUpdatePolicy.ForceUpdate);
                    instruction.FormID = this.instruction.TabletId;
                }

                // When no device override applied, instruction still refers to this.instruction,
                // so the timestamps set below are written onto the stored instruction.
                if(!string.IsNullOrEmpty(instruction.FormID))
                {
                    var elementReg = orm.Fetch(instruction.FormID, false);

                    if (elementReg != null)
                    {
                        // Stamps the form registration's ModifiedDate ticks, and the background
                        // form's ticks when one is registered. A missing registration leaves the
                        // timestamps unchanged.
                        instruction.TimeStamp = elementReg.ModifiedDate.Ticks;

                        if (!string.IsNullOrEmpty(elementReg.BackgroundElementID))
                        {
                            var backgroundElementReg = orm.Fetch(elementReg.BackgroundElementID, false);

                            if (backgroundElementReg != null)
                            {
                                instruction.BackgroundFormTimeStamp = backgroundElementReg.ModifiedDate.Ticks;
                            }
                        }
                    }
                }

                BaseAssignmentStep step = GetFormWrapperStep();

                if (step != null)
                {
                    var flow = FlowEngine.LoadFlowByID(instruction.FlowId);
                    // The primary action opens in a side panel only when the flow's form host type
                    // resolves to SidePanel.
                    var useSidePanel = FormHost.FormHostType.SidePanel == FormHost.FormHostHelper.GetForFlow(flow);

                    // Falls back to "Review: " plus the form name, so a form named "Intake" gives
                    // "Review: Intake", and a null name gives "Review: ".
                    actions.Add(new RunFlowWithFormAction(this.assignmentActionName ?? $"Review: {this.formName ?? ""}", null, null, instruction)
                    {
                        DisplayType = ActionDisplayType.Primary,
                        RunInSidePanel = useSidePanel
                    });
                    // Adds one action per extra response path, each bound to its outcome name
                    // through a FormResponseHandler. The action label is ActionName, or
                    // OutcomeName when ActionName is empty.
                    if (step.ExtraResponsePaths != null)
                    {
                        foreach (var extraResponse in step.ExtraResponsePaths)
                        {
                            FormResponseHandler handler = new FormResponseHandler(this, extraResponse.OutcomeName);
                            // RequiresComment takes precedence over FilePolicy. A path that
                            // requires a comment gets a text dialog even if files are allowed. A
                            // path allowing files gets a file dialog, and any other path gets a
                            // yes/no confirmation.
                            if (extraResponse.RequiresComment)
                            {
                                actions.Add(new GetStringAction(String.IsNullOrEmpty(extraResponse.ActionName) ? extraResponse.OutcomeName : extraResponse.ActionName,
                                    "",
                                    handler.ProcessFormResponseWithComment, extraResponse.DialogTitle, extraResponse.DialogMessage, null, GetTextType.LongText)
                                {
                                    AllowSingleActions = extraResponse.AllowSingleAction,
                                    AllowGroupActions = extraResponse.AllowGroupAction,
                                    EnforceNotEmptyRule = true,
                                    RefreshScope = ActionRefreshScope.OwningFolder,
                                    OkActionName = "COMPLETE ASSIGNMENT",
                                    CancelActionName = null
                                });
                            }
                            else if (extraResponse.FilePolicy != ExtraFileAcceptance.NotAllow)
                            {
                                actions.Add(new GetTitleDescriptionAndFileAction(String.IsNullOrEmpty(extraResponse.ActionName) ? extraResponse.OutcomeName : extraResponse.ActionName,
                                   "",
                                   handler.ProcessFormResponseWithCommentAndFile, extraResponse.DialogTitle, extraResponse.DialogMessage, null, TextType.ASCII)
                                {
                                    AllowSingleActions = extraResponse.AllowSingleAction,
                                    AllowGroupActions = extraResponse.AllowGroupAction,
                                    RefreshScope = ActionRefreshScope.OwningFolder,
                                    OkActionName = "ADD FILE",
                                    CancelActionName = null
                                });
                            }
                            else
                            {
                                actions.Add(new YesNoAction(String.IsNullOrEmpty(extraResponse.ActionName) ? extraResponse.OutcomeName : extraResponse.ActionName,
                                    "",
                                    handler.ProcessFormResponse, extraResponse.DialogTitle, extraResponse.DialogMessage)
                                {
                                    AllowSingleActions = extraResponse.AllowSingleAction,
                                    AllowGroupActions = extraResponse.AllowGroupAction,
                                    RefreshScope = ActionRefreshScope.OwningFolder
                                });
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(OpenFolderId))
                {
                    // Permissions are queried with a system context but for the root user's
                    // account id, not the current context's account.
                    var access = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), OpenFolderId, UserContextHolder.GetRootUserContext().GetAccount().AccountID);

                    // Requires the CanView bit to be set in the returned flags; other bits are
                    // ignored.
                    if ((access & FolderPermission.CanView) == FolderPermission.CanView)
                    {
                        actions.Add(new NavigateToFolderAction("View", null, null, this.OpenFolderId) { DisplayType = ActionDisplayType.Primary });
                    }
                }

                return actions.ToArray();
            }
            else
            {
                return new BaseActionType[0];
            }
        }

        public string OpenFolderId
        {
            get { return openFolderId; }
            set { openFolderId = value; }
        }

        /// <summary>
        /// Loads the flow by FlowId and returns the step's wrapped step when it is a
        /// BaseAssignmentStep. It returns null when the step is missing or wraps another type. Any
        /// exception is logged as a warning and also yields null, so callers must handle null.
        /// </summary>
        private BaseAssignmentStep GetFormWrapperStep()
        {
            try
            {
                FlowStep step = FlowEngine.LoadFlowByID(this.instruction.FlowId).GetStepById(this.instruction.StepId);
                if (step == null)
                {
                    return null;
                }
                var form = step.WrappedStep as BaseAssignmentStep;
                
                return form;
            }
            catch (Exception ex)
            {
                Log log = new Log("Form Step");
                log.Warn(ex, "Could not load flow for assignments " + this.instruction.FlowId);
                return null;
            }
        }

        /// <summary>
        /// Throws LoggedException when the step cannot be loaded, rather than returning an empty
        /// list.
        /// </summary>
        public virtual string[] GetResponseOutcomes()
        {
            BaseAssignmentStep step = GetFormWrapperStep();
            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            return step.GetEmailHandlingOutcomes();
        }

        public virtual NonFormResponsePath[] GetResponsePaths()
        {
            BaseAssignmentStep step = GetFormWrapperStep();
            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            return step.ExtraResponsePaths;
        }

        /// <summary>
        /// Returns the first path whose CanHandleResponse accepts the response, checked in declared
        /// order. A null ExtraResponsePaths is treated as empty, and null comes back when nothing
        /// matches.
        /// </summary>
        public virtual NonFormResponsePath GetOutcomeByResponse(string response)
        {
            BaseAssignmentStep step = GetFormWrapperStep();

            if (step == null)
            {
                throw new LoggedException("FormStep can not be loaded");
            }
            foreach (NonFormResponsePath path in step.ExtraResponsePaths ?? new NonFormResponsePath[0])
            {
                if (path.CanHandleResponse(response))
                {
                    return path;
                }
            }

            return null;
        }

        /// <summary>
        /// Records only the responder's email. For outcome "Approve" the key is
        /// "Approve_ResponderEmail", read from the current user's account.
        /// </summary>
        public virtual void ProcessOutcome(string outcomePathName)
        {
            FlowEngine engine = FlowEngine.GetEngine(this.instruction.FlowTrackingId, true);
            if (engine == null)
            {
                throw new LoggedException("Engine is not found for flow tracking Id: " + instruction.FlowTrackingId);
            }

            Dictionary<string, object> outcomePath = new Dictionary<string,object>();

            outcomePath[outcomePathName + "_ResponderEmail"] = UserContextHolder.GetCurrent().GetAccount().EmailAddress;

            engine.Done(instruction.FlowTrackingId, instruction.StepTrackingId, new ResultData[] { new ResultData(outcomePathName, outcomePath) });
        }

        /// <summary>
        /// Adds "&lt;outcome&gt;_Comment" alongside "&lt;outcome&gt;_ResponderEmail". The
        /// dictionary is built before the engine lookup, but nothing is sent if the engine is
        /// missing, because LoggedException is thrown first.
        /// </summary>
        public virtual void ProcessOutcomeWithComment(string outcomePathName, string comment)
        {
            Dictionary<string, object> outcomePath = new Dictionary<string, object>();
            outcomePath[outcomePathName + "_Comment"] = comment;
            outcomePath[outcomePathName + "_ResponderEmail"] = UserContextHolder.GetCurrent().GetAccount().EmailAddress;

            FlowEngine engine = FlowEngine.GetEngine(this.instruction.FlowTrackingId, true);
            if (engine == null)
            {
                throw new LoggedException("Engine is not found for flow tracking Id: " + instruction.FlowTrackingId);
            }

            engine.Done(instruction.FlowTrackingId, instruction.StepTrackingId, new ResultData[] { new ResultData(outcomePathName, outcomePath) });
        }

        public string MergedEmailSubjectWhenResponseDoesNotMatch
        {
            get { return mergedSubjectResponseDoesNotMatch; }
            set { mergedSubjectResponseDoesNotMatch = value; }
        }

        public string MergedEmailBodyWhenResponseDoesNotMatch
        {
            get { return mergedBodyResponseDoesNotMatch; }
            set { mergedBodyResponseDoesNotMatch = value;  } 
        }

        public FileData[] MergedFiles
        {
            get { return _mergedFiles; }
            set { _mergedFiles = value; }
        }

        /// <summary>
        /// Sends the merged email only when the step's SendMergeEmail is set, using the step's
        /// EmailFrom as sender.
        /// </summary>
        public void ProcessResponseDoesNotMatch(string emailTo)
        {
            BaseAssignmentStep step = this.GetFormWrapperStep();

            if (step.SendMergeEmail)
            {
                SendEmailWhenResponseDoesNotMatch(step.EmailFrom, emailTo);
            }
        }

        /// <summary>
        /// Rejects a null or whitespace body with LoggedException. It sends HTML mail with the
        /// merged subject, body and _mergedFiles as attachments.
        /// </summary>
        internal void SendEmailWhenResponseDoesNotMatch(string fromAddress, string toAddress)
        {
            if (String.IsNullOrWhiteSpace(MergedEmailBodyWhenResponseDoesNotMatch))
            {
                throw new LoggedException("The email body must be defined for when response does not match");
            }
            TorveNor.Utilities.Notification.MailHelper.SendHtmlMail(fromAddress, toAddress, 
                    MergedEmailSubjectWhenResponseDoesNotMatch, MergedEmailBodyWhenResponseDoesNotMatch, this._mergedFiles);
        }

        /// <summary>
        /// Static and shared by all handler instances; GetAssignmentActions uses it to fetch form
        /// and background registrations by id.
        /// </summary>
        static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        


        #region IAssignmentHandler Members


        public string GetEntityShortName(Assignment assignment)
        {
            return FORM_ASSIGNMENT_SHORT_NAME;
        }

        #endregion

        #region IFormAssignmentHandler Members

        /// <summary>
        /// Stores "&lt;outcome&gt;_Comment" and "&lt;outcome&gt;_Files". Unlike the other outcome
        /// methods, it adds no "_ResponderEmail" key.
        /// </summary>
        public void ProcessOutcomeWithCommentAndFile(string outcomePathName, string s, FileData[] files)
        {
            Dictionary<string, object> outcomePath = new Dictionary<string, object>();
            outcomePath[outcomePathName + "_Comment"] = s;
            outcomePath[outcomePathName + "_Files"] = files;

            FlowEngine engine = FlowEngine.GetEngine(instruction.FlowTrackingId, true);
            if (engine == null)
            {
                throw new LoggedException("Engine is not found for flow tracking Id: " + instruction.FlowTrackingId);
            }

            engine.Done(instruction.FlowTrackingId, instruction.StepTrackingId, new ResultData[] { new ResultData(outcomePathName, outcomePath) });
        }

        #endregion
    }

    /// <summary>
    /// Adapts UI action callbacks to the handler's outcome methods. It binds the outcome name at
    /// construction and ignores the user context and entity id it is passed.
    /// </summary>
    class FormResponseHandler
    {
        IFormAssignmentHandler handler;
        String outcomePathName;
        public FormResponseHandler(IFormAssignmentHandler handler, String outcomePathName)
        {
            this.handler = handler;
            this.outcomePathName = outcomePathName;
        }


        public void ProcessFormResponse(AbstractUserContext usercontext, string entityid)
        {
            handler.ProcessOutcome(outcomePathName);
        }

        /// <summary>
        /// Blank or whitespace comments raise BusinessRuleException before any outcome is recorded.
        /// </summary>
        public void ProcessFormResponseWithComment(AbstractUserContext usercontext, string entityid, string answer)
        {
            if (String.IsNullOrWhiteSpace(answer))
            {
                throw new BusinessRuleException("A comment is required to take this action.");
            }
            handler.ProcessOutcomeWithComment(outcomePathName, answer);
        }

        public void ProcessFormResponseWithCommentAndFile(AbstractUserContext usercontext, string entityid, TitleDescriptionAndFile answer)
        {
            // Joins title and description with two spaces, so "Late" and "see file" become "Late
            // see file". The single uploaded file is wrapped in a one-element array.
            handler.ProcessOutcomeWithCommentAndFile(outcomePathName, answer.Title + "  " + answer.Description, new FileData[]{answer.File});
        }

    }

}
