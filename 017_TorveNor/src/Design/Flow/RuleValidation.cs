/*
 * Collects design-time validation issues for a rule. Validate adds issues in order: date checks,
 * the rule behavior's own checks, engine rules per step, sample data checks, truth-table default
 * output mappings, composite-type output names, and output mappings. It returns them all as one
 * array. The output mapping pass looks up each defined output's mapping on the data override step
 * for every outcome path the rule shows. For each mapping it reports either a fatal
 * invalid-mapping issue or, for bool outputs, a type-mismatch warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow {
    internal static class RuleValidation {

        /// <returns>
        /// An empty array in the case no validation issues were found. Otherwise, the problems are returned in an
        /// array.
        /// </returns>
        internal static ValidationIssue[] RunBehaviorValidation(this Rule rule) {
            // A rule with no behavior, or a behavior that returns null, gives an empty array, so
            // callers can add the result directly.
            return rule.GetRuleBehavior()?.RunRuleValidation(rule) ?? new ValidationIssue[0];
        }

        /// <summary>
        /// Passing false for validateSteps skips only the per-step engine rules; the rule-level,
        /// sample, truth-table, name and output checks still run.
        /// </summary>
        internal static ValidationIssue[] Validate(Rule rule, bool validateSteps = true) {

            List<ValidationIssue> issuesList = new List<ValidationIssue>();
            issuesList.AddRange(rule.ValidateDates() ?? new ValidationIssue[0]);
            issuesList.AddRange(rule.RunBehaviorValidation() ?? new ValidationIssue[0]);
            
            if (validateSteps) {
                foreach (RuleStep ruleStep in rule.Steps) {
                    ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(ruleStep) ?? new ValidationIssue[0];
                    issuesList.AddRange(issues);
                }
            }
            
            // Sample data is checked only when the default sample provider exists and describes at
            // least one item. A null provider or null array makes the length comparison false.
            DataDescription[]? sampleDataDescriptions = rule.GetDefaultSampleSetProvider()?.GetDataDescriptions();
            
            if (sampleDataDescriptions?.Length > 0) {
                issuesList.AddRange(SamplingDataHelper.Validate(rule.GetRootStep(), rule.InputData, sampleDataDescriptions, rule.SyncSamplePolicy));
            }

            // For truth tables with a no-match outcome, each default output mapping is checked
            // against its description with code 4. Outputs that have no mapping are skipped.
            if (rule.IsTruthTable && rule.HasNoMatchOutcome) {
                rule.GetDefaultOutputs().ToList().ForEach(output => {
                    if (output.Item2 != null) {
                        IEnumerable<ValidationIssue> truthTableIssues = RuleUtilities.GetMappingValidations(output.Item2, output.Item1, new FlowStepWrapper(rule.GetDataOverrideStep()), 4);
                        issuesList.AddRange(truthTableIssues);
                    }
                });
            }
            
            // The rule's Source registration is used when set; otherwise the code falls back to
            // GetElementRegistration.
            ElementRegistration reg = rule.Source ?? rule.GetElementRegistration();
            // Name checks apply to unregistered rules, to those with no recorded version and to
            // those created in version 6.9 or later, so rules created earlier keep names that
            // were accepted then.
            bool shouldValidateNames = reg == null || string.IsNullOrEmpty(reg.CreatedInVersion) || new Version(reg.CreatedInVersion) >= new Version("6.9");
            if (rule.CompileCompositeType && shouldValidateNames) {
                // Create output data descriptions may have been expressive to the UI designer but do not have backing
                // fields and will break the composite type. These properties are not present in compiled flows where the
                // issue would occur
                IEnumerable<ValidationIssue> invalidNameIssues = (rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
                    .ToList().Where((prop) => {
                        return !string.IsNullOrEmpty(StringUtils.ValidateDataTypeName(prop.Name));
                    }).Select((prop) => {
                        return new ValidationIssue(rule.GetRootStep(),
                            $"Output Data name '{prop.Name}' can not be used in Composite Type",
                            StringUtils.ValidateDataTypeName(prop.Name)) {
                            IsBreakingIssue = true
                        };
                    });
                // ToArray runs the deferred query here, so the name check runs once per output
                // instead of twice.
                issuesList.AddRange(invalidNameIssues.ToArray());
            }
            
            issuesList.AddRange(GetOutputMappingIssues(rule));
            return issuesList.ToArray();
        }
        
        /// <summary>
        /// Runs only for multi-outcome rules that have defined outputs. For each non-null output,
        /// the mapping name comes from the output-data mask for the path and table kind. The True
        /// path is always checked, the False path only when the else branch shows, and the
        /// MissingData path only when the rule has a missing-output path.
        /// </summary>
        private static ValidationIssue[] GetOutputMappingIssues(Rule rule) {
            List<ValidationIssue> issuesList = new List<ValidationIssue>();
            
            if (rule.IsMultiOutcomes && !rule.DefinedOutputDataDescriptions.IsEmpty()) {
                foreach (DataDescription outputData in rule.DefinedOutputDataDescriptions) {
                    if (outputData != null) {
                        string mappingOutputName = string.Format(Rule.GetOutputDataMask(RuleOutputPath.True, rule.IsTruthTable), outputData.Name);
                        // A null mapping array on the override step is treated as empty before the
                        // lookup.
                        IInputMapping trueMapping = FlowUtilities.GetMappingForInput(rule.GetDataOverrideStep().InputMapping ?? new IInputMapping[0], mappingOutputName);
                        issuesList.AddRange(GetOutputDataMappingIssues(rule, outputData, trueMapping));

                        if (rule.CanShowElse) {
                            string elseMappingOutputName = string.Format(Rule.GetOutputDataMask(RuleOutputPath.False, rule.IsTruthTable), outputData.Name);
                            IInputMapping elseMapping = FlowUtilities.GetMappingForInput(rule.GetDataOverrideStep().InputMapping ?? new IInputMapping[0], elseMappingOutputName);
                            issuesList.AddRange(GetOutputDataMappingIssues(rule, outputData, elseMapping));
                        }

                        if (rule.HasMissingOutput) {
                            string missingMappingOutputName = string.Format(Rule.GetOutputDataMask(RuleOutputPath.MissingData, rule.IsTruthTable), outputData.Name);
                            IInputMapping missingDataMapping = FlowUtilities.GetMappingForInput(rule.GetDataOverrideStep().InputMapping ?? new IInputMapping[0], missingMappingOutputName);
                            issuesList.AddRange(GetOutputDataMappingIssues(rule, outputData, missingDataMapping));
                        }
                    }
                }
            }
            return issuesList.ToArray();
        }

        /// <summary>
        /// A flow-aware mapping that reports any issues of its own produces one fatal issue with
        /// code 4 and returns at once, so no type warning is added. Otherwise, for a bool output, a
        /// select-value mapping whose resolved type differs from the output type yields a code 4
        /// warning. So does a converter with a single-output outcome of a different type. Other
        /// mappings, including null, and non-bool outputs add nothing.
        /// </summary>
        private static ValidationIssue[] GetOutputDataMappingIssues(Rule rule, DataDescription output, IInputMapping mapping) {
            
            List<ValidationIssue> issuesList = new List<ValidationIssue>();
            
            if (mapping is IFlowAwareMapping flowAwareMapping) {
                ValidationIssue[] mappingIssues = flowAwareMapping.GetValidationIssues(new FlowStepWrapper(rule.GetDataOverrideStep()), output);
                if (mappingIssues != null && mappingIssues.Length > 0) {
                    issuesList.Add(new ValidationIssue(output, $"Output data '{mapping.InputDataName}' has invalid mapping", string.Empty, BreakLevel.Fatal){ ValidationCode = 4 });
                    return issuesList.ToArray();
                }
            }

            if (output != null && output.Type.GetNativeType().Equals(typeof(bool))) {
                bool showWarning = false;
                SelectValueInputMapping? treeMapping = mapping as SelectValueInputMapping;
                if (treeMapping != null) {
                    DataDescription mappingDescription = treeMapping.GetDataDescription(rule.GetDataOverrideStep().GetRuleStepInputs());
                    // An unresolved description does not warn; only a known type that differs
                    // does.
                    if (mappingDescription != null && !Equals(mappingDescription.Type, output.Type)) {
                        showWarning = true;
                    }
                }
                else {
                    RunConverterInputMapping? converterMapping = mapping as RunConverterInputMapping;
                    if (converterMapping != null) {
                        ElementRegistration flowReg = ElementRegistrationUtils.Fetch(converterMapping.ConverterFlowId ?? string.Empty, false, false);
                        if (flowReg is {OutcomeData: { }}) {
                            // Outcomes with no outputs or several outputs are ignored. A
                            // single-output outcome with a matching type does not cancel a warning
                            // raised by another single-output outcome whose type differs.
                            if (flowReg.OutcomeData.Any(od => od.OutputData is { Length: 1 } && !Equals(od.OutputData[0].Type, output.Type))) {
                                showWarning = true;
                            }
                        }
                    }
                }
                if (showWarning) {
                    issuesList.Add(new ValidationIssue(output, $"Invalid mapping '{mapping.InputDataName}'", $"Expecting data of type [{output.Type.GetSimpleTypeName()}]", BreakLevel.Warning){ ValidationCode = 4 });
                }
            }
            
            return issuesList.ToArray();
        }
    }
}
