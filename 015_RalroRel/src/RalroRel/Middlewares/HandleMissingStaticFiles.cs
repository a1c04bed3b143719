/*
 * Short-circuits requests whose path ends in a listed static-file extension: such a request gets a
 * 404 with no body, and later middleware never sees it. Every other request is passed on unchanged
 * to the next delegate.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace RalroRel.Middlewares
{
    public class HandleMissingStaticFiles
    {
        private readonly RequestDelegate _next;
        String[] staticFilesExtensions = new string[] { ".png", ".jpg", ".css", ".js", ".gif", ".bmp", ".axd", ".svg", ".ttf", ".map" };
        public HandleMissingStaticFiles(RequestDelegate next)
        {
            this._next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            String path = context.Request.Path;
            if (path.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) > 0)
            {
                // The extension keeps its dot and runs from the last dot to the end:
                // "/img/Logo.PNG" gives ".PNG", while "/api/v1.0/items" gives ".0/items", which
                // matches nothing.
                String extension = path.Substring(path.LastIndexOf('.'), path.Length - path.LastIndexOf('.'));
                // Only the request side is lowercased, which works because every entry in the list
                // is lowercase.
                if (!String.IsNullOrEmpty(extension) && Array.Exists(staticFilesExtensions, e => e == extension.ToLower()))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
            }

            await _next.Invoke(context);
        }
    }
}
