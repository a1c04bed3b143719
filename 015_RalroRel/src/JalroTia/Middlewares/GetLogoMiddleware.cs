/*
 * Serves the portal logo as the response body and ends the pipeline, because next is never called.
 * The image comes from portal settings; when none is available, a bundled SVG from the web root is
 * used instead.
 */
using RalroRel.Models;
using RalroRel.Utilities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using System.Threading.Tasks;

namespace JalroTia.Middlewares
{
    public class GetLogoMiddleware
    {
        RequestDelegate next;
        public GetLogoMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context, PortalSettingsModel portalSettingsModel, IWebHostEnvironment env)
        {
            // Any non-empty loginlogo query value asks for the login logo.
            bool loginLogo = !string.IsNullOrEmpty(context.Request.Query["loginlogo"]);
            byte[] logo = null;
            try
            {
                var settings = portalSettingsModel.PortalSettings;
                if (settings != null)
                {
                    // The login logo is chosen only when it is requested, enabled in settings and
                    // non-empty. Otherwise the main logo is used.
                    if (loginLogo && settings.DifferentLoginLogo && settings.LoginLogo != null && settings.LoginLogo.Length > 0)
                    {
                        logo = settings.LoginLogo;
                    }
                    else
                    {
                        logo = settings.Logo;
                        loginLogo = false;
                    }
                }
            }
            catch
            {
                // A failure reading settings falls through to the bundled SVG fallback.
                logo = null;
            }

            // PNG is assumed for logos taken from settings, and only the SVG fallback changes the
            // type.
            context.Response.ContentType = "image/png";
            if(logo == null)
            {
                string logoSvgPath = System.IO.Path.Combine(env.WebRootPath, "images", "Decisions_Logo.svg");
                if(System.IO.File.Exists(logoSvgPath))
                {
                    logo = System.IO.File.ReadAllBytes(logoSvgPath);
                    context.Response.ContentType = "image/svg+xml";
                }
            }

             
            // If there is no logo and no fallback file, the response is sent with an empty body.
            if (logo != null)
            {
                await context.Response.Body.WriteAsync(logo, 0, logo.Length);
            }
            context.Response.Body.Flush();
        }
    }

    public static class GetLogoMiddlewareExtensions
    {
        public static IApplicationBuilder UseGetLogoMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<GetLogoMiddleware>();
        }
    }
}
