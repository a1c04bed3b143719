/*
 * Holds the session id and instance name produced by an SSO session login.
 */
namespace TorveNor.ServiceLayer.Services.SSO
{
    public class SSOSessionLoginResult
    {
        public string SessionId { get; set; }

        public string InstanceName { get; set; }
    }
}
