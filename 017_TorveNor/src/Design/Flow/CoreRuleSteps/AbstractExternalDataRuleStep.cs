using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// A custom rule step that will be used to execute rules with extenral data.
    /// Extend this and mark it with a RuleStep attribute to begin. 
    /// </summary>
    public abstract class AbstractExternalDataRuleStep : AbstractRuleStep, TorveNor.Design.Flow.IExternalDataRuleStep
    {
        public AbstractExternalDataRuleStep()
            : base()
        {

        }

        /// <summary>
        /// The priority of the execution, lower number means it will execute first relative to other rule steps.
        /// </summary>
        public int ExecutionPriority
        {
            get
            {
                // Always int.MaxValue, so with lower numbers running first these steps run after
                // any step with a smaller priority.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// The evaluate method is called multiple times to cycle through the collection of objects that are presented to the step.
        /// This collection is determined by the previous steps in the chain, when we are encountering a new "subset" of data, this method will be called multiple times
        /// for each piece fo data in that specific subset.
        /// </summary>
        /// <param name="externalData"></param>
        /// <param name="executionData"></param>
        /// <param name="evaluateSettings"></param>
        /// <returns></returns>
        public ExternalDataRuleDataSet Evaluate(ExternalDataRuleDataSet externalData, RuleStepExecutionData executionData,  RuleStepEvaluateSettings evaluateSettings)
        {
            // An empty set is returned unchanged, which also keeps the Data[0] column lookup below
            // from indexing an empty array.
            if (externalData.Data.Length == 0)
                return externalData;

            string inputMappingName = string.Empty;
            DataDescription[] dataNames = this.InputData;
            // Steps with more than one input can't be fed from a single column, so the data passes
            // through unfiltered.
            if (dataNames != null && dataNames.Length > 1)
            {
                return externalData;
            }

            // Reached with a null InputData only if the check above let it through; with zero
            // inputs no mapping name is set and no per-row value is injected.
            if (dataNames != null && dataNames.Length == 1)
            {
                inputMappingName = dataNames[0].Name;
            }

            // The column is matched by the anchor's display name plus the lowercased verb, e.g.
            // "Start Date is specified".
            string columnName = string.Concat(AnchorData.DisplayName, " ", this.GetVerbInfo(new IInputMapping[0]).ToLower()).Trim();
            int columnNameIndex = - 1;
            for (int i = 0; i < externalData.Data[0].RowData.Length; i++)
            {
                if (string.Equals(externalData.Data[0].RowData[i].Name, columnName))
                {
                    columnNameIndex = i;
                    break;
                }
            }
            // When no column matches, the data is returned unfiltered instead of being evaluated.
            if (columnNameIndex < 0)
            {
                return externalData;
            }

            Rule rule = executionData.Rule;
            if (rule == null)
            {
                // Falls back to loading the rule by id when execution data carries none; the
                // result may still be null, which the truth-table check below allows for.
                rule = RuleEngine.LoadRuleByID(executionData.RuleId, true, true, false);
            }
            List<ExternalDataRuleExecutionData> ret = new();
            bool hasSkipIfValueMatch = ArrayUtilities.IsNotEmpty(evaluateSettings.SkipIfValueMatch);
            for (int i = 0; i < externalData.Data.Length; i++)
            {
                bool skipped = false;
                // Each row's column value replaces the previous row's under the input name, so Run
                // sees one row at a time.
                if (!string.IsNullOrEmpty(inputMappingName))
                {
                    executionData.Data.Remove(inputMappingName);
                    object val = externalData.Data[i].RowData[columnNameIndex].OutputValue;
                    executionData.Data.Add(inputMappingName, val);
                    if (evaluateSettings.SkipIfNull && val == null)
                    {
                        skipped = true;
                    }
                    // Only string values count as empty; whitespace-only strings are treated as
                    // empty too.
                    if (!skipped && evaluateSettings.SkipIfEmpty
                        && val != null && val is string && string.IsNullOrWhiteSpace((val as string)))
                    {
                        skipped = true;
                    }
                    if (!skipped && hasSkipIfValueMatch
                        && val != null)
                    {
                        string valueString = val.ToString();
                        foreach (string skipIfValueMatch in evaluateSettings.SkipIfValueMatch)
                        {
                            // The length check is a cheap filter before the ordinal,
                            // case-sensitive Equals.
                            if (skipIfValueMatch.Length == valueString.Length
                                && skipIfValueMatch.Equals(valueString))
                            {
                                skipped = true;
                                break;
                            }
                        }
                    }
                }

                if (RuleEngine.IsDebugging)
                {
                    RuleEngine.SendRuleStepExecutingEvent(executionData.RuleId, executionData.RuleTrackingId, rule.GetStepById(executionData.RuleStepId), executionData.AllData);
                }

                if (!skipped)
                {
                    // A skipped row never calls Run and stays marked skipped; otherwise the row is
                    // kept when Run returns true.
                    skipped = this.Run(executionData);
                }
                object evaluatesTrueObj = null;
                // In a truth table whose EVALUATES_TRUE flag is false, the outcome is flipped so
                // rows that fail the step are the ones kept.
                if (rule != null && rule.IsTruthTable
                    && executionData.Data.TryGetValue(RuleStep.EVALUATES_TRUE, out evaluatesTrueObj)
                    && evaluatesTrueObj is bool && !(bool)evaluatesTrueObj)
                {
                    skipped = !skipped;
                }
                // A NOT step flips the outcome again, after any truth-table flip.
                skipped = evaluateSettings.EvaluateWithNot ? !skipped : skipped;

                if (RuleEngine.IsDebugging)
                {
                    RuleEngine.SendRuleStepExecutedEvent(executionData.RuleId, executionData.RuleTrackingId, rule.GetStepById(executionData.RuleStepId), executionData.AllData, skipped, true, externalData.Data[i].Id, null);
                }

                // Despite the name, a true value here means the row is kept in the returned set.
                if (skipped)
                {
                    ret.Add(externalData.Data[i]);
                }
            }

            ExternalDataRuleDataSet retVal = new ExternalDataRuleDataSet()
            {
                Data = ret.ToArray()
            };
            return retVal;
        }

    }
}
