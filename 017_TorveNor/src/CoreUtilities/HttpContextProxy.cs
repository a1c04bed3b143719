using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace TorveNor.CoreUtilities
{
    /*
     * The only reason this exists is because the AbstractUserContext is defined in this library but
     * IHttpContextAccessor is only used by the web portal, and this library
     * needs to be usable without that package.
     *
     * If you need to access the HttpContext from another dll defined within the application (i.e. some webapi service)
     * you can use this class instead; the portal sets the Proxy property.
     */
    public interface IHttpContextProxy
    {
        AbstractUserContext UserContext { get; }

        HttpContext Context { get; }

        /// <summary>
        /// True only while a request is being handled, that is, whenever Context is not null.
        /// </summary>
        bool IsAvailable => Context != null;
    }

    public static class HttpContextProxy
    {
        /// <summary>
        /// Stays null until the host assigns it. Until then every member of this class returns null
        /// or false and never throws.
        /// </summary>
        public static IHttpContextProxy Proxy;

        public static AbstractUserContext UserContext => Proxy?.UserContext;

        public static HttpContext Context => Proxy?.Context;

        public static bool IsAvailable => Proxy?.IsAvailable ?? false;
    }
}
