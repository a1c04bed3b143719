using System;
using System.IO;
using System.Web.Mvc;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Sends an image as a PNG, scaled to keep its aspect ratio.
    /// </summary>
    public class ImageResult : FileStreamResult
    {
        public ImageResult(Image input) : this(input, input.Width, input.Height)
        {}

        public ImageResult(Image input, int width, int height) : base(GetMemoryStream(input, width, height, ImageFormat.Png), "image/png")
        {}

        private static MemoryStream GetMemoryStream(Image input, int width, int height, ImageFormat fmt)
        {
            MemoryStream ms = new MemoryStream();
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
                var scaled = new Bitmap(input, width, height);
                scaled.Save(ms, ImageFormat.Png);
                // Rewinds so the response streams from the first byte.
                ms.Position = 0;
            }
            catch (Exception) { }
            // On any failure the stream comes back empty, so the response is an image/png with no
            // body.
            return ms;
        }

    }
}
