/*
 * Wraps flow-related context providers so that a value change, whether made on this provider or on
 * a provider it owns, also marks the owning flow as changed.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal.Commands;

namespace TorveNor.Design.Flow.Service
{
    public class FlowContextProvider : BlenderContextProvider
    {
        readonly Flow flow;
        public FlowContextProvider(Flow flow)
        {
            this.flow = flow;
        }

        public FlowContextProvider(Flow flow, IContextProvider provider)
        {
            this.flow = flow;
            AddProvider(provider);
        }

        public override void ValueChanged(IContextProviderCommand command)
        {
            // Base handling runs first; the flow is then flagged, so a command applied directly to
            // this provider dirties the flow.
            base.ValueChanged(command);
            flow.SetChanged();
        }

        public override void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
        {
            base.OwnedContextValueChanged(contextProvider, command);
            flow.SetChanged();
        }
    }
}
