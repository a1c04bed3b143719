using System.Web;

namespace TorveNor.ServiceLayer.Services.SSO
{
    public interface ISSOHandler
    {
        /// <summary>
        /// Given a request retrieve a valid session.  This should throw an exception if the request could not be authenticated.
        /// This means in the instance of lack of any authentcation request a redirect.
        /// </summary>
        SSOSessionLoginResult GetSessionFromRequest(HttpRequest request);

        /// <summary>
        /// The request is a logout request and the system needs to complete the logout.  
        /// This should return true to note that the logout should complete the portal.temp experience.
        /// False means that the portal.temp flow will continue to execute and will likely do additional work
        /// of its own.
        /// </summary>
        bool HandleLogoutRequest(HttpRequest request);
    }
}
