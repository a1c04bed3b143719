using System.CodeDom.Compiler;
using System.ServiceModel;


namespace TorveNor.ServiceLayer.Services.Ping
{
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PingServiceWCFClient : System.ServiceModel.ClientBase<IPingService>, IPingService
    {

        // Endpoints come from a binding and an address: the client has no configuration file to
        // name an endpoint configuration from.
        public PingServiceWCFClient()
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

        public void TestCall(int sleepSeconds)
        {
            base.Channel.TestCall(sleepSeconds);
        }

        public TorveNor.ServiceLayer.Utilities.SessionUserContext GetSessionUserContext(string userId, string password)
        {
            return base.Channel.GetSessionUserContext(userId, password);
        }

        public TorveNor.ServiceLayer.Utilities.PasswordCredentialsUserContext GetPasswordUserContext(string userId, string password)
        {
            return base.Channel.GetPasswordUserContext(userId, password);
        }

        public TorveNor.ServiceLayer.Utilities.GuestUserContext GetGuestUserContext()
        {
            return base.Channel.GetGuestUserContext();
        }
    }
}
