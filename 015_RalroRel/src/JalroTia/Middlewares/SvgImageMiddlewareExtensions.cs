/*
 * Adds SvgImageMiddleware to the request pipeline at the point where this extension is called.
 */
using Microsoft.AspNetCore.Builder;

namespace JalroTia.Middlewares
{
    public static class SvgImageMiddlewareExtensions
    {
        public static IApplicationBuilder UseSvgImageMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<SvgImageMiddleware>();
        }
    }
}
