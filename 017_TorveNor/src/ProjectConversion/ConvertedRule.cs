/*
 * Turns an imported statement rule into design steps on a Rule. After the base settings are
 * copied, ProcessData builds a tree of Any and All group steps under the rule's root step, with
 * one verb step per group statement. SetStatementDataValue fills each verb step's extra inputs,
 * and ConvertActionData turns the action list into run-flow actions on the root step. Anchor names
 * and input-data paths must resolve against the rule's InputData, or the conversion throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    [DataContract]
    public class ConvertedRule : BaseConvertedRule
    {
        /// <summary>
        /// Logs the warnings for statement values whose names match no input of the rule step.
        /// </summary>
        private static readonly Log Log = new Log(typeof(RuleCreator));

        private const string STATEMENTS_CATEGORY = "Statements";

        /// <summary>
        /// The read rule anchor statements, multiple of these indicate a group, inside a group they indicate an 'and' clause
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY, STATEMENTS_CATEGORY }, "Statements", 0)]
        public ConvertedRuleStatement[] Statements { get; set; }

        /// <summary>
        /// How the anchor statements are treated, either group1 ['and'] group2 ['and'] group3... or group1 ['or'] group2 ['or'] group3...
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY, STATEMENTS_CATEGORY }, "Group Type", 1)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public GroupType StatementsGroupsType { get; set; }

        /// <summary>
        /// The actions to take depending on if the statement is true
        /// </summary>
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Actions", 9)]
        [DataMember]
        public ConvertedRuleAction[] Actions { get; set; }

        /// <summary>
        /// The information needed to create an image for the statement rule
        /// </summary>
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Base64 Image", 10)]
        [DataMember] 
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Has no DataMember, so it is computed on read and not serialized. It returns null when
        /// ImageData is null or empty.
        /// </summary>
        public string Base64Image
        {
            get
            {
                if (ImageData != null && ImageData.Length > 0)
                {
                    return Convert.ToBase64String(ImageData);
                }
                return null;
            }
        }

        public override void ConfigureRule(Rule myRule)
        {
            base.ConfigureRule(myRule);
            // Adds the statement groups, verb steps and actions to myRule once the base call has
            // set its inputs.
            ProcessData(myRule, this);
        }

        /// <summary>
        /// Example: with StatementsGroupsType Or, statement A (GroupType Or, two group statements)
        /// and statement B (one group statement), the tree is root &gt; Any &gt; [All(A) &gt; Any
        /// &gt; (All &gt; verb, All &gt; verb)], [All(B) &gt; verb]. With the And type and neither
        /// statement Or, every verb step sits directly under the root.
        /// </summary>
        private static void ProcessData(Rule myRule, ConvertedRule ruleData)
        {
            var rootStep = myRule.GetRootStep();

            bool isOrGroupType = false;
            // In Or mode the statements are alternatives, so an Any group is inserted under the
            // root and becomes the parent of every statement's group.
            if (ruleData.StatementsGroupsType == GroupType.Or)
            {
                isOrGroupType = true;
                var orGroupStep = new RuleStep(new AnyGroupStep() {});
                orGroupStep.ParentGroupId = rootStep.Id;
                myRule.AddStep(orGroupStep);
                rootStep = orGroupStep;
            }

            // These are captured before the loop because rootStep is reassigned inside it, and
            // each statement must start from this fixed parent.
            string anchorGroupId = rootStep.Id;
            var anchorHolderParent = rootStep;

            // A null Statements array yields no verb steps, so the rule keeps only the groups
            // created above.
            foreach (ConvertedRuleStatement statement in ruleData.Statements ?? new ConvertedRuleStatement[0])
            {
                // In Or mode each statement gets its own All group, so that all of its group
                // statements must hold together.
                if (isOrGroupType)
                {
                    var andGroupStep = new RuleStep(new AllGroupStep() {});
                    andGroupStep.ParentGroupId = anchorGroupId;
                    myRule.AddStep(andGroupStep);
                    rootStep = andGroupStep;
                }
                else
                {
                    // This reset runs for every statement because an Or statement's inner loop
                    // moves rootStep down to its last All group.
                    rootStep = anchorHolderParent;
                }

                RuleStep thisAnchorTargetParent = null;

                // An Or statement gets an Any group, and each of its group statements is wrapped
                // in a separate All group below it, which makes them alternatives.
                if (statement.GroupType == GroupType.Or)
                {
                    var orGroupStep = new RuleStep(new AnyGroupStep() {});
                    orGroupStep.ParentGroupId = rootStep.Id;
                    myRule.AddStep(orGroupStep);
                    thisAnchorTargetParent = orGroupStep;
                }
                else
                {
                    thisAnchorTargetParent = null;
                }

                foreach (var eachStatementData in statement.GroupStatements)
                {
                    if (thisAnchorTargetParent != null)
                    {
                        var andGroupStep = new RuleStep(new AllGroupStep() {});
                        andGroupStep.ParentGroupId = thisAnchorTargetParent.Id;
                        myRule.AddStep(andGroupStep);
                        rootStep = andGroupStep;
                    }

                    // The anchor is looked up by name among the rule's read inputs and cloned, so
                    // the verb step holds its own copy. An unknown name stops the whole conversion
                    // with an exception.
                    DataDescription anchorData = (myRule.InputData.GetDataDescription(eachStatementData.AnchorName, DataDescriptionType.Read, true)
                          ?? throw new Exception("Anchor Data is not found by name: " + eachStatementData.AnchorName)).CloneData();

                    // Builds the comparison body for the statement's verb from the anchor data.
                    // Its InputData lists the extra values the verb compares against.
                    var ruleVerbStepBody = RuleStepCreator.Create(ruleData.RuleId, anchorData, ruleData.FolderId, eachStatementData.Verb, true);
                    var ruleVerbStep = new RuleStep(ruleVerbStepBody);
                    ruleVerbStep.ParentGroupId = rootStep.Id;
                    ruleVerbStep.AnchorData = anchorData;
                    // Carries the statement's negation flag onto the step.
                    ruleVerbStep.EvaluateWithNot = eachStatementData.RuleVerbNot;

                    myRule.AddStep(ruleVerbStep);
                    // Binds the step's anchor to the rule input at the anchor's name, once the
                    // step has been added to the rule.
                    ruleVerbStep.SetMappingByPath(eachStatementData.AnchorName);

                    DataDescription additionalInputData = null;
                    // Only a body with exactly one extra input gets a default target. With zero or
                    // several inputs, values must be matched by name below.
                    if (ruleVerbStepBody.InputData != null && ruleVerbStepBody.InputData.Length == 1)
                    {
                        additionalInputData = ruleVerbStepBody.InputData[0];
                    }

                    // Value takes precedence. Values is read only when Value is null, and a
                    // null-input mapping is added only when neither gives a value.
                    if (eachStatementData.Value != null)
                    {
                        //it is just a single value to compare against
                        SetStatementDataValue(eachStatementData.Value, ruleVerbStep, additionalInputData, myRule.InputData);
                    }
                    else if (eachStatementData.Values.IsNotEmpty())
                    {
                        foreach (var statementValue in eachStatementData.Values)
                        {
                            // Entries with no name are skipped silently. A name that finds no body
                            // input by exact, case-sensitive match is logged and skipped, and the
                            // conversion continues.
                            if (!string.IsNullOrEmpty(statementValue.ValueName))
                            {
                                var matchingStepInput = ruleVerbStepBody.InputData.FirstOrDefault(d => d.Name == statementValue.ValueName);
                                if (matchingStepInput != null)
                                {
                                    SetStatementDataValue(statementValue, ruleVerbStep, matchingStepInput, myRule.InputData);
                                }
                                else
                                {
                                    Log.Warn("Statement Value is provided with name '" + statementValue.ValueName + "', but Rule step has no corresponding input value");
                                }
                            }
                        }
                    }
                    else if (additionalInputData != null)
                    {
                        // Skipped when the step has no single extra input, since
                        // additionalInputData is then null.
                        ruleVerbStep.AddInputMapping(new NullInputMapping()
                        {
                            InputDataName = additionalInputData.Name
                        });
                    }
                }
            }

            // Actions are split by OnTrue into positive and negative lists. With no actions, the
            // root step's action lists are left as they were.
            if (ruleData.Actions != null && ruleData.Actions.Length > 0)
            {
                var onTrue = new List<IRuleAction>();
                var onFalse = new List<IRuleAction>();

                foreach (ConvertedRuleAction eachAction in ruleData.Actions)
                {
                    if (eachAction.OnTrue)
                        onTrue.Add(ConvertActionData(eachAction));
                    else
                        onFalse.Add(ConvertActionData(eachAction));
                }

                // Uses the rule's actual root step rather than the Or group that rootStep may
                // point to, so the actions sit at the top of the step tree.
                var actionHolderRuleStep = myRule.GetRootStep();
               
                actionHolderRuleStep.PositiveActions = onTrue.ToArray();
                actionHolderRuleStep.NegativeActions = onFalse.ToArray();
            }
        }

        /// <summary>
        /// Adds one input mapping to the verb step for stepInputData. InputData values select
        /// another rule input by path. Constant values are converted from strings to the input's
        /// native type, as a single value or as a list, which must match stepInputData.IsList.
        /// Other value types, and constants with neither ValueData nor ListValueData, add nothing.
        /// </summary>
        private static void SetStatementDataValue(ConvertedStatementDataValue statementValue, RuleStep stepWrapper, DataDescription stepInputData, DataDescription[] ruleInputData)
        {
            var valueType = statementValue.ValueType;
            switch (valueType)
            {

                case DataValueType.InputData:
                    {
                        // The path must name an existing readable rule input; otherwise a
                        // BusinessRuleException ends the conversion.
                        if (ruleInputData.GetDataDescription(statementValue.ValueData!, DataDescriptionType.Read, true) == null)
                        {
                            throw new BusinessRuleException("Rule step expects another data to be selected as input. No data found by path: " + statementValue.ValueData);
                        }

                        stepWrapper.AddInputMapping(
                            new SelectValueInputMapping(stepInputData.Name, statementValue.ValueData, stepWrapper));
                        break;
                    }
                case DataValueType.Constant:
                    {
                        // A non-empty ValueData wins over ListValueData and needs a non-list
                        // input, or the conversion throws.
                        if (!string.IsNullOrEmpty(statementValue.ValueData))
                        {
                            if (stepInputData.IsList)
                            {
                                throw new BusinessRuleException("A list of values expected by rule step on input. Please, use ListValueData to specify it");
                            }
                            var value = RuleImportUtils.ConvertFromString(statementValue.ValueData!, stepInputData.GetNativeType(), true);
                            stepWrapper.AddInputMapping(
                                new ConstantInputMapping(stepInputData)
                                {
                                    Value = value
                                }, 
                                false);
                        }
                        else if (statementValue.ListValueData.IsNotEmpty())
                        {
                            // ListValueData is used only when ValueData is empty, and it needs a
                            // list input. It is converted as a list against the input's native
                            // type.
                            if (!stepInputData.IsList)
                            {
                                throw new BusinessRuleException("A single value expected by rule step on input. Please, use ValueData to specify it");
                            }
                            var value = RuleImportUtils.ConvertFromStringList(statementValue.ListValueData, stepInputData.GetNativeType());
                            stepWrapper.AddInputMapping(
                                new ConstantInputMapping(stepInputData)
                                {
                                    Value = value
                                }, 
                                false);
                        }

                        break;
                    }
            }


        }

        /// <summary>
        /// Builds an action that runs the flow with id FlowId and maps each flow input to its
        /// parameter. Constants are converted from ValueData to the type found by
        /// ParameterTypeName. InputData entries select the rule data at path ValueData. Inputs of
        /// any other value type are dropped.
        /// </summary>
        private static IRuleAction ConvertActionData(ConvertedRuleAction eachAction)
        {
            var actionData = new RunFlowRuleAction(eachAction.FlowId);
            if (eachAction.FlowInputs != null)
            {
                foreach (var actionInputData in eachAction.FlowInputs)
                {
                    if (actionInputData.ValueType == DataValueType.Constant)
                    {
                        actionData.AddInputMapping(new ConstantInputMapping(actionInputData.ParameterName, actionInputData.ParameterTypeName, false,
                            RuleImportUtils.ConvertFromString(actionInputData.ValueData!,
                                TypeUtilities.FindTypeByFullName(actionInputData.ParameterTypeName, true), true), true, false));
                    }
                    else if (actionInputData.ValueType == DataValueType.InputData)
                    {
                        actionData.AddInputMapping(new SelectValueInputMapping(new DataDescription(
                            TypeUtilities.FindTypeByFullName(actionInputData.ParameterTypeName, true),
                            actionInputData.ValueData), actionInputData.ParameterName));
                    }
                }
            }

            return actionData;
        }
    }
}
