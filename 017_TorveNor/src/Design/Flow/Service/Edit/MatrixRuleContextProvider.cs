/*
 * Context provider for a matrix rule that marks the rule as changed after each value change,
 * whether the change is in this provider or in a provider it owns, and that can start with one
 * owned provider.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal.Commands;
namespace TorveNor.Design.Flow.Service.Edit
{
	public class MatrixRuleContextProvider : BlenderContextProvider
	{
        MatrixRule rule;
        public MatrixRuleContextProvider(MatrixRule rule, IContextProvider provider = null)
        {
            this.rule = rule;

            // A null provider is skipped, so the provider then starts with none added.
            if (provider != null)
                this.AddProvider(provider);
        }

		public override void ValueChanged(IContextProviderCommand command)
		{
			base.ValueChanged(command);
			this.rule.SetChanged();
		}

		public override void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
		{
			base.OwnedContextValueChanged(contextProvider, command);
			this.rule.SetChanged();
		}
    }
}
