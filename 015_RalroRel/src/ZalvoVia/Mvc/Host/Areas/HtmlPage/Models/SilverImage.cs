/*
 * Describes an image for the HTML page models. SilverImage holds size, alignment, URL, stretch
 * mode and a source, and SilverImageSource loads through an overridable LoadSafe that Load calls.
 * UrlImageSource only stores a checked URL, and both its LoadSafe and the base one return null.
 */
using System;
using System.Drawing;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public sealed class SilverImage
    {
        public SilverImageSource currentSource;
        public double Width;
        public double Height;

        public TemplateHorizontalAlignment HorizontalContentAlignment = TemplateHorizontalAlignment.Left;
        public TemplateVerticalAlignment VerticalContentAlignment = TemplateVerticalAlignment.Top;

        public string ImageUrl = string.Empty;
        /// <summary>
        /// The constructor overwrites the field initializers, so a new image is centered both ways
        /// instead of aligned left and top.
        /// </summary>
        public SilverImage()
        {
            HorizontalContentAlignment = TemplateHorizontalAlignment.Center;
            VerticalContentAlignment = TemplateVerticalAlignment.Center;
        }

        public Stretch ImageStretch { get; set; }
    }

    public abstract class SilverImageSource
    {
        public SilverImageSource()
        {
        }

        /// <summary>
        /// A null from LoadSafe raises InvalidOperationException, but that exception and any other
        /// one is caught and discarded, so Load returns normally either way.
        /// </summary>
        internal virtual void Load()
        {
            try
            {
                if (LoadSafe() == null)
                {
                    throw new InvalidOperationException("Image could be loaded from specified source.");
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual System.Drawing.Image LoadSafe()
        {
            return null;
        }
    }

    public sealed class UrlImageSource : SilverImageSource
    {
        private string url;

        public UrlImageSource(string url)
        {
            // A null URL, an empty one and one of only whitespace are all rejected with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            this.url = url;
        }
        protected override System.Drawing.Image LoadSafe()
        {
            return null;
        }
    }
}
