/*
 * Adds an IApplicationBuilder extension that inserts PostDataToFlowMiddleware into the pipeline
 * where it is called.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class PostDataToFlowMiddlewareExtensions
    {
        public static IApplicationBuilder UsePostDataToFlowMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<PostDataToFlowMiddleware>();
        }

    }
}
