/*
 * Adds AuthenticateRequestMiddleware to the ASP.NET Core pipeline through an IApplicationBuilder
 * extension, so where this call sits among the other Use calls decides when it runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace RalroRel.Middlewares
{
    public static class AuthenticateRequestMiddlewareExtensions
    {
        public static IApplicationBuilder UseAuthenticateRequestMiddleware(this IApplicationBuilder builder)
        {

            return builder.UseMiddleware<AuthenticateRequestMiddleware>();
        }
    }
}
