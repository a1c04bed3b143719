using System.Linq;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Builds the editing context of one truth table row: a "Conditions" section with the editor
    /// of each cell of the row, and a "Result" section with the row's output overrides. With
    /// startWithMapping the result section comes first.
    /// </summary>
    public class TruthTableRowEditHelper
    {
        private readonly Rule rule;
        private readonly RuleStep row;
        private readonly string contextId;

        public TruthTableRowEditHelper(Rule rule, RuleStep row, string contextId)
        {
            this.rule = rule;
            this.row = row;
            this.contextId = contextId;
        }

        public IContextProvider CreateContext(bool startWithMapping)
        {
            CompositeContextProvider conditions = new CompositeContextProvider();
            foreach (RuleStep cell in (rule.Steps ?? new RuleStep[0]).Where(s => s.ParentGroupId == row.Id && s.StepType == RuleStepType.Step))
            {
                conditions.AddProvider(string.IsNullOrEmpty(cell.Name) ? cell.Id : cell.Name, new RuleStepContextProvider(rule, cell));
            }
            IContextProvider result = new RuleResultContextProvider(rule, row);

            CompositeContextProvider context = new CompositeContextProvider();
            if (startWithMapping)
            {
                context.AddProvider("Result", result);
                context.AddProvider("Conditions", conditions);
            }
            else
            {
                context.AddProvider("Conditions", conditions);
                context.AddProvider("Result", result);
            }
            context.ContextID = contextId + "|ROW";
            return context;
        }
    }
}
