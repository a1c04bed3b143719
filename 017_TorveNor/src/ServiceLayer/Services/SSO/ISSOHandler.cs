using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.SSO;
using Microsoft.AspNetCore.Http;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.SSO
{
    /// <summary>
    /// Pluggable single sign-on handler that works on the raw ASP.NET Core request.
    /// </summary>
    public interface ISSOHandler
    {
        /// <summary>
        /// Resolves a login session from the incoming request.
        /// </summary>
        SSOSessionLoginResult GetSessionFromRequest(HttpContext context);
        string GetLogoutUrl(HttpContext context);
        string GetSsoUrl(HttpContext context);

        /// <summary>
        /// The request is a logout request and the system needs to complete the logout.  
        /// This should return true to note that the logout should complete the portal.temp experience.
        /// False means that the portal.temp flow will continue to execute and will likely do additional work
        /// of its own.
        /// </summary>
        bool HandleLogoutRequest(HttpRequest request);
    }
}
