using System.Threading.Tasks;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using RalroRel.Security;

namespace RalroRel.Middlewares
{
    /// <summary>
    /// Registers the user context that SetUserContext put on the request with the UserContextHolder
    /// for the rest of the request, so that the platform's services see the caller, and unregisters
    /// it when the request is done.
    /// </summary>
    public class RegisterUserContext
    {
        private readonly RequestDelegate _next;

        public RegisterUserContext(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            AbstractUserContext userContext = (context.User?.Identity as DecisionsIdentity)?.UserContext;
            if (userContext == null)
            {
                await _next(context);
                return;
            }

            UserContextHolder.Register(userContext);
            try
            {
                await _next(context);
            }
            finally
            {
                UserContextHolder.UnRegister(userContext);
            }
        }
    }
}
