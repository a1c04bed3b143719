/*
 * Moves rule tables between the platform and DMN in both directions. For import, UploadDmnXml
 * reads an uploaded file, hands its text to the conversion service, and then opens the single
 * resulting rule or the target folder. ConvertToDefinitions turns each parsed decision into a
 * ConvertedRuleTable whose inputs, outputs and rows follow the decision table's columns by
 * position. For export, CanBeExported tests whether a rule table uses only shapes that the DMN
 * export can express. ConvertToDmnModel builds a one-decision model through GetDecisionTable,
 * which writes each cell's expression and each output constant as DMN text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ProjectConversion.DMN;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ProjectConversion
{
    public class DmnConversion
    {
        internal static void UploadDmnXml(FileData file, string folderId)
        {
            try
            {
                // The cast requires the upload to be a FileDataWithReferencePath, stored on disk.
                // Any other FileData kind throws InvalidCastException, which the catch below wraps
                // like every other failure.
                var filePathFile = (FileDataWithReferencePath) file;
                if (!File.Exists(filePathFile.FilePath))
                {
                    throw new InvalidOperationException("File does not exist after upload");
                }

                var dmnXml = File.ReadAllText(filePathFile.FilePath);
                var rules = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(), folderId, dmnXml);
                // One imported table opens straight in the designer. Zero or several tables leave
                // the user at the folder.
                if (rules.Length == 1)
                {
                    NavigateCurrentSession.OpenRuleDesigner(rules[0], null);
                }
                else
                {
                    NavigateCurrentSession.NavigateToFolder(folderId, null);
                }
            }
            catch (Exception e)
            {
                // Every failure, from the file checks or from the import, surfaces as a single
                // BusinessRuleException that keeps the cause as its inner exception.
                throw new BusinessRuleException("Error uploading DMN XML", e);
            }
        }

        internal static ConvertedRuleTable[] ConvertToDefinitions(TorveNor.ProjectConversion.DMN.DmnModel model, string folderId)
        {
            var definitions = new List<ConvertedRuleTable>();

            foreach (TorveNor.ProjectConversion.DMN.Decision decision in model.Decisions)
            {
                var definition = new ConvertedRuleTable { FolderId = folderId };
                // Falls back to the decision's Id when Name is blank.
                definition.RuleName = !String.IsNullOrWhiteSpace(decision.Name) ? decision.Name : decision.Id;

                var outputData = new List<DataDefinition>();

                // Each table input becomes one input data item, in column order. Its name is the
                // input expression's text or else its Id, and its DMN typeRef is mapped to a .NET
                // type name.
                foreach (var input in decision.DecisionTable.Inputs)
                {
                    var inputExpression = input.InputExpression;

                    var name = !String.IsNullOrWhiteSpace(inputExpression.Text) ? inputExpression.Text : inputExpression.Id;
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        throw new Exception("Input Name must be specified");
                    }

                    // The position in InputData must equal the column index, because the rows
                    // below look up each cell's type by that same index.
                    definition.InputData = definition.InputData.Add(new DataDefinition(name, DmnParser.ConvertTypeRefToType(inputExpression.TypeRef).FullName));
                }

                foreach (var input in decision.DecisionTable.Outputs)
                {
                    // Naming prefers Label, then Name, then Id. An output labelled Score with name
                    // s1 becomes Score.
                    var name = !String.IsNullOrWhiteSpace(input.Label) ? input.Label : (!String.IsNullOrWhiteSpace(input.Name) ? input.Name : input.Id);
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        throw new Exception("Output Name must be specified");
                    }

                    outputData.Add(new DataDefinition(name, DmnParser.ConvertTypeRefToType(input.TypeRef).FullName));
                }

                foreach (var rule in decision.DecisionTable.Rules)
                {
                    var ruleTableRow = new RuleTableRow();
                    
                    // Entry i is parsed against the type of input i. For example, the second entry
                    // uses the type of definition.InputData[1].
                    for (var index = 0; index < rule.InputEntries.Count; index++)
                    {
                        var columnInputType = definition.InputData[index].FullTypeName;
                        var expression = rule.InputEntries[index];
                        
                        var inputRules = new RuleInCell[0];
                        // A blank entry or the DMN "-" entry gives a cell with no rules, so no
                        // condition is added for that column.
                        if (!string.IsNullOrWhiteSpace(expression.Text) && expression.Text != "-")
                        {
                            inputRules = new []{ SfeelParser.ParseExpression(expression.Text, columnInputType)};
                        }
                        
                        // A cell is added even for a skipped entry, so later cells keep their
                        // column positions.
                        ruleTableRow.Cells = ruleTableRow.Cells.Add(new RuleTableCell{ Rules = inputRules });
                    }

                    // Outputs keep the entry order, which ConfigureRule later maps by position
                    // onto the single outcome built below.
                    foreach (var output in rule.OutputEntries)
                    {
                        ruleTableRow.Outputs = ruleTableRow.Outputs.Add(new RuleTableOutput
                        {
                            Value = StringUtils.TrimOne(output.Text, '"')
                        });
                    }

                    definition.Rows = definition.Rows.Add(ruleTableRow);
                }

                // All outputs go into one OutcomeDefinition, the only one that ConfigureRule reads
                // when it sets row outputs.
                definition.OutputData = new[] { new OutcomeDefinition { OutcomeData = outputData.ToArray() } };
                definitions.Add(definition);
            }

            return definitions.ToArray();
        }

        /// <summary>
        /// Formats a value as DMN literal text. Null gives an empty string, a string gets double
        /// quotes, a string array becomes a comma-separated list of quoted items, and anything else
        /// uses ToString. So new[]{"a","b"} gives "a", "b", and 42 gives 42.
        /// </summary>
        internal static string GetDmnExpressionText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var valueType = value.GetType();
            // Comparing full names limits this branch to exactly string[]. Casting it to
            // IEnumerable<object> works because arrays of reference types are covariant.
            if (valueType.FullName == typeof(string[]).FullName)
            {
                var array = ((IEnumerable<object>) value).Cast<object>().Select(x => "\"" + x + "\"").ToArray();
                return string.Join(", ", array);
            }
            if (valueType.FullName == typeof(string).FullName)
            {
                return "\"" + value + "\"";
            }
            return value.ToString();
        }

        /// <summary>
        /// Passes a rule only when it is a rule table without a no-match outcome and every cell
        /// holds at most one step, whose mappings, if any, are all constants. Every header must
        /// also be bound through Select Value, and every cell step must wrap an
        /// IExpressionProvider. It returns false at the first check that fails.
        /// </summary>
        public static bool CanBeExported(Rule rule)
        {
            if (!rule.IsRuleTable())
            {
                return false;
            }

            if (rule.HasNoMatchOutcome)
            {
                return false;
            }

            var rows = TruthTableHelper.GetRows(rule);
            foreach (RuleStep step in rows)
            {
                var subSteps = rule.GetStepsByParentId(step.Id, RuleStepType.Step);
                var headers = rule.RuleTableHeaders;
                foreach (var header in headers)
                {
                    // A cell step belongs to a column when its Id starts with that header's Id.
                    // GetDecisionTable matches steps to columns the same way.
                    var headerSteps = subSteps.Where(s => s.Id.StartsWith(header.Id));
                    if (headerSteps.Count() > 1)
                    {   //Multiple Rules inside cell - not supported when converting
                        return false;
                    }

                    var subStep = headerSteps.FirstOrDefault();
                    // A cell with no step, or with a step that has no input mapping, passes this
                    // check.
                    if (subStep?.InputMapping != null)
                    {
                        if (subStep.InputMapping.Any(h => !(h is ConstantInputMapping)))
                        {   //We only support converting constants for now
                            return false;
                        }
                    }
                }
            }

            if (rule.RuleTableHeaders.Any(h => !(h.AnchorDataMapping is SelectValueInputMapping)))
            {   //Headers must come from Select Value
                return false;
            }

            foreach (var step in rows)
            {
                if (rule.GetStepsByParentId(step.Id, RuleStepType.Step).Any(s => !(s.WrappedStep is IExpressionProvider)))
                {   //Only Steps that have Expressions are supported
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the rule in DMN shape. It makes one input per header, named after the header's
        /// first input data item, one output per rule output, and one DMN rule per row whose
        /// entries line up with those inputs and outputs. The hit policy is always RULE ORDER.
        /// </summary>
        private static DecisionTable GetDecisionTable(Rule rule)
        {
            var dtable = new DecisionTable
            {
                HitPolicy = "RULE ORDER",
                Inputs = new List<DecisionTableInput>(),
                Outputs = new List<DecisionTableOutput>(),
                Rules = new List<DecisionRule>()
            };

            foreach (var header in rule.RuleTableHeaders)
            {
                // Only the first input data item of each header is described. Its type is looked
                // up by name and translated into a DMN typeRef.
                var inputType = TypeUtilities.FindTypeByFullName(header.InputData[0].Type.Name, true);
                dtable.Inputs.Add(new DecisionTableInput
                {
                    Label = header.InputData[0].Name,
                    InputExpression = new Expression {Text = header.InputData[0].Name, TypeRef = DmnParser.ConvertTypeToTypeRef(inputType)}
                });
            }

            foreach (var output in rule.MultipleOutputData)
            {
                var outputType = TypeUtilities.FindTypeByFullName(output.Type.Name, true);
                // Name and Label both carry the output name. The GetOutputConstantValue lookup
                // below finds values by Name.
                dtable.Outputs.Add(new DecisionTableOutput {Label = output.Name, Name = output.Name, TypeRef = DmnParser.ConvertTypeToTypeRef(outputType)});
            }

            var rows = TruthTableHelper.GetRows(rule);
            // rowIndex must stay in step with the order of GetRows, because output values are
            // fetched by row index, not by row step.
            int rowIndex = 0;
            foreach (RuleStep row in rows)
            {
                var ruleRow = new DecisionRule
                {
                    InputEntries = new List<Expression>(),
                    OutputEntries = new List<Expression>()
                };
                var subSteps = rule.GetStepsByParentId(row.Id, RuleStepType.Step);
                var headers = rule.RuleTableHeaders;
                foreach (var header in headers)
                {
                    var headerSteps = subSteps.Where(s => s.Id.StartsWith(header.Id));
                    // Only the first matching step is read. CanBeExported rejects cells that hold
                    // more than one.
                    var subStep = headerSteps.FirstOrDefault();

                    var am = subStep?.WrappedStep as IExpressionProvider;
                    if (am != null)
                    {
                        ruleRow.InputEntries.Add(new Expression {Text = am.GetExpression(subStep)});
                    }
                    else
                    {
                        // A cell without an expression step still gets an empty entry, so entry
                        // positions keep matching the inputs.
                        ruleRow.InputEntries.Add(new Expression { Text = string.Empty });
                    }
                }

                foreach (var output in dtable.Outputs)
                {
                    var value = TruthTableHelper.GetOutputConstantValue(rule, rowIndex, output.Name);
                    ruleRow.OutputEntries.Add(new Expression { Text = GetDmnExpressionText(value) });
                }

                dtable.Rules.Add(ruleRow);
                rowIndex++;
            }

            return dtable;
        }

        /// <summary>
        /// Wraps the rule in a model with one decision named after the rule. No InputData entries
        /// are produced, and CanBeExported is not called here.
        /// </summary>
        public static DmnModel ConvertToDmnModel(Rule rule)
        {
            var model = new DmnModel {Decisions = new List<Decision>()};

            //NOTE: An individual table can also be wired into a larger Decision Logic Graph
            var decision = new Decision
            {
                Name = rule.Name,
                DecisionTable = GetDecisionTable(rule)
            };

            model.Decisions.Add(decision);

            return model;
        }
    }
}
