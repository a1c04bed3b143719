/*
 * Adds an IApplicationBuilder extension that inserts PrintMiddleware into the pipeline at the
 * calling position.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class PrintMiddlewareExtensions
    {
        public static IApplicationBuilder UsePrintMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<PrintMiddleware>();
        }

    }
}
