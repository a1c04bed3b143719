/*
 * Design pattern behavior for rules: its hooks rewrite how a rule reads (subject, verb,
 * predicate), filter or extend input declarations, steps and validation issues, react to store,
 * load and behavior assignment, and switch designer features and outputs on or off through flags.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Interface for Design Pattern Behavior instances tied to Rule types.
    /// </summary>
    public interface IRuleBehavior : IDesignerBehavior<Rule>, IDesignerBehavior, IDeclaredDataBehavior<Rule>, IAllowDesignPatternBehavior
    {
        string GetUserMessage(Rule r);
        bool ShowTestingOptions { get; }
        bool ShowEnabledCapabilities { get; }

        /// <summary>
        /// Each Rewrite method receives the current text and returns a string; RewritePredicate
        /// also gets the step, its anchor data and the input mappings.
        /// </summary>
        string RewriteSubject(Rule r, string subject);
        string RewriteVerb(Rule r, string verb);
        string RewritePredicate(Rule r, IRuleStep step, DataDescription anchorData, IInputMapping[] mappings, string predicate);

        /// <summary>
        /// These Process methods take an array of inputs, issues or steps and return an array of
        /// the same type, so a behavior can filter, add to or replace it.
        /// </summary>
        DataDescription[] ProcessTreeInputDeclaration(Rule r, string path, DataDescription[] inputs);
        DataDescription[] ProcessStepInputDeclaration(RuleStep step, DataDescription[] inputs);
        ValidationIssue[] ProcessStepValidation(RuleStep step, ValidationIssue[] issues);
        FlowStepToolboxInformation[] ProcessSteps(Rule r, DataDescription anchorData, string[] nodes, FlowStepToolboxInformation[] steps);
        ValidationIssue[] RunRuleValidation(Rule rule);
        void ProcessInputValues(Rule r, FlowStateData data);

        string OverrideDebugUIClassName { get; }
        string OverrideRunUIClassName { get; }

        bool AllowUserToEditRuleInputs(Rule r);
        void OnRuleStore(Rule f);
        void OnLoaded(Rule rule);

        bool CanChangeBehavior { get; }
        bool ShowOrder { get; }
        bool CanChangeOutputData { get; }
        bool AllowActionsToOutputData { get; }
        bool AllowDirectServiceCall { get; }

        string GetUnitTestFolderId(Rule r);

        RuleDesignerFeature[] VisibleDesignerFeatures { get; }
        bool CanCreateCompositeType { get; }
        /// <summary>
        /// RuleOutputVisibility is a flags enum, so paths can be combined, for example TrueOnly (1)
        /// | MissingData (4) = 5.
        /// </summary>
        RuleOutputVisibility OutputVisibility { get; }
        bool ShowElse { get; }
        bool ShowMissing { get; }
        EvaluateMissing EvaluteMissingPolicy { get; }
        bool CanAllowActions { get; }
        bool CanLoadSampleSet { get; }

        void OnBehaviorAssigned(Rule r);

        DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData);

        bool CanChangeOutputVisibility { get; }

        bool CanChangeRuleType { get; }

        string CreateGalleryColor { get; }

        string CreateGalleryImage { get; }

        bool IsUserSettable { get; }

        string Name { get; }
    }
}
