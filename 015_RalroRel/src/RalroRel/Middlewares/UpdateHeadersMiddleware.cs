using System.Threading.Tasks;
using TorveNor.ServiceLayer.Services.Portal;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Middlewares
{
    /// <summary>
    /// Adds the headers the portal sends with every response: the P3P compact policy (so that browsers
    /// keep the portal's cookies when it is shown in a frame of another site) and the id of the
    /// platform server that answered, which tells the servers of a cluster apart.
    /// </summary>
    public class UpdateHeadersMiddleware
    {
        public const string P3P_HEADER = "p3p";
        public const string P3P_POLICY = "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"";
        public const string PLATFORM_SERVER_ID_HEADER = "X-PlatformServerID";

        private readonly RequestDelegate _next;

        public UpdateHeadersMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            context.Response.Headers[P3P_HEADER] = P3P_POLICY;

            // Only a server already registered is named; the header is left out before that.
            PlatformServer me = PlatformServer.GetMeWithCache(createIfNotFound: false);
            if (me != null && !string.IsNullOrEmpty(me.PlatformServerId))
            {
                context.Response.Headers[PLATFORM_SERVER_ID_HEADER] = me.PlatformServerId;
            }
            await _next(context);
        }
    }
}
