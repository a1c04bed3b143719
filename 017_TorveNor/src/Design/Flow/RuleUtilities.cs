/*
 * Static helpers for rule design and execution. They build the text a rule editor shows for a
 * step's subject, verb and value, and look up converter flows in configuration storage as the
 * system user to create and describe anchor mappings. They also turn a rule's result into
 * name/value pairs, describe the rule's output data, and gather validation issues for a single
 * mapping. BuildDataPairsFromResult and GetRuleOutputDataDescriptions branch on RuleType and
 * CanExtractSingleOutputValue in the same order, so the pairs and the descriptions take the same
 * shape.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace TorveNor.Design.Flow {
    public static class RuleUtilities {

        /// <summary>
        /// The subject text depends on the mapping kind. A select-value tree is rendered by
        /// SequenceBuilder from its root. A converter mapping shows its flow's entity name in
        /// brackets, or [converter flow] when the flow isn't registered. Any other mapping,
        /// including null, shows the placeholder. When a rule is given, its behavior can rewrite
        /// the text as the last step.
        /// </summary>
        public static string GetAnchorDisplayValue(Rule rule, IFlowStepWrapper mappingHolder, IInputMapping mapping) {
            string result;

            SelectValueInputMapping? tree = mapping as SelectValueInputMapping;
            if (tree != null) {
                result = new SequenceBuilder(tree.Root, mappingHolder).ToString() ?? string.Empty;
            }
            else if (mapping is RunConverterInputMapping converterMapping) {
                ElementRegistration? reg = ElementRegistrationUtils.Fetch(converterMapping.ConverterFlowId ?? string.Empty, false, false);
                result = reg == null ? "[converter flow]" : $"[{reg.EntityName}]";
            }
            else {
                result = $"[Select Data Element]";
            }
            
            if (rule != null) {
                result = rule.GetRuleBehavior().RewriteSubject(rule, result);
            }
            
            return result;
        }

        /// <summary>
        /// Only IRuleStep implementations can describe a verb; any other object, including null,
        /// gets the placeholder.
        /// </summary>
        internal static string GetVerbDisplayValue(object ruleStep, IInputMapping[] mappings) {
            if (ruleStep is IRuleStep newStep) {
                return newStep.GetVerbInfo(mappings);
            }
            return $"[Pick Verb]";
        }

        /// <summary>
        /// Checks run in priority order: a disabled step shows dashes in a truth table and [do not
        /// consider] otherwise, and a null step shows [Configure]. An explicit empty-string
        /// constant in the first mapping then shows as [empty string], overriding whatever
        /// GetValueInfo returned. If the value text is empty and the rule allows evaluates-true, a
        /// first constant mapping named EVALUATES_TRUE shows its bool, or True when it holds no
        /// bool.
        /// </summary>
        internal static string GetValueDisplayValue(Rule rule, IRuleStep ruleStep, IInputMapping[] mappings, bool isDisabled) {
            
            if (isDisabled) {
                if (!rule.IsTruthTable) {
                    return "[do not consider]";
                }
                
                return "--------------------";
            }
            
            if (ruleStep == null) {
                return $"[Configure]";
            }
            
            string value = ruleStep.GetValueInfo(mappings);
            
            ConstantInputMapping? constantMapping = mappings.FirstOrDefault() as ConstantInputMapping;
            if (constantMapping != null) {
                string? stringValue = constantMapping.Value as string;
                if (stringValue != null && stringValue == "") {
                    return "[empty string]";
                }
            }

            if (string.IsNullOrEmpty(value) && rule.AllowEvaluatesTrueMapping() && ArrayUtilities.IsNotEmpty(mappings)) {
                ConstantInputMapping? evaluatesTrueMapping = mappings.FirstOrDefault() as ConstantInputMapping;
                if (evaluatesTrueMapping != null && evaluatesTrueMapping.InputDataName == RuleStep.EVALUATES_TRUE) {
                    if (evaluatesTrueMapping.Value is bool) {
                        return evaluatesTrueMapping.Value.ToString();
                    }
                    return "True";
                }
            }
            
            return value;
        }
        
        /// <summary>
        /// A flow qualifies only when it is registered with exactly one outcome having exactly one
        /// output, the shape GetConverterAnchorOutput reads. A blank id fails without a storage
        /// lookup.
        /// </summary>
        internal static bool IsValidConverterAnchorFlow(string flowId) {
            if (string.IsNullOrWhiteSpace(flowId)) {
                return false;
            }

            ElementRegistration reg = ConfigurationStorageService.GetInternal(new SystemUserContext(), flowId, false);
            return reg != null && reg.OutcomeData != null && reg.OutcomeData.Length == 1 &&
                   reg.OutcomeData[0].OutputData != null && reg.OutcomeData[0].OutputData.Length == 1;
        }

        /// <summary>
        /// The mapping records the flow id and copies the list flag, name and type name of the
        /// converter's output. When no output is found these stay false or null. The same
        /// description is also returned through anchorData.
        /// </summary>
        internal static RunConverterInputMapping CreateConverterAnchorMapping(string flowId, out DataDescription? anchorData) {
            anchorData = GetConverterAnchorOutput(flowId);
            return new RunConverterInputMapping {
                ConverterFlowId = flowId,
                InputDataIsList = anchorData?.IsList ?? false,
                InputDataName = anchorData?.Name,
                InputDataTypeName = anchorData?.Type.Name
            };
        }

        /// <summary>
        /// Returns null when no registration exists; otherwise returns the first output of the
        /// first outcome, the single output IsValidConverterAnchorFlow requires.
        /// </summary>
        public static DataDescription? GetConverterAnchorOutput(string flowId) {
            ElementRegistration reg = ConfigurationStorageService.GetInternal(new SystemUserContext(), flowId, false);
            if (reg == null) {
                return null;
            }
            return reg.OutcomeData[0].OutputData.FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the mapping is null, names no flow, or names a flow that isn't
        /// registered; otherwise returns the flow's declared inputs.
        /// </summary>
        internal static DataDescription[] GetConverterInputs(RunConverterInputMapping mapping) {
            if (mapping == null) {
                return null;
            }
            
            ElementRegistration reg = string.IsNullOrWhiteSpace(mapping.ConverterFlowId) ? null : 
                ConfigurationStorageService.GetInternal(new SystemUserContext(), mapping.ConverterFlowId, false);

            if (reg == null) {
                return null;
            }
            
            return reg.InputData;
        }

        /// <summary>
        /// Output description of a single bool named Result.
        /// </summary>
        public static DataDescription GetLogicalOutputDataDescription() {
            return new DataDescription(typeof(bool), "Result");
        }

        public static DataDescription[] GetSanitizedDataDescriptions(Rule rule) {
            return FlowUtilities.SanitizeDataDescriptions(rule.GetFlowInputs()).ToArray();
        }
        
        /// <summary>
        /// Converts the step's anchor value for the given state to its client form, then to display
        /// text, with defaultValue passed to the text utility. Any exception is logged and yields
        /// an empty string.
        /// </summary>
        public static string GetResolvedAnchorValue(RuleStep ruleStep, FlowStateData stateData, string defaultValue = "") {
            try {
                object clientValue = ContextProviderCheckAndChangeValueHelper.ChangeToClientValue(ruleStep.GetAnchorValue(stateData));
                return DisplayTextUtils.GetTextForValue(clientValue, defaultValue);
            }
            catch (Exception err) {
                RuleStep.log.Exception(err, "Error getting display value");
                return "";
            }
        }

        /// <summary>
        /// Action and data-return rules always yield one pair under singleOutputName, even when the
        /// result is null. For other rules, a null result yields no pairs and a rule whose single
        /// output can be extracted yields one pair. Otherwise a DataPair array is copied as is, and
        /// any other object becomes one pair per data member of its class.
        /// </summary>
        public static IEnumerable<DataPair> BuildDataPairsFromResult(Rule rule, object result, string singleOutputName) {
            List<DataPair> output = new List<DataPair>();

            if (rule.RuleType == RuleType.ActionRule || rule.RuleType == RuleType.DataReturnRule) {
                output.Add(new DataPair(singleOutputName, result));
                return output;
            }

            if (result == null) {
                return output;
            }

            if (rule.CanExtractSingleOutputValue()) {
                output.Add(new DataPair(singleOutputName, result));
                return output;
            }

            if (result is DataPair[]) {
                output.AddRange(result as DataPair[]);
            }
            else {
                Array.ForEach(result.GetType().GetDataMemberAccessorsForClass(),
                    d => output.Add(new DataPair(d.Name, d.GetValue(result))));
            }

            return output;
        }

        /// <summary>
        /// Action rules output a bool, and data-return rules output the override type with the
        /// rule's list flag. Single-extract rules take the type and list flag of the first
        /// multiple-output description, renamed to singleOutputName. Other rules copy each
        /// multiple-output description's type, name and list flag; a null array yields an empty
        /// list.
        /// </summary>
        public static IEnumerable<DataDescription> GetRuleOutputDataDescriptions(Rule rule, string singleOutputName) {

            List<DataDescription> dataDescriptionList = new List<DataDescription>();
            
            if (rule.RuleType == RuleType.ActionRule) {
                dataDescriptionList.Add(new DataDescription(typeof(bool), singleOutputName));
            }
            else if (rule.RuleType == RuleType.DataReturnRule) {
                dataDescriptionList.Add(new DataDescription(rule.OverrideOutputType, singleOutputName, rule.IsList, false, false));
            }
            else if (rule.CanExtractSingleOutputValue()) {
                DataDescription typeToExtractFrom = rule.MultipleOutputDataDescriptions?[0];
                dataDescriptionList.Add(new DataDescription(typeToExtractFrom.Type, singleOutputName, typeToExtractFrom.IsList, false, false));
            }
            else {
                foreach (DataDescription dd in rule.MultipleOutputDataDescriptions ?? new DataDescription[]{}) {
                    dataDescriptionList.Add(new DataDescription(dd.Type, dd.Name, dd.IsList, false, false));
                }
            }
            
            return dataDescriptionList;
        }
        
        /// <summary>
        /// Joins the validation engine's issues for the mapping with its flow-aware checks against
        /// dd, treating null results as empty. Each issue is then stamped with the step wrapper as
        /// its source, the given code, and dd's name as the reference property.
        /// </summary>
        internal static IEnumerable<ValidationIssue> GetMappingValidations(IInputMapping mapping, DataDescription dd, IFlowStepWrapper stepWrapper, ushort validationCode) {
            IEnumerable<ValidationIssue> issues = ValidationEngine.RunRulesOnObject(mapping) ?? new ValidationIssue[0];
            if (mapping is IFlowAwareMapping flowAwareMapping && dd != null) {
                issues = issues.Concat(flowAwareMapping.GetValidationIssues(stepWrapper, dd) ?? new ValidationIssue[0]);
            }
            
            foreach (ValidationIssue issue in issues) {
                issue.Source = stepWrapper;
                issue.ValidationCode = validationCode;
                issue.ReferenceProperty = dd.Name;
            }
            
            return issues;
        }
    }
}
