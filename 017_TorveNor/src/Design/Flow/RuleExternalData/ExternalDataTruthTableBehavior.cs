/*
 * Turns a rule into a truth table whose rows come from an external data set, and hands setup,
 * validation and execution to TruthTableExternalDataEngine. ExternalTruthTableHelper maps between
 * the rule's header steps and the data set's named columns. Each valid step's inputs become column
 * names through GetDataName, and the rule's output descriptions are placed after those step
 * columns. CreateRuleStructure walks every row of the data set and matches values to steps by
 * those names, so GetDataName, GetStepsRequiredFields and CreateRuleStructure must agree on naming
 * and column order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.RuleExternalData
{

    /// <summary>
    /// Per-step flags for skipping a step on null, empty or listed values, and for negating its
    /// result.
    /// </summary>
    public sealed class RuleStepEvaluateSettings
    {
        public bool SkipIfNull { get; init; }

        public bool SkipIfEmpty { get; init; }

        public string[] SkipIfValueMatch { get; init; }

        public bool EvaluateWithNot { get; init; }
    }
    
    /// <summary>
    /// Bundles one step with its execution data and negation flag.
    /// </summary>
    internal class ExecutionStepDataContext
    {
        public bool EvaluateWithNot { get; init; }

        public string RuleStepName { get; init; }

        public IExternalDataRuleStep Step { get; init; }

        public RuleStepExecutionData ExecutionData { get; init; }
    }

    /// <summary>
    /// This truth table allows data to be sourced from data location(s) such as an excel sheet, database, integrations, etc.
    /// </summary>
    public class ExternalDataTruthTableBehavior : DefaultTruthTableBehaviour, IDelegatedExecutionRuleBehavior, IDelegatedExecutionTruthTableBehavior, IExternalDataRuleBehavior
    {
        public const string NAME = "External Data Truth Table";
        #region Abstract Overridden

        /// <summary>
        /// Rows come from external data, so this behavior reports that it does not allow actions.
        /// </summary>
        public override bool CanAllowActions => false;

        /// <summary>
        /// Marks the rule as a truth table, then has the engine set up its data source.
        /// </summary>
        public override void OnBehaviorAssigned(Rule rule)
        {
            rule.IsTruthTable = true;
            TruthTableExternalDataEngine.SetupDataSource(rule);
        }

        /// <summary>
        /// Rule-level validation is handled entirely by the engine.
        /// </summary>
        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            return TruthTableExternalDataEngine.GetValidation(rule);
        }

        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        public override string Category
        {
            get { return DefaultTruthTableBehaviour.NAME; }
        }

        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override string GetDescription()
        {
            return "This allows users to source the rows of the table-like rule from data that is stored in a different location. The data can be populated from the database, an excel sheet, integrations, etc.";
        }

        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|form-rule.svg";
            }
        }

        #endregion
        #region IDelegatedExecutionRuleBehavior Members
        /// <summary>
        /// Single-result path: the engine runs the table and returns only its first result.
        /// </summary>
        public RuleEngine.RuleEngineOutput Execute(Rule rule, string ruleTrackingId, FlowStateData data)
        {
            return TruthTableExternalDataEngine.RunAndGetOnlyFirstResult(rule, ruleTrackingId, data);
        }

        #endregion

        /// <summary>
        /// True only for this exact type; any subclass reports false.
        /// </summary>
        public override bool CanCreateCompositeType => GetType() == typeof(ExternalDataTruthTableBehavior);

        #region IDelegatedExecutionTruthTableBehavior Members
        /// <summary>
        /// Multi-result path: returns every truth table result the engine produces for the rule.
        /// </summary>
        public TruthTableResult[] Execute(Rule rule, FlowStateData data, string ruleTrackingId)
        {
            return TruthTableExternalDataEngine.Run(rule, ruleTrackingId, data);
        }
        #endregion

        /// <summary>
        /// Drops anchor and value validation issues for each step and keeps all others, so steps in
        /// this table are not flagged for those two codes.
        /// </summary>
        public override ValidationIssue[] ProcessStepValidation(RuleStep step, ValidationIssue[] issues)
        {
            return issues
                .Where(issue => issue.ValidationCode != RuleStep.ANCHOR_VALIDATION_CODE 
                                && !(issue.ValidationCode == RuleStep.VALUE_VALIDATION_CODE))
                .ToArray();
        }
    }

    internal static class ExternalTruthTableHelper
    {
        /// <summary>
        /// Returns the zero-based position of the first column in the first row whose name equals
        /// dataValueName, or -1 when there are no rows or no match; e.g. first-row names A, B, C
        /// with "B" gives 1.
        /// </summary>
        internal static int GetColumnNumber(ExternalDataRuleDataSet externalData, string dataValueName)
        {
            var columnNumber = -1;
            // An empty data set has no header row to search.
            if (externalData.Data.Length <= 0)
                return columnNumber;
            var columnCount = 0;
            foreach (var (name, value) in externalData.Data[0].RowData)
            {
                if (string.Equals(name, dataValueName))
                {
                    columnNumber = columnCount;
                    break;
                }
                columnCount++;
            }

            return columnNumber;
        }

        /// <summary>
        /// Builds one edit-structure row per data row: a column for each header step, then one
        /// RESULT column per output description.
        /// </summary>
        internal static List<Design.Flow.Service.TruthTable.RuleEditStructureList> CreateRuleStructure(Rule externalTruthTable, List<RuleStep> headerSteps, ExternalDataRuleDataSet extDataSet = null)
        {
            // With no data set passed in, one is created from the rule itself.
            if (extDataSet == null)
                extDataSet = ExternalDataRuleDataSet.Create(externalTruthTable, false);
            var numRows = extDataSet.Data.Length;

            // Only the count of step fields is used below, to skip past step columns when looking
            // up outputs.
            var requiredFields = GetStepsRequiredFields(externalTruthTable).ToArray();

            var result = new List<Design.Flow.Service.TruthTable.RuleEditStructureList>();

            for (var rowNum = 0; rowNum < numRows; rowNum++)
            {
                var columnData = new List<Design.Flow.Service.TruthTable.RuleEditStructure>();
                foreach (var ruleStep in headerSteps)
                {
                    DataPair[] values = null;
                    // Steps with no inputs or no anchor keep null Values but still get a column,
                    // so every row has one entry per header step.
                    if (IsValidStep(ruleStep))
                    {
                        
                        values = ruleStep.InputData.Select(input =>
                        {
                            var step = ruleStep;
                            // Finds the row value whose name matches GetDataName for this step and
                            // input; a missing name yields null.
                            var value = extDataSet.Data[rowNum].RowData.FirstOrDefault(item => item.Name == GetDataName(step, input))?.OutputValue;
                            // Data references are resolved to their actual value before being
                            // stored in the pair.
                            if (value is AbstractDataReference reference)
                            {
                                value = reference.GetValue();
                            }

                            return new DataPair(input.Name, value);
                        }).ToArray();
                    }
                    
                    columnData.Add(new()
                    {
                        ColumnId = ruleStep.Id,
                        Values = values,
                    });
                }
                
                // output:
                for (int i = 0; i < externalTruthTable.MultipleOutputDataDescriptions.Length; i++)
                {
                    var outputData = externalTruthTable.MultipleOutputDataDescriptions[i];
                    // Outputs are searched only after the step field columns, so a step column
                    // sharing an output's name cannot be picked up.
                    var value = extDataSet.Data[rowNum].RowData.Skip(requiredFields.Length)
                        .FirstOrDefault(item => item.Name == outputData.Name)?.OutputValue;

                    columnData.Add(new()
                    {
                        ColumnId = "RESULT",
                        Values = new[]
                        {
                            new DataPair(outputData.Name, value)
                        },
                    });
                }
                
                result.Add(new()
                {
                    RowOrder = rowNum,
                    ColumnData = columnData.ToArray()
                });
            }
            return result;
        }

        /// <summary>
        /// Step input fields come first and output headers follow, the same order
        /// CreateRuleStructure assumes.
        /// </summary>
        internal static DataDescription[] GetRequiredFields(Rule rule)
        {
            List<DataDescription> dataDescriptions = new();

            dataDescriptions.AddRange(GetStepsRequiredFields(rule));
            dataDescriptions.AddRange(GetOutputHeaders(rule));

            return dataDescriptions.ToArray();
        }

        /// <summary>
        /// Only valid header steps contribute, each adding one field per input; with no header
        /// steps the result is empty.
        /// </summary>
        internal static IEnumerable<DataDescription> GetStepsRequiredFields(Rule rule)
        {
            var headerSteps = TorveNor.Design.Flow.Service.TruthTable.TruthTableHelper.GetTruthTableHeaderSteps(rule);
            if(headerSteps.Any())
            {
                return headerSteps.Where(IsValidStep)
                .SelectMany(GetStepRequiredFields);
            }
            return Array.Empty<DataDescription>();
        }

        /// <summary>
        /// A single-input step is named by its anchor-and-verb display text alone; with several
        /// inputs each name gets ".DisplayName" appended, e.g. inputs X and Y give "&lt;text&gt;.X"
        /// and "&lt;text&gt;.Y".
        /// </summary>
        internal static string GetDataName(RuleStep step, DataDescription stepInput)
        {
            var inputName = step.GetAnchorAndVerbDisplayInfo();

            if (step.InputData.Length != 1)
            {
                inputName += "." + stepInput.DisplayName;
            }

            return inputName;
        }

        internal static bool IsValidStep(RuleStep step)
        {
            // Valid means at least one input and a non-null anchor.
            return step.InputData is { Length: > 0 } && step.AnchorData != null;
        }

        internal static Log Logger = new Log("ExternalTruthTable");

        /// <summary>
        /// This sets Name and DisplayName on copies of the step's input descriptions, and it runs
        /// each time the lazy sequence is enumerated.
        /// </summary>
        private static IEnumerable<DataDescription> GetStepRequiredFields(RuleStep ruleStep)
        {
            return ruleStep.InputData.Select(input =>
            {
                var name = GetDataName(ruleStep, input);
                var cloneData = input.CloneData();
                cloneData.Name = name;
                cloneData.DisplayName = name;
                return cloneData;
            });
        }

        /// <summary>
        /// Output headers are copies named by each output's display name.
        /// </summary>
        private static IEnumerable<DataDescription> GetOutputHeaders(Rule rule)
        {
            return rule.MultipleOutputDataDescriptions.Select(d =>
            {
                var cloneData = d.CloneData();
                cloneData.Name = d.DisplayName;
                return cloneData;
            });
        }
    }
}
