/*
 * Completes a form-assignment step and describes the inputs it needs. OnComplete loads the
 * assignment named in the step's FormWrapperStepData. It tells any IAssignmentWithFileCompleted
 * values in the start data and results which assignment finished, and can cache the first result
 * in the flow step's result cache. For a current assignment it takes the object lock, then either
 * queues an execution action on the top flow's tracking data or completes the assignment as a
 * rollback, and releases the lock in a finally. It then snapshots the instruction, inputs, results
 * and form session state into a ViewOnlyFormInstruction, while InputData builds the step's input
 * descriptions from its configuration flags.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ObjectLockService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Flow.CoreSteps
{
    public abstract partial class BaseAssignmentStep : BaseFlowAwareStep, IAsyncStepComplete
    {
        #region IStep Members
        /// <summary>
        /// Runs when the step finishes with the given results, and the order of its blocks matters.
        /// File notices and caching read the start data first, and the lease check and lock wrap
        /// the assignment update. The view snapshot is built last, so it can use an instruction
        /// recovered from the assignment handler. Throws BusinessRuleException when another user
        /// holds the lease.
        /// </summary>
        public virtual void OnComplete(RunningStepData runningStepData, params ResultData[] dataresults)
        {
            // Stays null when there is no wrapper data or no assignment id; every later use of the
            // assignment is guarded by a null or IsCurrent check.
            Assignment assignment = null;
            FormWrapperStepData formWrapperStepData = runningStepData.GetStepCustomData<FormWrapperStepData>();
            if (formWrapperStepData != null && formWrapperStepData.AssignmentId != null)
            {
                assignment =
                    AssignmentService.Instance.GetByID(new SystemUserContext(),
                                                       formWrapperStepData.AssignmentId);

            }

            // Null when the step's instructions are not a BaseFormInSessionInstruction; for a
            // current assignment it may be filled in later from the assignment handler.
            BaseFormInSessionInstruction formInst = runningStepData.Instructions as BaseFormInSessionInstruction;


                // Start data is only walked when at least one result came back, so a completion
                // with no results neither notifies file values nor writes the cache.
                if (runningStepData.StepStartData != null && dataresults != null && dataresults.Length > 0)
                {
                    foreach (var pair in runningStepData.StepStartData)
                    {
                        if (assignment != null)
                        {
                            // A start value may itself hold files that must learn the id of the
                            // completed assignment.
                            IAssignmentWithFileCompleted withFileCompleted = pair.OutputValue as IAssignmentWithFileCompleted;
                            if (withFileCompleted != null)
                            {
                                withFileCompleted.OnAssignmentCompleted(assignment.AssignmentId);
                            }
                            else
                            {
                                // Arrays are matched by declared element type, so a Concrete[]
                                // whose element type implements IAssignmentWithFileCompleted is
                                // walked item by item. An object[] holding such items is not
                                // walked, because its element type is object.
                                if (pair.OutputValue != null && pair.OutputValue.GetType().IsArray &&
                                    typeof(IAssignmentWithFileCompleted).IsAssignableFrom(
                                        pair.OutputValue.GetType().GetElementType()))
                                {
                                    foreach (IAssignmentWithFileCompleted item in (IAssignmentWithFileCompleted[])pair.OutputValue)
                                    {
                                        item.OnAssignmentCompleted(assignment.AssignmentId);
                                    }
                                }
                            }
                        }

                        //See if we need to set a value in the FlowCache.
                        if (
                            pair.Name ==
                            "flow step cache data key name" &&
                            runningStepData.GetFlowStep().FlowResultCache != null && dataresults != null &&
                            dataresults.Length > 0)
                        {
                            // The start value stored under the cache key name becomes the cache
                            // key, so it must be a string. The entry holds the first result and
                            // expires FlowStep.CacheTimeSpan after now; for example, a ten-minute
                            // span gives an expiry ten minutes after completion. A later write
                            // with the same key replaces the entry.
                            runningStepData.GetFlowStep().FlowResultCache[(string)pair.OutputValue] =
                                new Tuple<ResultData, DateTime>(dataresults[0],
                                                                DateUtilities.Now().Add(FlowStep.CacheTimeSpan));
                        }
                    }
                }

            if (formWrapperStepData != null)
            {
                // Only an assignment that is still current gets the locked update; otherwise
                // control goes straight to the job-queue cleanup below.
                if (formWrapperStepData.AssignmentId != null && assignment?.IsCurrent == true)
                {
                    // For example, step "Approve" finished with result path "Accepted" gives
                    // "Approve was completed with result Accepted by " followed by the current
                    // user string. With no results, the ResultPath of a new ResultData built from
                    // "No Result" is used instead.
                    string eventName = FlowStep.Name + " was completed with result " + (dataresults.FirstOrDefault() ?? new ResultData("No Result")).ResultPath + " by " + UserContextHolder.GetRootUserContext().GetCurrentUserString();

                    // The lease is checked before any lock is taken, so a leased assignment fails
                    // at once, its lock holder's email goes in the message, and nothing needs
                    // releasing.
                    if (!assignment.AmILeaseHolderOrUnleased(true))
                    {
                        // The lock info is read only to name the holder in the exception message.
                        var info = ObjectLockService.Instance.GetLockInfo(UserContextHolder.GetRootUserContext(), formWrapperStepData.AssignmentId);
                        throw new BusinessRuleException("Assignment is leased by " + info.LockedByEmail);
                    }
                    // LOCK HERE
                    ObjectLockService.Instance.LockObject(UserContextHolder.GetRootUserContext(), formWrapperStepData.AssignmentId, ModuleSettingsAccessor<AssignmentSettings>.GetSettings().LeaseTimeLimit);
                    // The finally releases the lock taken just above, even when the completion
                    // work or the handler throws.
                    try
                    {
                        // A non-empty result set is a normal completion. This loop notifies
                        // file-holding values found in the results, while the earlier loop covered
                        // the start data.
                        if (dataresults.Length > 0)
                        {
                            foreach (var resultDatum in dataresults)
                            {
                                foreach (var pair in resultDatum.ToDataPairs())
                                {
                                    IAssignmentWithFileCompleted withFileCompleted = pair.OutputValue as IAssignmentWithFileCompleted;
                                    if (withFileCompleted != null)
                                    {
                                        withFileCompleted.OnAssignmentCompleted(assignment.AssignmentId);
                                    }
                                    else
                                    {
                                        if (pair.OutputValue != null && pair.OutputValue.GetType().IsArray &&
                                            typeof(IAssignmentWithFileCompleted).IsAssignableFrom(pair.OutputValue.GetType().GetElementType()))
                                        {
                                            foreach (IAssignmentWithFileCompleted item in (IAssignmentWithFileCompleted[])pair.OutputValue)
                                            {
                                                item.OnAssignmentCompleted(assignment.AssignmentId);
                                            }
                                        }
                                    }
                                }
                            }

                            //Make an Execution Action to run on Save
                            FormAssignmentExecutionAction execAction = new FormAssignmentExecutionAction(UserContextHolder.GetRootUserContext(), formWrapperStepData.AssignmentId,
                                        runningStepData.FlowTrackingId, eventName, dataresults[0].ResultPath);
                            // The action is attached to the top-level tracking data found from
                            // this step's tracking id, not kept on the step. It carries the event
                            // name and the first result's path.
                            PrimaryFlowTrackingData flowTrackingData = FlowEngine.GetTopFlowTrackingData(runningStepData.FlowTrackingId);
                            flowTrackingData.AddExecutionAction(execAction);
                        }
                        // we are taking the abandoned assignment and assigning it to the system to finish it out.
                        else
                        {
                            // With no results, the assignment is completed under the root user
                            // context with the event name and a "rollback" note. The flow's
                            // process-assignment description is then cleared.
                            AssignmentService.Instance.CompleteAssignmentWithNotes(UserContextHolder.GetRootUserContext(), assignment.AssignmentId, eventName, "rollback");
                            InfrastructureStepMethods.ClearProcessAssignmentDescriptionInternal(runningStepData.FlowTrackingId);
                        }
                    }
                    finally
                    {

                        // The lock is removed with the same root user context that took it.
                        ObjectLockService.Instance.BreakLock(UserContextHolder.GetRootUserContext(), formWrapperStepData.AssignmentId);
                    }
                    // need to make sure the assignment has a handler.
                    if (formInst == null)
                    {
                        // Recovering the instruction needs an assignment that is linked to an
                        // executing flow; without one, completion stops with
                        // InvalidOperationException.
                        if (assignment == null || string.IsNullOrWhiteSpace(assignment.FlowTrackingId))
                        {
                            throw new InvalidOperationException("Assignment not found or not linked to an executing flow.");
                        }

                        // this logic was added because forms were not receiving their original data after timeout.
                        var fah = assignment.Handler as IFormAssignmentHandler;
                        // The handler's instruction is used only when the handler is an
                        // IFormAssignmentHandler whose Instruction is a
                        // BaseFormInSessionInstruction; otherwise formInst stays null and no
                        // snapshot is built.
                        formInst = fah?.Instruction as BaseFormInSessionInstruction;
                    }
                }
                // A scheduled job tied to the step is removed from the queue whether or not the
                // assignment was current.
                if (formWrapperStepData.JobScheduleId != null)
                {
                    ThreadJobService.RemoveFromQueue(formWrapperStepData.JobScheduleId);
                }
            }
            //Save the instruction that launched this step to the assignment so that it can be loaded later
            if (formInst != null){
                
                //Create a new Instruction and copy the old one
                // This is done so we can have a solid separation between the data for the step and the data we are storing.  For instance, after the form is complete, further updates to the data won't change the saved instructions.
                ViewOnlyFormInstruction viewInst = new ViewOnlyFormInstruction();
                DataUtilities.CopyProperties(formInst, viewInst, false, false);
                
                //Create a dictionary of data originally passed in

                Dictionary<string, object> formData = new Dictionary<string, object>();   
                // Start data is added first and result keys second, so a result overwrites a start
                // value of the same name. For example, start "Amount"=10 and result "Amount"=12
                // leave 12.
                if (runningStepData.StepStartData != null)
                {
                    Array.ForEach(runningStepData.StepStartData, (d) =>
                    {
                        formData[d.Name] = d.OutputValue;
                    });
                }

                if (dataresults != null)
                {
                    foreach (var dr in dataresults)
                    {
                        foreach (string key in dr.Keys)
                        {
                            formData[key] = dr[key];
                        }
                    }
                }
                //Pull down the FormSession data.  This same data will also be saved if it was a view-only form
                
                //Copy the ServerState data from the form and grab the hidden control id's
                if (formData.ContainsKey("FORM_SESSION_INFO_ID"))
                {
                    // The session id must be a non-empty string. Otherwise no session data is
                    // merged, and the key stays in the snapshot's form data.
                    string guid = formData["FORM_SESSION_INFO_ID"] as string;
                    if (!string.IsNullOrEmpty(guid))
                    {
                        formData.Remove("FORM_SESSION_INFO_ID"); //remove so it doesn't get displayed
                        FormSessionInfo sessionInfo = FormService.GetFormSessionInfo(guid);
                        // A missing session leaves the server-state, hidden and disabled arrays
                        // unset by this method.
                        if (sessionInfo != null)
                        {
                            //Get a collection of components that should be stored to the form
                            //Not Storable:  URL Parameter, ShowDatasource
                            //Storable: Any input only field (no Selected Value attribute)
                            //for input/output controls, the component Id is stored
                            //for control in a repeater, the <control id>.(<repeater id>.<current repeater num>)+ is stored
                            var dataConsumersDataNames = sessionInfo.dataConsumers.Where(s => s is ISilverFormDataName && !(s is IControlDataToClientDataConverter)).OfType<ISilverFormDataName>().Select(d => d.DataName);
                            // Session values are taken only for data names of consumers that are
                            // not converters. They never overwrite a name already present, so
                            // values from start data and results take precedence.
                            foreach (var pair in sessionInfo.FormData.Where(s => dataConsumersDataNames.Contains(s.Name)))
                            {
                                if (!formData.ContainsKey(pair.Name))
                                    formData.Add(pair.Name, pair.OutputValue);
                            }


                            // Converter controls contribute server-state pairs rather than form
                            // values; a converter that returns null adds an empty array.
                            var converters = sessionInfo.FilterChildren<IControlDataToClientDataConverter>();
                            var serverStateData = new List<DataPair>();
                            var hiddenControlIds = new List<string>();
                            var disabledControlIds = new List<string>();
                            foreach (var converter in converters)
                            {
                                serverStateData.AddRange(converter?.GetServerStateData() ?? new DataPair[0]);
                            }
                            // Each flattened component is checked on its own, so a control that is
                            // both hidden and disabled appears in both id lists.
                            foreach (var c in sessionInfo.GetFlattenedComponents().OfType<SilverFormComponentBase>())
                            {
                                if (!c.IsComponentVisible)
                                {
                                    hiddenControlIds.Add(c.ComponentId);
                                }
                                if (!c.IsEnabled)
                                {
                                    disabledControlIds.Add(c.ComponentId);
                                }
                            }
                            viewInst.ServerStateData = serverStateData.ToArray();
                            viewInst.HiddenControlIds = hiddenControlIds.ToArray();
                            viewInst.DisableControlIds = disabledControlIds.ToArray();
                        }
                    }
                }
                // OutcomeName is the first result's path, or null when there are no results.
                viewInst.OutcomeName = dataresults?.FirstOrDefault()?.ResultPath;
                // Local server time, read directly rather than through DateUtilities.
                viewInst.CompletedDateTime = System.DateTime.Now;
                // The null-conditional calls leave the user name and id null when there is no root
                // context or account.
                viewInst.CompletedByUser = UserContextHolder.GetRootUserContext()?.GetCurrentUserString();
                viewInst.CompletedByUserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID;
                viewInst.FormData = formData.ToDataPairArray();
                runningStepData.ViewInstructions = viewInst;
                
                //Check if this was one of the special paths that was also available on the group assignment
                if (ExtraResponsePaths?.FirstOrDefault(p => p.OutcomeName == viewInst.OutcomeName) != null)
                {
                    // The outcome checks run group paths, then email paths, then auto-complete
                    // outcomes, and the first match wins. A match marks the completion as
                    // system-done and replaces the user string set above; CompletedByUserId keeps
                    // its value.
                    viewInst.CompletedByUser = "Group Action";
                    viewInst.CompletedBySystem = true;
                } 
                //Check if this was one of the email response paths
                else if (EmailResponsePaths?.FirstOrDefault(p => p.OutcomeName == viewInst.OutcomeName) != null)
                {
                    viewInst.CompletedByUser = "Email Handling";
                    viewInst.CompletedBySystem = true;
                }
                else if (AutoCompleteOutcomes?.FirstOrDefault(p => p.Name == viewInst.OutcomeName) != null)
                {
                    viewInst.CompletedByUser = "Auto Complete";
                    viewInst.CompletedBySystem = true;
                }

                // The snapshot is attached to the assignment object only when the step is
                // configured to save it and an assignment was loaded.
                if (SaveFormResultOnAssignment && assignment != null)
                {
                    assignment.ViewInstructions = viewInst;
                }

            }
            // The session id is stripped from every result object, even when no snapshot was
            // built, so it does not travel on with the results.
            if (dataresults != null && dataresults.Length > 0)
            {
                foreach (var dr in dataresults)
                {
                    dr.Remove("FORM_SESSION_INFO_ID");
                }
            }
        }


        #endregion

        #region IInputMappingStep Members
        /// <summary>
        /// Rebuilds the list of inputs the step expects on every read, from its current
        /// configuration. The order of additions is the order of the returned array.
        /// </summary>
        public virtual DataDescription[] InputData
        {

            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                
                // Anonymous forms take only restore-point timing inputs, and the expiry delay is
                // offered only when restore points are also made.
                if (this.FormAssignmentType == FormAssignmentType.Anonymous)
                {
                    if (MakeRestorePoint)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(TimeSpan)), INPUT_MAKE_AUTO_SAVE_DELAY, false, false, true));
                    }
                    if(MakeRestorePoint && ExpireRestorePoint)
                        inputs.Add(new DataDescription(new QuameVex(typeof(TimeSpan)), INPUT_EXPIRE_AUTO_SAVE_DELAY, false, false, true));
                }

                // The auto-complete timespan input depends only on its flag, whatever the
                // assignment type.
                if (AutoCompleteTimeFromData)
                {
                    inputs.Add(new DataDescription(typeof(int), AUTO_COMPLETE_TIMESPAN));
                }

                // Assigned forms take name, action, description, type, reference, recipients,
                // exclusions, role and priority inputs. They add an extension input when one
                // exists, one date input per enabled Specify flag, email-handling inputs, and an
                // always-show flag for dynamic display.
                if (this.FormAssignmentType == FormAssignmentType.Assigned)
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_NAME));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_ACTION_NAME));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_DESCRIPTION, false, true, false));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_TYPE));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_REFERENCE_ID, false, true, false));

                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENTS_ACCOUNTS_AND_GROUPS, true, true, false));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENTS_EXCLUDE, true, true, false));
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENTS_ROLE, false, true, false)
                                                              {
                                                                  // The role input uses an entity picker limited to
                                                                  // AssignmentRoleType.
                                                                  EditorAttribute = new EntityPickerEditorAttribute(new[] {typeof (AssignmentRoleType)}, "Assignment Role")
                                                              });

                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_FORM_ASSIGNMENT_PRIORITY, false, true, false));


                    var extType = GetExtensionType();
                    // The extension input is added only when GetExtensionType returns a type.
                    if (extType != null)
                    {
                        inputs.Add(new DataDescription(extType, EXTENSION_INPUT_NAME));
                    }
                    if (SpecifyStartDate)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(DateTime)), INPUT_FORM_ASSIGNMENT_START_DATE));
                    }
                    if (SpecifyLateDate)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(DateTime)), INPUT_FORM_ASSIGNMENT_LATE_DATE));
                    }
                    if (SpecifyWarnDate)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(DateTime)), INPUT_FORM_ASSIGNMENT_WARN_DATE));
                    }
                    if (SpecifyEscalateDate)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(DateTime)), INPUT_FORM_ASSIGNMENT_ESCLATE_DATE));
                    }
                    if (SpecifyExpirationDate)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(DateTime)), INPUT_FORM_ASSIGNMENT_EXPIRES_ON));
                    }
                    if (AssignedAndHandledViaEmail)
                    {
                        inputs.AddRange(this.GetEmailHandlingInputData());
                    }

                    if (AssignedFormHandling == ShowAssignedForms.Dynamic)
                    {
                        inputs.Add(new DataDescription(new QuameVex(typeof(Boolean)), ALWAYS_SHOW_NAME));
                    }
                }

                else if (this.FormAssignmentType == FormAssignmentType.AssignedToGuest)
                {
                    // A guest assignment takes only the assignment name.
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_ASSIGNMENT_NAME));
                }

                // The folder id comes from flow data only when assignments are shown and the
                // folder type is FromFlow.
                if (ShowAssignments && FolderType == AssignmentFolderType.FromFlow)
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_FOLDER_ID));
                }

                // Non-anonymous steps that start another flow also expose that flow's inputs,
                // minus its URL-parameter entry; a null lookup adds nothing.
                if (this.FormAssignmentType != FormAssignmentType.Anonymous && !string.IsNullOrEmpty(this.StartFlowToRunId))
                {
                    var dataDescription = GetDataDescriptionsByFlowId(StartFlowToRunId, true) ?? new DataDescription[0];
                    inputs.AddRange(dataDescription.Where(inputDataDescription=> inputDataDescription.Name!=UrlParameterDataName));
                }

                return inputs.ToArray();
            }

        }

        #endregion
    }
}
