using System;
using System.Text;
using System.Threading.Tasks;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace JalroTia.Middlewares
{
    /// <summary>
    /// Serves the image urls that ImageInfo builds:
    /// Handlers/SvgImage.ashx?svgFile={stored image id}&amp;width=48&amp;height=48[&amp;color={color}] and
    /// Handlers/SvgImage.ashx?documentId={document id}&amp;width=48&amp;height=48.
    /// Stored images are the shared images, read as the system user; documents are read as the
    /// current user.
    /// </summary>
    public class SvgImageMiddleware
    {
        public const int DEFAULT_SIZE = 48;

        RequestDelegate next;
        public SvgImageMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context, ImageService imageService, ContextHolder contextHolder)
        {
            string svgFile = context.Request.Query["svgFile"];
            string documentId = context.Request.Query["documentId"];
            string color = context.Request.Query["color"];
            int width;
            if (!int.TryParse(context.Request.Query["width"], out width))
                width = DEFAULT_SIZE;
            int height;
            if (!int.TryParse(context.Request.Query["height"], out height))
                height = DEFAULT_SIZE;

            byte[] image = null;
            if (!string.IsNullOrEmpty(svgFile))
            {
                image = imageService.GetStoredImageByIdWithSizeAndColor(new SystemUserContext(), svgFile, width, height, color);
            }
            else if (!string.IsNullOrEmpty(documentId))
            {
                image = imageService.GetImageFromDocument(contextHolder.GetCurrentUserContext(), documentId);
            }

            if (image == null || image.Length == 0)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            context.Response.ContentType = IsSvg(image) ? "image/svg+xml" : "image/png";
            await context.Response.Body.WriteAsync(image, 0, image.Length);
        }

        /// <summary>
        /// SVG is XML text: its first character other than white space (after a byte order mark) is '&lt;'.
        /// </summary>
        private static bool IsSvg(byte[] image)
        {
            string start = Encoding.UTF8.GetString(image, 0, Math.Min(image.Length, 256)).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            return start.StartsWith("<", StringComparison.Ordinal);
        }
    }
}
