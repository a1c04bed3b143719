using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Mvc;

namespace RalroRel.Models
{
    /// <summary>
    /// Sends an image: a drawn image as a PNG, scaled to keep its aspect ratio, or the bytes of a
    /// stored image as they are (SVG text as image/svg+xml, anything else as image/png).
    /// </summary>
    public class ImageResult : FileContentResult
    {
        public ImageResult(Image input, int width, int height) : base(GetPngBytes(input, width, height), "image/png")
        {}

        public ImageResult(byte[] data) : base(data ?? new byte[0], IsSvg(data) ? "image/svg+xml" : "image/png")
        {}

        private static byte[] GetPngBytes(Image input, int width, int height)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Landscape images keep the given width and other images keep the given height. For
                // example, a 400x200 image asked at width 100 becomes 100x50, and integer division
                // truncates.
                try
                {
                    //if the width have been changed exceed the size of the original picture, will cause the .save() throw an exception.
                    // this makes sure that if the size changed, the width and height will be proportional to the original picture.
                    if (input.Width > input.Height)
                        height = input.Height * width / input.Width;
                    else
                        width = input.Width * height / input.Height;
                    using (var scaled = new Bitmap(input, width, height))
                    {
                        scaled.Save(ms, ImageFormat.Png);
                    }
                }
                catch (Exception) { }
                // On any failure the result is an image/png with no body.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// SVG is XML text: its first character other than white space (after a byte order mark) is '&lt;'.
        /// </summary>
        private static bool IsSvg(byte[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            string start = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 256)).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            return start.StartsWith("<", StringComparison.Ordinal);
        }
    }
}
