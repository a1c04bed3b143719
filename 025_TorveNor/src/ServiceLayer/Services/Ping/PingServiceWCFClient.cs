using System.CodeDom.Compiler;
using System.ServiceModel;


namespace TorveNor.ServiceLayer.Services.Ping
{
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PingServiceWCFClient : System.ServiceModel.ClientBase<IPingService>, IPingService
    {

        public PingServiceWCFClient()
        {
        }

        public PingServiceWCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        public PingServiceWCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public PingServiceWCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public PingServiceWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        public void TestConnection()
        {
            base.Channel.TestConnection();
        }
    }
}
