/*
 * Carries a rule table converted from DMN and writes it into a platform Rule. ConfigureRule lets
 * the base class set up the rule and aligns the header columns with its input data. It then
 * removes any step that TruthTableHelper.GetFirstRow returns and publishes every outcome field as
 * the rule's output data. Each RuleTableRow becomes a new row step: its cells, matched to headers
 * by position, get either a step created from the cell's verb or a raw expression step, and its
 * outputs are then set by field name. The row, cell and output classes below are the plain
 * containers that DmnConversion fills.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Properties;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.ProjectConversion
{
    [DataContract]
    public class ConvertedRuleTable : BaseConvertedRule
    {
        /// <summary>
        /// Copied onto the rule at the end of ConfigureRule. CanBeExported refuses any rule where
        /// this ends up true.
        /// </summary>
        public bool HasNoMatchOutcome { get; set; }
        
        [PropertyHidden]
        public override string RuleBehavior => typeof(Design.Flow.RuleTable.RuleTableBehavior).FullName;

        public override ElementType GetBasicElementType()
        {
            return ElementType.RuleTable;
        }

        public override void ConfigureRule(Rule rule)
        {
            base.ConfigureRule(rule);
            // The rule is not open for editing, so its columns do not follow the inputs just set: one
            // column for each input, as cells below are read by position.
            if (rule.UseInputDataAsHeaders)
                TorveNor.Design.Flow.Service.Edit.RuleTableHelper.SyncHeadersWithInputData(rule);
            
            // Removes whatever step GetFirstRow finds, so that step does not stay ahead of the
            // converted rows. A rule without one is left as it is.
            var beginStep = TruthTableHelper.GetFirstRow(rule);
            if (beginStep != null)
            {
                rule.RemoveStep(beginStep);
            }

            // Flattens the fields of every outcome into one list, in order. For example, outcomes
            // with fields A and with B, C give outputs A, B, C.
            var outputs = new List<FlowInputDataDescription>();
            foreach (var outputData in OutputData ?? new OutcomeDefinition[0])
            {
                foreach (var outcomeData in outputData.OutcomeData)
                {
                    outputs.Add(FlowInputDataDescription.Create(outcomeData));
                }
            }
            rule.MultipleOutputData = outputs.ToArray();

            // Rows are appended in array order, so the order of Rows becomes the table's row
            // order.
            for (int rowIndex = 0; rowIndex < Rows.Length; rowIndex++)
            {
                var row = Rows[rowIndex];
                // A row with fewer cells than headers is allowed, and its trailing columns get no
                // step. A row with more cells would have no header for the extra ones, so the
                // whole conversion stops.
                if (row.Cells.Length > rule.RuleTableHeaders.Length)
                {
                    throw new LoggedException(string.Format("The number of cells in a row with index {0} exceeds the number of rule table headers ({1})", rowIndex,
                        rule.RuleTableHeaders.Length));
                }
                
                var newStep = TorveNor.Design.Flow.Service.Edit.RuleTableHelper.AddRow(rule);

                for (var cellIndex = 0; cellIndex < row.Cells.Length; cellIndex++)
                {
                    var header = rule.RuleTableHeaders[cellIndex];
                    foreach (var ruleInCell in row.Cells[cellIndex].Rules)
                    {
                        // The verb chooses the kind of step. A null result sends the cell to the
                        // raw expression path below.
                        var subRule = RuleStepCreator.Create(rule.Id, rule.RuleTableHeaders[cellIndex].GetAnchorData(), FolderId, ruleInCell.Verb, false);
                        if (subRule != null)
                        {
                            var addedStep = TorveNor.Design.Flow.Service.Edit.RuleTableHelper.AddRuleInCell(rule, header.Id, newStep, subRule);

                            // Negation is applied to every created step, whichever value form
                            // follows.
                            addedStep.EvaluateWithNot = ruleInCell.IsNegative;

                            // Value forms are tried in order: multiple inputs, then a list value,
                            // then a single value. Only the first one present is set, and a cell
                            // with none of them sets no input.
                            if (ArrayUtilities.IsNotEmpty(ruleInCell.MultipleValues))
                            {
                                TruthTableHelper.SetStepInputs(addedStep, ruleInCell.MultipleValues);
                            }
                            else if (ArrayUtilities.IsNotEmpty(ruleInCell.ListValue))
                            {
                                TruthTableHelper.SetStepListValue(addedStep, ruleInCell.ListValue);
                            }
                            else if (ruleInCell.Value != null)
                            {
                                TruthTableHelper.SetStepInput(addedStep, ruleInCell.Value);
                            }
                        }
                        else
                        {   //It's just an expression. Stick it in as is and do a static evaluate
                            TorveNor.Design.Flow.Service.Edit.RuleTableHelper.AddRuleInCell(rule, header.Id, newStep, new InvokeExpressionRuleStep(ruleInCell.Verb));
                        }
                    }
                }

                // Output i is written by name to field i of the first outcome only, with the value
                // passed as a string.
                for (var outCellIndex = 0; outCellIndex < row.Outputs.Length; outCellIndex++)
                {
                    TruthTableHelper.SetOutputValueFromString(rule, newStep, OutputData[0].OutcomeData[outCellIndex].Name,
                        row.Outputs[outCellIndex].Value);
                }
            }
            
            rule.HasNoMatchOutcome = this.HasNoMatchOutcome;
        }

        /// <summary>
        /// Starts as an empty array, not null, so ConfigureRule and the Add-based appends in
        /// DmnConversion work on a fresh instance.
        /// </summary>
        public RuleTableRow[] Rows { get; set; } = new RuleTableRow[0];
    }

    public class RuleTableRow
    {
        /// <summary>
        /// Cells line up by position with the rule's headers, and Outputs with the first outcome's
        /// fields.
        /// </summary>
        public RuleTableCell[] Cells { get; set; } = new RuleTableCell[0];

        public RuleTableOutput[] Outputs { get; set; } = new RuleTableOutput[0];
    }

    public class RuleTableCell
    {
        /// <summary>
        /// Each entry becomes its own step in the same cell. DmnConversion leaves this empty for a
        /// blank entry or a "-" entry.
        /// </summary>
        public RuleInCell[] Rules { get; set; }
    }

    /// <summary>
    /// In ConfigureRule only one of MultipleValues, ListValue and Value takes effect, in that order
    /// of priority.
    /// </summary>
    public class RuleInCell
    {
        public string Verb { get; set; }
        public string Value { get; set; }
        public string[] ListValue { get; set; }
        public string[] MultipleValues{ get; set; }
        public bool IsNegative { get; set; }
    }

    public class RuleTableOutput
    {
        /// <summary>
        /// DmnConversion stores here the entry text after StringUtils.TrimOne with the double-quote
        /// character.
        /// </summary>
        public string Value { get; set; }
    }
}
