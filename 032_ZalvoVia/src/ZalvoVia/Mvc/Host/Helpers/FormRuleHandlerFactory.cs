/*
 * Turns design-time form rules into runtime handlers and runs them in two phases. GetHandler picks
 * a handler class from the rule's type. RunRules marks each handler started and sends every
 * handler's rule ids, with that handler's input data, to the form service in one batch call. It
 * then feeds each matching result back to its handler and marks the handler completed unless it
 * already failed. ProcessRules then reads the handlers that have left Pending and applies their
 * effects to the form surface: validation issues, visibility results, data flow data and selected
 * outcome paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers {
    internal static class FormRuleHandlerFactory {
        /// <summary>
        /// The is-checks run in order, so a rule matching several of these types gets the first
        /// handler listed; any other type throws InvalidOperationException.
        /// </summary>
        internal static Welnotec.Designers.Forms.Runtime.IFormRuleHandler GetHandler(IFormRule rule) {
            if (rule == null) throw new ArgumentNullException("rule");

            if (rule is FormCustomRule) return new ValidationRuleHandler((FormCustomRule)rule);
            if (rule is FormVisibilityRule) return new VisibilityRuleHandler((FormVisibilityRule)rule);
            if (rule is FormDataFlow) return new DataFlowHandler((FormDataFlow)rule);
            if (rule is FormOutcomeRuleGroup) return new OutcomeRuleHandler((FormOutcomeRuleGroup)rule);

            throw new InvalidOperationException(string.Format("Unknow form rule type: '{0}'.", rule.GetType().Name));
        }

        internal static void RunRules(
            Welnotec.Designers.Forms.Runtime.IFormRuleHandler[] handlers,
            string flowTrackingId,
            string flowStepTrackingId,
            IDictionary<string, object> formData) {

            // Null entries in handlers are skipped in every pass below rather than rejected.
            if (handlers == null || handlers.Length == 0) return;

            // update state
            foreach (var h in handlers) {
                if (h == null) {
                    continue;
                }
                // Every non-null handler gets RuleRunStarted, even one whose RulesToRun is null
                // and so sends nothing.
                h.RuleRunStarted();
            }

            var formService = ServiceHolder.FormService;

            // get rules to run
            var ruleRunIds = new List<string>();
            foreach (var h in handlers) {
                if (h == null) {
                    continue;
                }
                if (h.RulesToRun != null) ruleRunIds.AddRange(h.RulesToRun);
            }

            var rulesToRun = new List<RuleRunInfo>();

            foreach (var h in handlers) {
                if (h == null) {
                    continue;
                }
                if (h.RulesToRun == null) {
                    continue;
                }
                // Input data is built once per handler from formData, and all of that handler's
                // RuleRunInfo entries share it.
                var data = BaseFormRuleHandler.GetInputData(formData, h.Inputs);
                foreach (var ruleId in h.RulesToRun) {
                    // Each request carries both the rule id and the handler id because results are
                    // matched on that pair, so two handlers running the same rule id each get
                    // their own result.
                    var ruleRunInfo = new RuleRunInfo {
                        Id = ruleId,
                        HandlerId = h.Id,
                        InputData = data
                    };

                    rulesToRun.Add(ruleRunInfo);
                }
            }

            // A single service call covers all handlers, under the current user context and the
            // given flow tracking ids.
            var results = formService.RunComplexRulesOrFlows(UserContextHolder.GetCurrent(), flowTrackingId, flowStepTrackingId, rulesToRun.ToArray());

            // update rule handlers
            foreach (var handler in handlers) {
                if (handler == null) {
                    continue;
                }
                if (handler.RulesToRun == null) {
                    continue;
                }
                var data = BaseFormRuleHandler.GetInputData(formData, handler.Inputs);
                foreach (var id in handler.RulesToRun) {
                    var rresult = results.FirstOrDefault(r => r.Id == id && r.HandlerId == handler.Id);
                    // A rule with no matching result is skipped without touching the handler's
                    // Error or state.
                    if (rresult == null) {
                        continue;
                    }
                    // A rule that threw stores its message in Error and skips ProcessResults; the
                    // handler's other rules are still processed, and a second failure overwrites
                    // Error.
                    if (rresult.EndedInException) {
                        handler.Error = rresult.ExceptionMessage;
                        continue;
                    }
                    handler.ProcessResults(flowTrackingId, id, rresult.Results);
                }
                    
                // A non-null handler with a RulesToRun list ends Completed unless it was already
                // Failed; handlers with a null list keep whatever state they had.
                if (handler.State != Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Failed) handler.State = Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Completed;
            }
        }

        /// <summary>
        /// Expects RunRules to have moved handlers out of Pending; null and pending handlers are
        /// ignored, and surface is checked for null only when at least one handler is passed.
        /// </summary>
        internal static void ProcessRules(Welnotec.Designers.Forms.Runtime.IFormRuleHandler[] handlers, BaseFormRunSurface surface, string outcomeName = null) {
            if (handlers == null || handlers.Length == 0) return;
            if (surface == null) throw new ArgumentNullException("surface");

            // This is a lazy query, so each of the four filters below evaluates it again.
            var completedHandlers = handlers.Where(h => h != null && h.State != Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Pending);

            // get validation handlers
            var validationHandlers = completedHandlers.OfType<ValidationRuleHandler>().ToArray();
            // Validation handlers are taken in any non-Pending state, including Failed, so each
            // can report its issues; the other three kinds require Completed.
            if (validationHandlers != null && validationHandlers.Length > 0) {
                foreach (var h in validationHandlers) {
                    // Key is RuleName-RuleId for rules defined on the form and RuleName-FlowId
                    // otherwise, e.g. "CheckAge-42"; a handler with the same key replaces the one
                    // stored earlier on the surface.
                    var uniqueKey = (h.Rule.ValidationSource == FormValidationSource.FromFormRule ? string.Format("{0}-{1}", h.Rule.RuleName, h.Rule.RuleId) : string.Format("{0}-{1}", h.Rule.RuleName, h.Rule.FlowId));
                    if (!surface.validationRuleHandlers.ContainsKey(uniqueKey)) surface.validationRuleHandlers.Add(uniqueKey, h);
                    else surface.validationRuleHandlers[uniqueKey] = h;
                    h.ProcessValidationIssues(surface);
                }
                // Called once with all validation handlers after each has applied its issues;
                // outcomeName is null unless the caller passes one.
                surface.UpdateValidationRules(outcomeName, validationHandlers);
            }

            // get visibility handlers
            var visibilityHandlers = completedHandlers.Where(h => h.State == Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Completed).OfType<VisibilityRuleHandler>().ToArray();
            if (visibilityHandlers != null && visibilityHandlers.Length > 0) {
                // Each visibility rule supplies its name and its boolean result.
                var results = visibilityHandlers.Select(h => new Tuple<string, bool>(h.RuleName, h.GetResult())).ToArray();
                surface.UpdateVisibilityRules(results);
            }

            // get flow handlers
            var flowHandlers = completedHandlers.Where(h => h.State == Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Completed).OfType<DataFlowHandler>().ToArray();
            if (flowHandlers != null && flowHandlers.Length > 0) {
                // Each data flow's data passes through ExpandLists, and the whole set goes to the
                // surface in one call.
                var dataflows = flowHandlers.Select(h => h.GetData()).ExpandLists().ToArray();
                surface.UpdateDataFlowsData(dataflows);
            }

            // get outcome handlers
            var outcomeHandlers = completedHandlers.Where(h => h.State == Welnotec.Designers.Forms.Runtime.FormRuleHandlerState.Completed).OfType<OutcomeRuleHandler>().ToArray();
            if (outcomeHandlers != null && outcomeHandlers.Length > 0) {
                foreach (var h in outcomeHandlers) {
                    // Outcome handlers with a false result are skipped; each true one with a
                    // non-blank path selects that path in turn, so one call can select several
                    // paths.
                    if (!h.GetResult()) {
                        continue;
                    }
                    if (!string.IsNullOrWhiteSpace(h.OutcomePath))
                        surface.SelectPath(h.OutcomePath, true);
                }
            }
        }
    }
}
