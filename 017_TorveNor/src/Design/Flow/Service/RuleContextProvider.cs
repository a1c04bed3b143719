/*
 * A context provider tied to one rule, which marks that rule as changed. It does this after base
 * handling of any value change, whether raised on itself or on a provider it owns. An optional
 * provider passed in is added as a child.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal.Commands;

namespace TorveNor.Design.Flow.Service
{
    public class RuleContextProvider : BlenderContextProvider
    {
        protected readonly Rule fxl;

        public RuleContextProvider(Rule rule, IContextProvider provider = null)
        {
            this.fxl = rule;
            if (provider != null)
            {
                this.AddProvider(provider);
            }
        }

        public override void ValueChanged(IContextProviderCommand command)
        {
            // Base handling runs first, so the rule is flagged only after the change has been
            // applied.
            base.ValueChanged(command);
            this.fxl.SetChanged();
        }

        public override void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
        {
            base.OwnedContextValueChanged(contextProvider, command);
            this.fxl.SetChanged();
        }
    }
}
