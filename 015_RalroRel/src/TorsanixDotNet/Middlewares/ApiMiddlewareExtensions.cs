/*
 * Lets startup code add ApiMiddleware to the ASP.NET Core pipeline with one UseApiMiddleware call
 * on the application builder.
 */
using Microsoft.AspNetCore.Builder;

namespace TorsanixDotNet.Middlewares
{
    public static class ApiMiddlewareExtensions
    {
        public static IApplicationBuilder UseApiMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ApiMiddleware>();
        }
    }
}
