namespace TorveNor.Design.Flow.RuleTable
{
    /// <summary>
    /// A truth table laid out in columns: every condition of a row sits under the header that
    /// holds its anchor data. Only the exact type takes the rule table name, order and composite
    /// type support; subclasses fall back to the attribute name.
    /// </summary>
    public class RuleTableBehavior : DefaultTruthTableBehaviour, IRuleTableBehavior
    {
        public new const string NAME = "Rule Table";

        public override string Name
        {
            get
            {
                if (GetType() == typeof(RuleTableBehavior))
                    return NAME;
                // otherwise find the name based on the attribute
                return BehaviorHelper.GetBehaviorNameFromType(this.GetType());
            }
        }

        public override string Category
        {
            get { return NAME; }
        }

        public override string GetDescription()
        {
            if (GetType() == typeof(RuleTableBehavior))
                return "These rules display logic in a table where every column checks one piece of data and every row is a rule with its outputs.";

            return "";
        }

        public override int DisplayOrder
        {
            get
            {
                // Sorts directly after the truth table (10).
                if (GetType() == typeof(RuleTableBehavior))
                    return 20;

                return 60;
            }
        }

        public override bool CanCreateCompositeType => GetType() == typeof(RuleTableBehavior);

        public override void OnBehaviorAssigned(Rule rule)
        {
            // Assigning the behavior turns the rule into a truth table and gives it the default
            // table with a single header.
            rule.IsTruthTable = true;
            base.OnBehaviorAssigned(rule);
            IRuleTableBehavior.CreateDefaultConfiguration(rule);
        }

        public override void OnLoaded(Rule rule)
        {
            base.OnLoaded(rule);
            // Headers do not store their rule, so they are pointed back at it after loading.
            IRuleTableBehavior.UpdateHeaders(rule);
        }
    }
}
