/*
 * Adds GetDocumentMiddleware to the request pipeline through the framework's UseMiddleware
 * registration.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class GetDocumentMiddlewareExtensions
    {
        public static IApplicationBuilder UseGetDocumentMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<GetDocumentMiddleware>();
        }
    }
}
