/*
 * Adds RunServiceMiddleware to the request pipeline at the point where this extension is called.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class RunServiceMiddlewareExtensions
    {
        public static IApplicationBuilder UseRunServiceMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<RunServiceMiddleware>();
        }
    }
}
