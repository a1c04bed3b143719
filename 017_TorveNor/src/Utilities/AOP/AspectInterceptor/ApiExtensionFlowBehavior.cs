/*
 * Defines a flow behavior for API extension flows that users cannot pick, that is left out of
 * recent results and that disallows direct service calls; apart from its fixed name and
 * description, everything else falls to DefaultFlowBehavior.
 */
using TorveNor.Design.Flow;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    public class ApiExtensionFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Api Extension Flow"; }
        }

        public override bool IncludeInRecentResults => false;

        public override void OnFlowSave(Flow f)
        {
            base.OnFlowSave(f);
        }

        public override bool AllowDirectServiceCall
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override string GetDescription()
        {
            return "SOAP service. Choose specific method, flow pretends to be a service call, acts as a proxy.";
        }

    }
}
