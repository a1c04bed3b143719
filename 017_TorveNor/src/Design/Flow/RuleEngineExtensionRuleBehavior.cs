/*
 * Defines a rule behavior for rules that are used as verbs inside other rules. Validation keeps
 * every base issue and adds one when the rule has no input. Actions and sample-set loading are
 * reported as unavailable, and assigning the behavior turns the rule's actions off before the base
 * assignment runs.
 */
#nullable disable

using System.Linq;

namespace TorveNor.Design.Flow
{
    public class RuleEngineExtensionRuleBehavior : DefaultRuleBehavior
    {
        public const string NAME = "Rule Extension [Statement Rule]";
        public override string Name => NAME;
        public override string Category => "Rule Extension";
        public override bool IsUserSettable => true;
        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            var validationResults = base.RunRuleValidation(rule).ToList();

            // An empty Input adds exactly one issue on top of whatever the base validation
            // returned.
            if (rule.Input.Count() == 0)
            {
                validationResults.Add(new ValidationIssue("Rule must have at least one input"));
            }

            return validationResults.ToArray();
        }
        public override string GetUserMessage(Rule r)
        {
            return $"Rule Extension flows appear as verbs in the rule designer. The input data determines the type for which this verb will be available.";
        }
        public override bool CanAllowActions => false;
        public override bool CanLoadSampleSet => false;
        public override void OnBehaviorAssigned(Rule r)
        {
            // Cleared before delegating, so the rule agrees with CanAllowActions being false.
            r.AllowActions = false;
            base.OnBehaviorAssigned(r);
        }
        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|rule-engine-extension.svg";
            }
        }

        public override string GetDescription()
        {
            return "This allows you to create a custom rule verb that can be embedded in another Rule using the statement rule designer.";
        }
    }
}
