using TorveNor.CoreUtilities;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Helpers
{
    /// <summary>
    /// The portal's HttpContextProxy.Proxy: the request being handled and its user context, for the
    /// platform's services (a file download writes its headers on the response).
    /// </summary>
    public class HttpContextProxyAccessor : IHttpContextProxy
    {
        private readonly IHttpContextAccessor contextAccessor;
        private readonly ContextHolder contextHolder;

        public HttpContextProxyAccessor(IHttpContextAccessor contextAccessor, ContextHolder contextHolder)
        {
            this.contextAccessor = contextAccessor;
            this.contextHolder = contextHolder;
        }

        public AbstractUserContext UserContext => contextHolder.GetCurrentUserContext();

        public HttpContext Context => contextAccessor.HttpContext;
    }
}
