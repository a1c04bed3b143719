/*
 * Collects validation issues for an object by running three kinds of configured validators:
 * validation flows, simple rules that return a boolean, and advanced rules that return issue
 * arrays. Registrations of each kind are looked up for the object's runtime type. Each one is then
 * loaded, skipped if its enabling rules reject the object, and run with the object passed as the
 * data item named Entity. Issues from the three passes are concatenated, and a failed flow or rule
 * run is logged as a warning without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.ValidationProviders
{
	public class EntityValidationProvider : IValidationProvider
	{
        private static Log log = new Log(typeof(EntityValidationProvider));

        public ValidationIssue[] GetValidationIssues(object o)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            List<ElementRegistration> flowBasedValidationBehaviors = new List<ElementRegistration>();
            List<ElementRegistration> simpleRuleBasedValidation = new List<ElementRegistration>();
            List<ElementRegistration> advancedRuleBasedValidation = new List<ElementRegistration>();

            // The three lookups differ only in the behavior type they ask for; the last argument
            // passes whether the object is itself an ElementRegistration.
            var checkedInterfaces = ConfigurationExtensionCache.GetElementRegistrationsForType(o.GetType(), typeof(EntityValidationActionFlowBehavior), o is ElementRegistration);
            // A null or empty lookup result adds nothing, so an object with no configured
            // validators yields an empty array.
            if (checkedInterfaces != null && checkedInterfaces.Any())
            {
                flowBasedValidationBehaviors.AddRange(checkedInterfaces);
            }

            checkedInterfaces = ConfigurationExtensionCache.GetElementRegistrationsForType(o.GetType(), typeof(EntityValidationSimpleRuleFlowBehavior), o is ElementRegistration);
            if (checkedInterfaces != null && checkedInterfaces.Any())
            {
                simpleRuleBasedValidation.AddRange(checkedInterfaces);
            }

            checkedInterfaces = ConfigurationExtensionCache.GetElementRegistrationsForType(o.GetType(), typeof(EntityValidationAdvancedRuleFlowBehavior), o is ElementRegistration);
            if (checkedInterfaces != null && checkedInterfaces.Any())
            {
                advancedRuleBasedValidation.AddRange(checkedInterfaces);
            }

            //check flow based validation
            foreach (ElementRegistration reg in flowBasedValidationBehaviors)
            {
                try
                {
                    FlowStateData fsd = new FlowStateData(new DataPair("Entity", o));
                    var flow = FlowEngine.LoadFlowByID(reg.ComponentRegistrationId, false, true, false);
                    // A flow whose enabling rules are not all satisfied for this object is skipped
                    // without producing issues.
                    if (!flow.IsEnabledAllRules(fsd))
                    {
                        continue;
                    }
                    FlowCompletedInstruction result = FlowEngine.StartSyncFlow(flow, fsd);
                    // Only a flow ending with the result name Invalid contributes issues, taken
                    // from any ValidationIssues output that is an issue array; other result names
                    // count as valid.
                    if (result.ResultName == "Invalid")
                    {
                        foreach (DataPair pair in result.ResultData)
                        {
                            if (pair.Name == "ValidationIssues")
                            {
                                ValidationIssue[] resultIssues = pair.OutputValue as ValidationIssue[];
                                if (resultIssues != null)
                                {
                                    issues.AddRange(resultIssues);
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    log.Warn(err, "Error running validation flow " + reg.Name + " : " + reg.ComponentRegistrationId);
                }
            }

            //check simple rule based validation
            foreach (ElementRegistration reg in simpleRuleBasedValidation)
            {
                // Simple rules without configuration data are skipped entirely.
                if (reg.HasConfiguratonData)
                {
                    FlowStateData rfsd = new FlowStateData(new DataPair("Entity", o));
                    // Loading and the enabled check sit outside the try, so an exception here is
                    // not caught by this loop's handler and propagates out of GetValidationIssues.
                    var rule = RuleEngine.LoadRuleByID(reg.ComponentRegistrationId, false, true, false);
                    if (!rule.IsEnabledAllRules(rfsd))
                    {
                        continue;
                    }
                    try
                    {
                        // Each run uses a fresh SystemUserContext and passes the object as Entity;
                        // only an output named result is examined.
                        var rr = RuleExecutionService.Instance.RunRuleWithData(new SystemUserContext(), reg.ComponentRegistrationId, new DataPair[] { new DataPair("Entity", o) });
                        if (rr.Name == "result" && rr.OutputValue != null)
                        {
                            bool isValid;
                            // TryParse leaves isValid false when the output text is not a boolean,
                            // so a result such as the string yes counts as invalid and adds one
                            // issue named after the registration.
                            bool.TryParse(rr.OutputValue.ToString(), out isValid);
                            if (!isValid)
                            {
                                issues.Add(new ValidationIssue(string.Format("[Validation Rule] {0}", reg.Name)));
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        log.Warn(err, "Error running validation rule " + reg.Name + " : " + reg.ComponentRegistrationId);
                    }
                }
            }

            //check advanced rule based validation
            foreach (ElementRegistration reg in advancedRuleBasedValidation)
            {

                FlowStateData rfsd = new FlowStateData(new DataPair("Entity", o));
                var rule = RuleEngine.LoadRuleByID(reg.ComponentRegistrationId, false, true, false);
                if (!rule.IsEnabledAllRules(rfsd))
                {
                    continue;
                }
                try
                {

                    var rr = RuleExecutionService.Instance.RunRuleWithData(new SystemUserContext(), reg.ComponentRegistrationId, new DataPair[] { new DataPair("Entity", o) });
                    // The output must be exactly of type ValidationIssue[]; a null output, another
                    // name or another type adds nothing.
                    if (rr.Name == "result" && rr.OutputValue != null && rr.OutputValue.GetType() == typeof(ValidationIssue[]))
                    {
                        ValidationIssue[] resultIssues = rr.OutputValue as ValidationIssue[];
                        if (resultIssues != null)
                        {
                            issues.AddRange(resultIssues);
                        }
                    }
                }
                catch (Exception err)
                {
                    log.Warn(err, "Error running [advanced] validation rule " + reg.Name + " : " + reg.ComponentRegistrationId);
                }
            }

            // Issues keep the order flows, simple rules, advanced rules, and within each pass the
            // order of the registrations.
            return issues.ToArray();
        }
    }
}
