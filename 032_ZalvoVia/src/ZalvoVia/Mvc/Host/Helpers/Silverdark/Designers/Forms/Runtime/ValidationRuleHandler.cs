/*
 * Turns the outcome of one custom form validation rule into validation issues, indexed by
 * component name and by outcome path. Results arrive through ProcessResults, and
 * ProcessValidationIssues then branches on the rule's validation source. A module rule yields at
 * most one issue, built from a single boolean result or from the handler's failure state. A flow
 * returns a FormValidationIssues list whose entries are matched to components by data name. Issues
 * reach the outcome paths and the "ALL_ISSUES" list only when a matched component is visible, and
 * the three getters read the two dictionaries as the last processing call left them.
 */
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime
{
    internal sealed class ValidationRuleHandler : BaseFormRuleHandler
    {
        /// <summary>
        /// Maps a component name to its issues, plus the reserved key "ALL_ISSUES", which holds
        /// every issue counted as visible. Its keys are what GetComponentsToUpdate returns.
        /// </summary>
        Dictionary<string, List<ValidationIssue>> componentValidations = new Dictionary<string, List<ValidationIssue>>();
        /// <summary>
        /// Maps an outcome path to its issues. A path gets a key whenever a visible result is
        /// processed for it, even if no issue is added.
        /// </summary>
        Dictionary<string, List<ValidationIssue>> pathValidations = new Dictionary<string, List<ValidationIssue>>();

        internal FormCustomRule Rule { get; private set; }
        public ValidationRuleHandler(FormCustomRule rule) 
        {
            if (rule == null) throw new System.ArgumentNullException("rule");
            Rule = rule;
        }

        public override FormCustomRuleInput[] Inputs
        {
            get { return Rule.Inputs; }
        }

        public override string[] RulesToRun
        {
            // Exactly one id is run: the module rule id for ModuleToRun, otherwise the flow id.
            get { return new string[] { Rule.ValidationSource == FormValidationSource.ModuleToRun ? Rule.RuleId : Rule.FlowId }; }
        }

        public override void ProcessResults(string flowTrackingId, string ruleId, DataPair[] results)
        {
            // Keeps only the latest results and ignores flowTrackingId and ruleId; issues are
            // built from them later by ProcessValidationIssues.
            this.result = results;
        }

        /// <summary>
        /// Reads the stored results together with the base State and Error, so it has to follow the
        /// rule run to see its outcome.
        /// </summary>
        public void ProcessValidationIssues(BaseFormRunSurface surface)
        {
            if (Rule.ValidationSource == FormValidationSource.ModuleToRun)
                ProcessIssuesFromRuleHandler(surface);
            else
                ProcessIssuesFromFlowHandler(surface);
        }

        /// <summary>
        /// Replaces both dictionaries with new ones, so components and paths from an earlier run
        /// vanish from the getters.
        /// </summary>
        void ProcessIssuesFromRuleHandler(BaseFormRunSurface surface) 
        {
            pathValidations = new Dictionary<string, List<ValidationIssue>>();
            componentValidations = new Dictionary<string, List<ValidationIssue>>();
            componentValidations.Add("ALL_ISSUES", new List<ValidationIssue>());

            ValidationIssue issue = null;

            // A failure produces an issue only when the exception behavior is not DoNothing: Stop
            // gives a Critical issue, WarnOnly gives a BreakLevel.None issue, and any other
            // behavior leaves issue null. If State is neither Failed nor Completed, issue also
            // stays null.
            if (this.State == FormRuleHandlerState.Failed && Rule.RuleExceptionBehavior != CustomRuleNonHandledBehavior.DoNothing)
            {
                string message = Rule.RuleExceptionMessage ?? string.Empty;
                // Example: the message "Check failed" with AppendRuleException set and Error
                // "Timeout" becomes "Check failed Timeout". An empty configured message becomes
                // just the error text, and the result is then translated.
                if (this.Error != null && (Rule.AppendRuleException || string.IsNullOrWhiteSpace(message)))
                {
                    if (message.Length > 0 && message.Last() != ' ')
                        message += " ";
                    message += this.Error;
                }

                message = TranslationHelper.GetTranslation(message);

                if (Rule.RuleExceptionBehavior == CustomRuleNonHandledBehavior.Stop)
                    issue = new ValidationIssue(message, string.Empty, BreakLevel.Critical);
                else if (Rule.RuleExceptionBehavior == CustomRuleNonHandledBehavior.WarnOnly)
                    issue = new ValidationIssue(message, string.Empty, BreakLevel.None);
            }
            else if (this.State == FormRuleHandlerState.Completed)
            {
                // A completed rule must return exactly one output whose value is a bool. Anything
                // else, including null results, yields an "Invalid rule return value." issue at
                // the rule's BreakLevel, and a true result leaves issue null.
                if (!(result != null && result.Length == 1 && result[0].OutputValue is bool))
                    issue = new ValidationIssue(TranslationHelper.GetTranslation("Invalid rule return value."), string.Empty, Rule.BreakLevel);
                else
                {
                    // no exceptions and the rule ran
                    bool ruleResult = (bool)result[0].OutputValue;

                    // if the rule showed an error
                    if (!ruleResult)
                    {
                        issue = new ValidationIssue(TranslationHelper.GetTranslation(Rule.ValidationBreakText), string.Empty, Rule.BreakLevel);
                    }
                }
            }
                       

            // Uses the components under the controller component item when the surface has a
            // controller component, otherwise all components of the surface.
            IEnumerable<SilverFormComponentBase> components = surface.FormControllerComponent?.GetComponents(surface.ControllerComponentItemId) ?? surface.GetComponents();

            bool containsVisibleControl = false;

            // With target controls, the issue is filed under each named control even when that
            // control is missing or hidden; visibility only decides whether it also goes to
            // ALL_ISSUES and the paths. Without targets, the rule always counts as visible.
            if (Rule.ApplyToControls != null && Rule.ApplyToControls.Length > 0)
            {
                foreach (var item in Rule.ApplyToControls ?? new string[0])
                {
                    SilverFormComponentBase control = components.FirstOrDefault(s => s.ComponentName == item);


                    if (control != null && BaseFormRunSurface.IsFormComponentAndParentVisible(control, surface.FormCollection))
                        containsVisibleControl = true;

                    if (!componentValidations.ContainsKey(item)) componentValidations.Add(item, new List<ValidationIssue>());
                    componentValidations[item].Add(issue);
                }
            }
            else
            {
                containsVisibleControl = true;
            }

            if (containsVisibleControl)
            {
                componentValidations["ALL_ISSUES"].Add(issue);

                // Paths are every outcome path of the surface when ProcessOnAllOutcomes is set,
                // otherwise the rule's listed outcomes; a null in either case means no paths.
                string[] paths = Rule.ProcessOnAllOutcomes ? (surface.GetOutcomePaths() ?? new string[0]) : (Rule.ProcessForOutcomes ?? new string[0]);

                // process this validation on all of the paths.
                foreach (var item in paths)
                {
                    // The key is created even when issue is null, so a passing rule still leaves
                    // an empty entry for each path.
                    if (!pathValidations.ContainsKey(item)) pathValidations.Add(item, new List<ValidationIssue>());
                    if (issue != null)
                        pathValidations[item].Add(issue);
                }
            }
        }

        /// <summary>
        /// Unlike the module branch, this one keeps existing keys and only empties their lists.
        /// Components that had issues in an earlier run are therefore still returned by
        /// GetComponentsToUpdate, now with no issues.
        /// </summary>
        void ProcessIssuesFromFlowHandler(BaseFormRunSurface surface) 
        {
            if(!componentValidations.ContainsKey("ALL_ISSUES")) componentValidations.Add("ALL_ISSUES", new List<ValidationIssue>());

            // clean up old pathValidations and componentValidations.
            foreach (var cmp in componentValidations.Keys.ToList())
            {
                componentValidations[cmp] = new List<ValidationIssue>();
            }

            foreach (var path in pathValidations.Keys.ToList())
            {
                pathValidations[path] = new List<ValidationIssue>();
            }

            // The flow rule validation uses 1 gateway to return what components its concerned with.
            foreach (DataPair item in result ?? new DataPair[0])
            {
                // Only the first result whose value is FormValidationIssues is read; the break
                // after it skips any later results.
                if (item.OutputValue is FormValidationIssues)
                {
                    FormValidationIssues issues = (FormValidationIssues)item.OutputValue;
                    IEnumerable<SilverFormComponentBase> components = surface.GetComponents();
                    foreach (FormValidationIssue issue in issues.ValidationIssues ?? new FormValidationIssue[0])
                    {
                        bool containsVisibleControl = false;
                        
                        if (components != null)
                        {
                            // find some components that can have Validations
                            IEnumerable<SilverFormComponentBase> validationLinks = components.Where(s => s is NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataValidationLink);

                            // if Issue.ReferenceProperty is a part of any of the dataNames then, we want to assign the issue to that component.
                            foreach (var validationLink in validationLinks)
                            {
                                var dataNames = (validationLink as NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataValidationLink).GetDataNames();
                                // A match rewrites ReferenceProperty from the data name to the
                                // component name and files the issue under that component. An
                                // issue whose ReferenceProperty matches no data name is not stored
                                // anywhere.
                                if (dataNames.Contains(issue.ReferenceProperty))
                                {
                                    issue.ReferenceProperty = validationLink.ComponentName;

                                    SilverFormComponentBase control = components.FirstOrDefault(s => s.ComponentName == validationLink.ComponentName);              
                                    // The issue reaches ALL_ISSUES and the paths only if at least
                                    // one matched component and its parent are visible in the form
                                    // collection.
                                    if (control != null && BaseFormRunSurface.IsFormComponentAndParentVisible(control, surface.FormCollection))
                                        containsVisibleControl = true;

                                    if (!componentValidations.ContainsKey(validationLink.ComponentName))
                                        componentValidations.Add(validationLink.ComponentName, new List<ValidationIssue>());

                                    componentValidations[validationLink.ComponentName].Add(issue);
                                }
                            }
                        }

                        // only add the validation to the pathValidations if both of these conditions are true
                        //      1: the component could be found
                        //      2: the component could be found and it is visible
                        if (containsVisibleControl)
                        {
                            // add the validation to the ALL_ISSUES
                            componentValidations["ALL_ISSUES"].Add(issue);

                            // Selects paths the same way as the module branch, once for each
                            // visible issue.
                            string[] paths = Rule.ProcessOnAllOutcomes ? (surface.GetOutcomePaths() ?? new string[0]) : (Rule.ProcessForOutcomes ?? new string[0]);
                            
                            // process this validation on all of the paths.
                            foreach (var path in paths)
                            {
                                if (!pathValidations.ContainsKey(path)) pathValidations.Add(path, new List<ValidationIssue>());
                                if (issue != null)
                                    pathValidations[path].Add(issue);
                            }
                        }
                    }
                    break;
                }
            }
        }

        internal ValidationIssue[] GetIssuesForComponent(string componentName)
        {
            // Returns a new array, so changing it does not touch the stored list; an unknown name
            // gives an empty array.
            if (componentValidations.ContainsKey(componentName)) return componentValidations[componentName].ToArray();
            return new ValidationIssue[0];
        }

        internal ValidationIssue[] GetIssuesForPath(string path)
        {
            if (pathValidations.ContainsKey(path)) return pathValidations[path].ToArray();
            return new ValidationIssue[0];
        }

        internal string[] GetComponentsToUpdate()
        {
            // Includes the reserved "ALL_ISSUES" key alongside the component names.
            return componentValidations.Keys.ToArray();
        }
    }
}
