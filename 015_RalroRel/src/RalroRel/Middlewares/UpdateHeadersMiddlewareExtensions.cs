/*
 * Lets startup code add UpdateHeadersMiddleware to the ASP.NET Core request pipeline with one
 * UseUpdateHeadersMiddleware call on the application builder.
 */
using Microsoft.AspNetCore.Builder;

namespace RalroRel.Middlewares
{
    public static class UpdateHeadersMiddlewareExtensions
    {
        public static IApplicationBuilder UseUpdateHeadersMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<UpdateHeadersMiddleware>();
        }
    }
}
