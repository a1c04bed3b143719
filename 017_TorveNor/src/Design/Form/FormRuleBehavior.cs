/*
 * Behavior for form rules that show or hide components, enable or disable fields, or run custom
 * validation. It fixes rules as user-selectable logical rules, bars direct service calls, and
 * stops actions, sample sets and rule-type changes.
 */
using TorveNor.Design.Flow;

namespace TorveNor.Design.Form
{
    public class FormRuleBehavior : DefaultRuleBehavior
    {
        public override bool AllowDirectServiceCall
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override bool CanChangeRuleType
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Form Rule [Validation/Visibility]";
            }
        }

        public override string BaseEntityName
        {
            get
            {
                return "Form Rule";
            }
        }

        public override string Category
        {
            get
            {
                // Category returns the NAME constant, not a literal string.
                return NAME;
            }
        }

        public override bool CanAllowActions
        {
            get
            {
                return false;
            }
        }

        public override bool CanLoadSampleSet
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Runs when the behavior is attached to a rule. It turns off actions and forces the
        /// logical rule type before the base handler runs, so the base logic already sees those
        /// values. This matches CanAllowActions and CanChangeRuleType both returning false.
        /// </summary>
        public override void OnBehaviorAssigned(Rule r)
        {
            r.AllowActions = false;
            r.RuleType = RuleType.LogicalRule;
            base.OnBehaviorAssigned(r);
        }

        public override string CreateGalleryImage
        {
            get
            {
                // Same pipe-separated icon reference format as the form validation flow behavior.
                return "behavior icons|form-rule.svg";
            }
        }

        public override string GetDescription()
        {
            return "This rule is used on Lumora forms to hide/show components, disable/enable fields, or to provide custom validations."
                + "This rule will only evaluate true or false.";
        }
    }
}
