/*
 * Behaviors used when a rule, truth table, rule table, matrix rule, flow, form or simple flow is
 * built from a design pattern. Each one blocks users from picking or changing the behavior and
 * takes inputs or outputs from the DeclaredInterface that
 * DesignerExtraDataUtils.GetDeclaredInterface returns for the component. Rule-type behaviors pass
 * through DesignPatternUtils to merge the interface with the component's own definitions. The flow
 * behaviors use the interface data directly.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Rule behavior that locks input and output editing and takes its declared inputs and outputs
    /// from the applied interface.
    /// </summary>
    public class DefinedRuleBehavior
        : DefaultRuleBehavior
        , IAppliedDesignPatternBehavior
    {
        public override bool AllowUserToEditRuleInputs(Rule r)
        {
            return false;
        }
        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;

        public override bool CanChangeOutputData => false;


        public override DataDescription[] GetDeclaredInputs(Rule rule, DataDescription[] definedInputs)
        {
            // Looks up the interface for this rule and lets DesignPatternUtils combine it with the
            // rule's own defined inputs.
            return DesignPatternUtils.GetDeclaredInputs(DesignerExtraDataUtils.GetDeclaredInterface(rule), definedInputs);
        }

        public override OutcomeScenarioData[] GetDeclaredOutputs(Rule r, OutcomeScenarioData[] definedOutputs)
        {
            return DesignPatternUtils.GetDeclaredOutputs(DesignerExtraDataUtils.GetDeclaredInterface(r), definedOutputs);
        }
    }

    /// <summary>
    /// Truth table counterpart of DefinedRuleBehavior, with the same locks and the same lookups
    /// through the declared interface.
    /// </summary>
    public class DefinedTruthTableBehavior
        : DefaultTruthTableBehaviour
        , IAppliedDesignPatternBehavior
    {

        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;

        public override bool CanChangeOutputData => false;
        public override bool AllowUserToEditRuleInputs(Rule r)
        {
            return false;
        }

        public override DataDescription[] GetDeclaredInputs(Rule rule, DataDescription[] definedInputs)
        {
            return DesignPatternUtils.GetDeclaredInputs(DesignerExtraDataUtils.GetDeclaredInterface(rule), definedInputs);
        }

        public override OutcomeScenarioData[] GetDeclaredOutputs(Rule r, OutcomeScenarioData[] definedOutputs)
        {
            return DesignPatternUtils.GetDeclaredOutputs(DesignerExtraDataUtils.GetDeclaredInterface(r), definedOutputs);
        }
    }

    /// <summary>
    /// Rule table counterpart, with the same locks and the same interface-driven inputs and
    /// outputs.
    /// </summary>
    public class DefinedRuleTableBehavior
        : RuleTableBehavior
        , IAppliedDesignPatternBehavior
    {

        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;

        public override bool CanChangeOutputData => false;
        public override bool AllowUserToEditRuleInputs(Rule r)
        {
            return false;
        }

        public override DataDescription[] GetDeclaredInputs(Rule rule, DataDescription[] definedInputs)
        {
            return DesignPatternUtils.GetDeclaredInputs(DesignerExtraDataUtils.GetDeclaredInterface(rule), definedInputs);
        }

        public override OutcomeScenarioData[] GetDeclaredOutputs(Rule r, OutcomeScenarioData[] definedOutputs)
        {
            return DesignPatternUtils.GetDeclaredOutputs(DesignerExtraDataUtils.GetDeclaredInterface(r), definedOutputs);
        }
    }

    /// <summary>
    /// Matrix rule behavior. It locks inputs but still allows the matrix rule type to change, and
    /// it leaves output data editing to the base behavior.
    /// </summary>
    public class DefinedMatrixRuleBehavior
        : DefaultMatrixRuleBehavior
        , IAppliedDesignPatternBehavior
    {
        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;
        public override bool AllowUserToEditRuleInputs(MatrixRule matrix)
        {
            return false;
        }
        public override bool AllowUserToChangeOutputType(MatrixRule rule)
        {
            var declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(rule);
            if(declaredInterface != null)
            {
                // The output type may change only when the interface declares no outputs. Without
                // any interface the base behavior decides.
                return declaredInterface.OutputData.IsEmpty();
            }
            else
            {
                return base.AllowUserToChangeOutputType(rule);
            }
        }
        public override bool AllowUserToChangeMatrixRuleType(MatrixRule matrix)
        {
            return true;
        }

        public override DataDescription[] GetDeclaredInputs(MatrixRule matrixRule, DataDescription[] definedInputs)
        {
            return DesignPatternUtils.GetDeclaredInputs(DesignerExtraDataUtils.GetDeclaredInterface(matrixRule), definedInputs);
        }

        public override OutcomeScenarioData[] GetDeclaredOutputs(MatrixRule r, OutcomeScenarioData[] definedOutputs)
        {
            return DesignPatternUtils.GetDeclaredOutputs(DesignerExtraDataUtils.GetDeclaredInterface(r), definedOutputs);
        }
    }

    public class DefinedFlowBehavior : DefaultFlowBehavior, IAppliedDesignPatternBehavior
    {
        /// <summary>
        /// Name of the single outcome that both DefinedFlowBehavior and DefinedSimpleFlowBehavior
        /// produce by default.
        /// </summary>
        internal static string OUTCOME_NAME = "Done";

        public override bool ShowFlowInputs => false;
        public override bool ConstrainFlowOutputs => true;
        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;

        public override DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
        {
            var declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(f);
            if (declaredInterface != null)
            {
                // When an interface is found, its inputs replace the flow's defined inputs
                // entirely. definedInputs is used only when there is no interface.
                return declaredInterface.InputData
                    ?? definedInputs; // wouldn't expect InputData to actually be null, but safety check regardless
            }
            return definedInputs;
        }

        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
            var declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(f);
            // With no interface the outcome gets an empty data list, so the default is one "Done"
            // outcome with no outputs.
            var declaredOutputData = declaredInterface?.OutputData
                ?? new DataDescription[0]; // wouldn't expect OutputData to actually be null, but safety check regardless
            return new OutcomeScenarioData[]{
                new OutcomeScenarioData(OUTCOME_NAME, declaredOutputData)
            };

        }

        public override string GetDescription()
        {
            return null;
        }
    }

    public class DefinedFormBehavior
        : ComponentData.DefaultFormBehavior
        , IAppliedDesignPatternBehavior
    {
        /// <summary>
        /// Forms under a design pattern cannot define their own input data; their declared inputs
        /// come from the interface.
        /// </summary>
        public override bool CanDefineInputData(FormSurface formSurface)
        {
            return false;
        }
        public override bool IsUserSettable => false;

        public override ValidationIssue[] RunFormValidation(FormSurface surface, bool includeComponentValidations = true)
        {
            string message = "Forms are not constrained to the Outputs of the Design Pattern. All Data captured will be available in the Flow.";
            // The warning is appended on every run, after all base issues, whatever the surface
            // contains, and it is attached to the InputDataDefinitions property.
            return new List<ValidationIssue>(base.RunFormValidation(surface, includeComponentValidations))
            {
                new ValidationIssue(surface, message, "", BreakLevel.Warning, nameof(FormSurface.InputDataDefinitions))
            }
            .ToArray();
        }

        public override DataDescription[] GetDeclaredInputs(FormSurface surface, DataDescription[] definedInputs)
        {
            return DesignPatternUtils.GetDeclaredInputs(DesignerExtraDataUtils.GetDeclaredInterface(surface), definedInputs);
        }
    }

    /// <summary>
    /// Same constraints as DefinedFlowBehavior, built on SimpleFlow. Flow inputs are hidden,
    /// outputs are constrained, and the behavior is fixed.
    /// </summary>
    public class DefinedSimpleFlowBehavior
        : SimpleFlow
        , IAppliedDesignPatternBehavior
    {
        public override bool ShowFlowInputs => false;

        public override bool IsUserSettable => false;

        public override bool CanChangeBehavior => false;
        public override bool ConstrainFlowOutputs => true;

        public override OutcomeScenarioData[] GetDefaultOutputs(Flow flow)
        {
            DeclaredInterface declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(flow);
            // Always returns exactly one "Done" outcome, carrying the interface outputs or an
            // empty list when no interface is found.
            return new OutcomeScenarioData[]
            {
                new OutcomeScenarioData(
                    DefinedFlowBehavior.OUTCOME_NAME,
                    declaredInterface?.OutputData ?? new DataDescription[0])
            };
        }

        public override DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
        {
            var declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(f);
            if (declaredInterface != null)
            {
                // The interface inputs take precedence, and the flow's defined inputs are used
                // only when no interface is found.
                return declaredInterface.InputData
                    ?? definedInputs; // wouldn't expect InputData to actually be null, but safety check regardless
            }
            return definedInputs;
        }
    }
}
