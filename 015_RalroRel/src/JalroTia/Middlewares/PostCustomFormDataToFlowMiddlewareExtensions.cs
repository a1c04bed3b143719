/*
 * Adds an IApplicationBuilder extension that puts PostCustomFormDataToFlowMiddleware into the
 * request pipeline at the point where it is called.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class PostCustomFormDataToFlowMiddlewareExtensions
    {
        public static IApplicationBuilder UsePostCustomFormDataToFlowMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<PostCustomFormDataToFlowMiddleware>();
        }

    }
}
