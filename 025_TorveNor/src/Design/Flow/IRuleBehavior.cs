/*
 * Defines a pluggable behavior that a Rule consults for its sentence text, input declarations,
 * toolbox steps, validation, and debug and run screens. It also decides which designer options and
 * outputs users may change.
 */
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IRuleBehavior
    {
        string Name { get; }
        string GetUserMessage(Rule r);
        
        bool IsUserSettable { get; }
        
        bool ShowTestingOptions { get; }
        bool ShowEnabledCapabilities { get; }
        string RewriteSubject(Rule r, string subject);
        string RewriteVerb(Rule r, string verb);
        /// <summary>
        /// Receives the step, its anchor data, its input mappings and the current predicate text,
        /// and returns predicate text to use in place of the current text.
        /// </summary>
        string RewritePredicate(Rule r, IRuleStep step, DataDescription anchorData, IInputMapping[] mappings, string predicate);

		/// <summary>
		/// Input declarations are processed at three scopes: a tree path, one step and the whole
		/// rule. Each method returns an array of the same type it receives.
		/// </summary>
		DataDescription[] ProcessTreeInputDeclaration(Rule r, string path, DataDescription[] inputs);
		DataDescription[] ProcessStepInputDeclaration(RuleStep step, DataDescription[] inputs);
		DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData);

		FlowStepToolboxInformation[] ProcessSteps(Rule r, DataDescription anchorData, string[] nodes, FlowStepToolboxInformation[] steps);
		ValidationIssue[] RunRuleValidation( Rule rule );
		void ProcessInputValues(Rule r, FlowStateData data);
		string OverrideDebugUIClassName { get; }
        string OverrideRunUIClassName { get; }
		bool AllowUserToEditRuleInputs( Rule r );
		void OnBehaviorAssigned(Rule r);
		bool CanChangeBehavior { get; }
		bool ShowOrder { get; }
		bool CanChangeRuleType { get; }
		bool CanChangeOutputData { get; }
        bool AllowDirectServiceCall { get; }
        string GetUnitTestFolderId(Rule r);
        RuleDesignerFeature[] VisibleDesignerFeatures { get; }
		bool CanChangeOutputVisibility { get; }
		RuleOutputVisibility OutputVisibility { get; }
		string CreateGalleryImage { get; }
		string CreateGalleryColor { get; }
	}
}
