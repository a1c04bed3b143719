using Microsoft.AspNetCore.Builder;

namespace RalroRel.Middlewares
{
    public static class OpenApiMiddlewareExtensions
    {
        /// <summary>
        /// Serves the OpenAPI document of the platform's REST services at documentPath, e.g. "/apidoc".
        /// </summary>
        public static IApplicationBuilder UseOpenApiMiddleware(this IApplicationBuilder builder, string documentPath)
        {
            return builder.UseMiddleware<OpenApiMiddleware>(documentPath);
        }
    }
}
