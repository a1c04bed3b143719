/*
 * Turns the outputs of a custom validation rule or flow into client events for one form session.
 * The rule path judges a single boolean, or an exception, for each targeted control. The flow path
 * maps returned issues onto the visible controls bound to their data. ProcessResults then compares
 * the new issues with those stored on the surface for this rule on the last run, sends clear
 * events for controls that lost their issues, stores the new set and sends one change event with
 * every current issue.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal class ValidationRuleHandler : BaseFormRuleHandler
    {
        private readonly FormCustomRule customRule;

        /// <summary>
        /// The base handler is keyed by RuleId when the source is a rule and by FlowId otherwise,
        /// while issues are stored and tagged under customRule.Id.
        /// </summary>
        public ValidationRuleHandler(FormSessionInfo info, FormCustomRule customRule, IFormSessionSurface surface) : base(info, surface, customRule.ValidationSource == FormValidationSource.Rule ? customRule.RuleId : customRule.FlowId)
        {
            this.customRule = customRule;
        }

        /// <summary>
        /// Order matters: the previous issues must be read and diffed before the new array replaces
        /// them on the surface, or controls whose issues went away would never be cleared. With no
        /// issues, no stored entry and no clear ids, the list comes back empty.
        /// </summary>
        public IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(ServiceLayer.Services.ContextData.DataPair[] validationResults,  IEnumerable<ISilverFormOutcomePathProvider> outcomeProviders)
        {
            List <FormInfoValidationIssue> issues = new List<FormInfoValidationIssue>();
            List<DecisionsFormInfoServerEvent> events = new List<DecisionsFormInfoServerEvent>();

            //Validation Rule
            string[] componentIds = null;

            //Rule or Flow
            if (customRule.ValidationSource == FormValidationSource.Rule)
            {
                // Only the rule path returns ids: controls that got no issue but are set to show a
                // no-issue state.
                componentIds = ProcessRuleValidations(validationResults, issues, outcomeProviders);
            }
            else
            {
                ProcessFlowValidations(validationResults, issues, outcomeProviders);
            }


            //add clear validatation events
            if (Surface.CustomValidationsByRuleorFlowName.ContainsKey(customRule.Id))
            {
                FormInfoValidationIssue[] oldIssues = Surface.CustomValidationsByRuleorFlowName[customRule.Id];

                // Example: old issues on A and B and a new issue only on B give one clear event,
                // for A.
                events.AddRange(SendClearValidationEvents(oldIssues, issues.ToArray()));
            }

            if (componentIds != null)
            {
                IEnumerable<ClearValidationIssuesEvent> evts = from s in componentIds
                    select new ClearValidationIssuesEvent(){ComponentID = s, RuleID = customRule.Id};

                events.AddRange(evts);
            }
        

            // Stored even when empty, so the next run diffs against an empty set and sends no
            // stale clear events.
            Surface.CustomValidationsByRuleorFlowName[customRule.Id] = issues.ToArray();


            //Send validation rule change event
            if (issues.Any())
            {
                // Carries the full current set for this rule, not only the changes; with no
                // issues, only clear events go out.
                events.Add(new CustomValidationChangedEvent(){CurrentValidations = issues.ToArray(), RuleID = customRule.Id});
            }

            return events;
        }

        public override IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(ServiceLayer.Services.ContextData.DataPair[] validationResults)
        {
            return ProcessResults(validationResults, null);
        }

        /// <summary>
        /// Yields one clear event for each old issue whose component has no new issue, so two old
        /// entries for one component give two events. The iterator is consumed at once by AddRange
        /// in ProcessResults.
        /// </summary>
        private IEnumerable<DecisionsFormInfoServerEvent> SendClearValidationEvents(FormInfoValidationIssue[] oldIssues, FormInfoValidationIssue[] newIssues)
        {
            IEnumerable<string> oldComponentIDs = from fivi in oldIssues
                select fivi.ComponentID;
            IEnumerable<string> newComponentIds = from fivi in newIssues
                select fivi.ComponentID;

            foreach (string id in oldComponentIDs)
            {
                if (!newComponentIds.Contains(id))
                {
                    yield return new ClearValidationIssuesEvent(){ComponentID = id, RuleID = customRule.Id};
                }
            }
            
        }

        /// <summary>
        /// Only the first result whose output is a FormValidationIssues is read, and the break
        /// ignores any later ones. Results of other types are skipped.
        /// </summary>
        private void ProcessFlowValidations(ServiceLayer.Services.ContextData.DataPair[] validationResults, List<FormInfoValidationIssue> issues, IEnumerable<ISilverFormOutcomePathProvider> outcomeProviders)
        {
            foreach (ServiceLayer.Services.ContextData.DataPair dpr in validationResults)
            {
                if (dpr.OutputValue is FormValidationIssues issuesz)
                {
                    Dictionary<string, DecisionsValidationIssue[]> issueList =
                        new Dictionary<string, DecisionsValidationIssue[]>();

                    FormValidationIssues v = issuesz;
                    var components = GetAllComponents();

                    foreach (FormValidationIssue issue in v.ValidationIssues ?? new FormValidationIssue[0])
                    {
                        // An issue without a reference property cannot be matched to a bound
                        // control, so it is dropped.
                        if(issue.ReferenceProperty == null)
                            continue;

                        // A missing translation gives an empty message rather than null.
                        DecisionsValidationIssue newIssue = new DecisionsValidationIssue()
                        {
                            ForData = issue.ReferenceProperty,
                            BreakLevel = issue.Level,
                            Message = TranslationServiceHelper.GetMyTranslatedText(issue.Reason, false) ?? "",
                            ValidationType = SelvoMex.Custom,
                            RuleID = customRule.Id,
                        };

                        //Find Ui nodes that this data is binded to
                        IEnumerable<IFormComponent> assocComponents = from c in GetAllVisibleComponents()
                            where
                            c is ISilverFormDataValidationLink
                            &&
                            ((ISilverFormDataValidationLink) c).GetDataNames().Contains(issue.ReferenceProperty)
                            select c;

                        // Outcome providers are added only when the issue matched at least one
                        // bound control, so an issue bound to nothing produces no entry at all.
                        if (assocComponents.Any())
                        {
                            if(outcomeProviders != null)
                                assocComponents = assocComponents.Concat(outcomeProviders.Cast<IFormComponent>());
                        }

                        // Distinct keeps a component that appears both as a bound control and as
                        // an outcome provider from getting the same issue twice.
                        foreach (IFormComponent c in assocComponents.Distinct())
                        {
                            List<DecisionsValidationIssue> additions = new List<DecisionsValidationIssue>();

                            // Accumulates per component id: a control bound to two failing
                            // properties ends with an array of two issues, sent as one
                            // FormInfoValidationIssue.
                            if (issueList.ContainsKey(c.ComponentId))
                            {
                                additions.AddRange(issueList[c.ComponentId]);
                            }

                            additions.Add(newIssue);

                            issueList[c.ComponentId] = additions.ToArray();
                        }

                    }

                    foreach (string compId in issueList.Keys)
                    {
                        FormInfoValidationIssue flowValidation = new FormInfoValidationIssue();
                        flowValidation.ComponentID = compId.ToString();
                        flowValidation.AddValidations(issueList[compId]);
                        issues.Add(flowValidation);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Adds one issue per failing target to the given list and returns the ids of targets that
        /// passed and should show a no-issue state.
        /// </summary>
        private string[] ProcessRuleValidations(ServiceLayer.Services.ContextData.DataPair[] validationResults, List<FormInfoValidationIssue> issues, IEnumerable<ISilverFormOutcomePathProvider> outcomeProviders)
        {
            // Targets are visible controls whose name is in ApplyToControls; a null list selects
            // none.
            IFormComponent[] currentlyVisible = GetAllVisibleComponents().Where((c) => (customRule.ApplyToControls ?? new string[0]).Contains(c.ComponentName)).ToArray() ?? new List<IFormComponent>().ToArray();

            if (outcomeProviders != null)
            {
                //if any of the given apply-to-controls is a outcome name, or if the rule is set to run on all steps of a given multi-step form
                if (currentlyVisible.Any() || (customRule.ProcessOnAllOutcomes && (customRule.ApplyToControls == null || customRule.ApplyToControls.Length == 0)))
                {
                    currentlyVisible = (currentlyVisible ?? new IFormComponent[0]).Concat(outcomeProviders.Cast<IFormComponent>()).ToArray();
                }
            }

            var unqiueComponues = new HashSet<string>();

            foreach (var control in currentlyVisible)
            {
                if (control != null)
                {
                    DecisionsValidationIssue issue = null;

                    //Exception handling
                    if (EndedInException && customRule.RuleExceptionBehavior != CustomRuleNonHandledBehavior.Ignore)
                    {
                        string message = customRule.RuleExceptionMessage ?? string.Empty;

                        // && binds before ||, so the exception text is appended when requested and
                        // present, and also whenever no custom message is set. Example: "Check
                        // failed" and exception "Timeout" give "Check failed Timeout".
                        if (customRule.AppendRuleException && !string.IsNullOrEmpty(ExceptionMessage) || string.IsNullOrEmpty(message))
                        {
                            if (message.Length > 0 && message.Last() != ' ')
                                message += " ";

                            message += ExceptionMessage;
                        }

                        // ValidationError behavior makes the issue fatal; any other behavior that
                        // is not Ignore gives a warning.
                        issue = new DecisionsValidationIssue()
                        {
                            ForData = (control as ISilverFormDataName)?.DataName,
                            BreakLevel =
                                customRule.RuleExceptionBehavior == CustomRuleNonHandledBehavior.ValidationError ? BreakLevel.Fatal : BreakLevel.Warning,
                            Message = message,
                            ValidationType = SelvoMex.Custom,
                            RuleID = customRule.Id,
                        };
                    }
                    else if (customRule.ValidationSource == FormValidationSource.Rule)
                    {
                        // The rule must return exactly one bool; null, several outputs or another
                        // type become an issue at the rule's break level.
                        if (validationResults == null || validationResults.Length != 1 || !(validationResults[0].OutputValue is bool))
                        {
                            issue = new DecisionsValidationIssue()
                            {
                                ForData = (control as ISilverFormDataName)?.DataName,
                                BreakLevel = customRule.BreakLevel,
                                Message = "Invalid rule return value.",
                                ValidationType = SelvoMex.Custom,
                                RuleID = customRule.Id,
                            };
                        }
                        else if ((bool) validationResults[0].OutputValue == false)
                        {
                            // Only false fails the check; true leaves the issue null, so the
                            // control may be reported as clear.
                            issue = new DecisionsValidationIssue()
                            {
                                ForData = (control as ISilverFormDataName)?.DataName,
                                BreakLevel = customRule.BreakLevel,
                                Message = TranslationServiceHelper.GetMyTranslatedText(customRule.ValidationBreakText, false),
                                ValidationType = SelvoMex.Custom,
                                RuleID = customRule.Id,
                            };
                        }
                    }

                    if (issue != null)
                    {
                        FormInfoValidationIssue val = new FormInfoValidationIssue();
                        val.ComponentID = control.ComponentId;

                        val.AddValidation(issue);

                        issues.Add(val);
                    }
                    else if (ShouldAddNoIssueValidation(control))
                    {
                        unqiueComponues.Add(control.ComponentId);
                    }
                }
            }

            // A component id seen twice, once with an issue and once without, is not reported as
            // clear.
            unqiueComponues.RemoveWhere(s => issues.Any(i => i.ComponentID == s));

            return unqiueComponues.ToArray();
        }


        /// <summary>
        /// A control-level setting with override on decides alone. Otherwise the form-level setting
        /// counts only when its own override flag is also set. Any null setting reads as false.
        /// </summary>
        private bool ShouldAddNoIssueValidation(IFormComponent control)
        {
            if (control is ISilverFormValidationSettingSource)
            {
                if (((ISilverFormValidationSettingSource)control).FormValidationSetting?.OverrideValidationsSettings == true)
                {
                    if (((ISilverFormValidationSettingSource) control).FormValidationSetting
                        ?.DisplayNoIssueValidation == true)
                    {
                        return true;
                    }

                    return false;
                }
            }

            if (Surface.FormSurface.FormValidationSetting?.OverrideValidationsSettings == true)
            {
                if (Surface.FormSurface.FormValidationSetting?.DisplayNoIssueValidation == true)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
