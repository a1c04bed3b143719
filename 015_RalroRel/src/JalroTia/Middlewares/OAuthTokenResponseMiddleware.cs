/*
 * Handles an OAuth provider's callback by passing the full request URL to the token service. It
 * replies with a plain-text success or failure message and never calls the next middleware.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using System.Threading.Tasks;

namespace JalroTia.Middlewares
{
    public class OAuthTokenResponseMiddleware
    {
        RequestDelegate next;
        public OAuthTokenResponseMiddleware(RequestDelegate next)
        {
            this.next = next;
        }
        public async Task Invoke(HttpContext context, Decisions.OAuth.OAuthTokenService oAuthTokenService)
        {
            // The display URL includes the query string, where the provider's callback parameters
            // arrive.
            var url = context.Request.GetDisplayUrl();
            try
            {
                oAuthTokenService.ProcessTokenResponse(url);
            }
            catch
            {
                await context.Response.WriteAsync("An error occured processing the call back from an OAuth provider. If you are seeing this message you need to contact your portal administrator.");
                return;
            }
            await context.Response.WriteAsync("Token processed successfully. You may close this window.");
            return;
        }
    }

    public static class OAuthTokenResponseMiddlewareExtensions
    {
        public static IApplicationBuilder UseOAuthTokenResponseMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<OAuthTokenResponseMiddleware>();
        }
    }
}
