/*
 * Rule step for string equality. It supports two paths: Run compares one anchor value with
 * "value", and Evaluate filters the rows of an external truth-table data set. Evaluate finds the
 * column titled "<anchor display name> Equals". For each row it applies the skip settings,
 * compares the cell with the anchor, optionally inverts the outcome, and keeps the rows that pass.
 * Results are cached per rule id and anchor value. GetExpression turns the constant "value" into
 * DMN expression text.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using static TorveNor.Design.Flow.RuleExternalData.ExternalTruthTableHelper;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Equals", typeof(string), new string[] { "Text Rules" })]
    public class StringEqualsRuleStep : AbstractStringStep, IExternalDataRuleStep, IExpressionProvider
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Equals";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText == true)
            {
                return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);
            }

            return base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            string stepValue = data.GetData<string>("value");
            string anchorValue = data.GetData<string>(this.ANCHOR_DATA_NAME);
            // Case handling follows CaseInsensitive, with the anchor passed first.
            return this.steps.EqualsStringCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }

        public ExternalDataRuleDataSet Evaluate(ExternalDataRuleDataSet externalData, RuleStepExecutionData executionData, RuleStepEvaluateSettings evaluateSettings)
        {
            // The below caches the results of each step. The purpose is to speed up shared rules.
            if (!externalData.CachedRuleResults.TryGetValue(executionData.RuleId, out object cachedRuleResults))
            {
                // The first Evaluate for a rule creates its per-anchor cache and stores it before
                // any lookups.
                cachedRuleResults = new SyncDictionary<string, ExternalDataRuleDataSet>();
                externalData.CachedRuleResults[executionData.RuleId] = cachedRuleResults;
            }

            SyncDictionary<string, ExternalDataRuleDataSet> cachedRuleResultDetails = cachedRuleResults as SyncDictionary<string, ExternalDataRuleDataSet>;
            string anchorValue = executionData.GetData<string>(this.ANCHOR_DATA_NAME);
            // A null anchor is cached under the text "null". A repeated anchor for the same rule
            // returns the earlier filtered set without scanning the rows again.
            if (cachedRuleResultDetails.TryGetValue(anchorValue ?? "null", out ExternalDataRuleDataSet cachedResult))
            {
                return cachedResult;
            }

            // GetVerbInfo(null) gives "Equals"; for an anchor shown as "Status", the column name
            // is "Status Equals".
            string stepName = string.Join(" ", new string[] { this.AnchorData.DisplayName, this.GetVerbInfo(null) }).Trim();
            int columnNumber = ExternalTruthTableHelper.GetColumnNumber(externalData, stepName);

            // There should always be a column so if we don't have one then just assume we're not in a loaded project
            if (columnNumber == -1)
            {
                // The input set is returned unfiltered and is not cached, so a later call looks
                // the column up again.
                return externalData;
            }

            List<ExternalDataRuleExecutionData> results = new List<ExternalDataRuleExecutionData>();
            Rule rule = executionData.Rule;
            if (rule == null)
            {
                // The rule is loaded by id when the execution data does not carry one, because the
                // debug events below need its step.
                rule = RuleEngine.LoadRuleByID(executionData.RuleId, true, true);
            }

            if (RuleEngine.IsDebugging)
            {
                RuleEngine.SendRuleStepExecutingEvent(executionData.RuleId, executionData.RuleTrackingId, rule.GetStepById(executionData.RuleStepId), executionData.AllData);
            }

            // Computed once outside the loop so that an empty or missing skip list does no per-row
            // work.
            bool hasSkipIfMatch = ArrayUtilities.IsNotEmpty(evaluateSettings.SkipIfValueMatch);
            foreach (ExternalDataRuleExecutionData record in externalData.Data)
            {
                string compareValue = record.RowData[columnNumber]?.OutputValue?.ToString();
                // A skipped row counts as passed. With SkipIfNull, a row whose cell or output
                // value is null passes without being compared.
                bool evalPassed = evaluateSettings.SkipIfNull && compareValue == null;
                // SkipIfEmpty also passes cells that are empty or only whitespace, for example "
                // ".
                if (!evalPassed && evaluateSettings.SkipIfEmpty && string.IsNullOrWhiteSpace(compareValue))
                {
                    evalPassed = true;
                }

                if (!evalPassed && hasSkipIfMatch && compareValue != null)
                {
                    foreach (string value in evaluateSettings.SkipIfValueMatch)
                    {
                        // Skip values are matched exactly and case-sensitively whatever
                        // CaseInsensitive says; the length check comes first and only lets
                        // equal-length strings through to Equals.
                        if (value.Length == compareValue.Length && value.Equals(compareValue))
                        {
                            evalPassed = true; 
                            break;
                        }
                    }
                }

                if (!evalPassed)
                {
                    // Here the cell value comes first and the anchor second.
                    evalPassed = this.steps.EqualsStringCaseSensitive(compareValue, anchorValue, this.CaseInsensitive);
                }

                // The inversion also applies to skipped rows. With EvaluateWithNot, a row passed
                // by SkipIfNull becomes false and is dropped.
                evalPassed = evaluateSettings.EvaluateWithNot ? !evalPassed : evalPassed;
                
                if (evalPassed)
                {
                    results.Add(record);
                }

                if (RuleEngine.IsDebugging)
                {
                    // One executed event is sent per row with that row's id and outcome, so a
                    // debugger sees every record, not only the kept ones.
                    RuleEngine.SendRuleStepExecutedEvent(executionData.RuleId, executionData.RuleTrackingId, rule.GetStepById(executionData.RuleStepId), executionData.AllData, evalPassed, true, record.Id, null);
                }
            }

            ExternalDataRuleDataSet result = new ExternalDataRuleDataSet
            {
                Data = results.ToArray(),
            };
            // Only the Data array is set. That set is stored under the same key used for the
            // lookup above.
            cachedRuleResultDetails[anchorValue ?? "null"] = result;
            return result;
        }

        public string GetExpression(RuleStep step)
        {
            // A missing DMN text becomes an empty string, so the result is never null.
            return (DmnConversion.GetDmnExpressionText(Design.Flow.Service.TruthTable.TruthTableHelper.GetRuleStepConstantValue(step, "value")) ?? "").Trim();
        }

        public int ExecutionPriority => 0;
    }
}
