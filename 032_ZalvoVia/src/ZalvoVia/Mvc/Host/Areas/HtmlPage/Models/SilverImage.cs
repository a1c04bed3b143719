/*
 * Holds an image element's size, content alignment, URL, stretch mode and current source.
 * Alongside it is a source hierarchy in which Load calls the overridable LoadSafe and
 * UrlImageSource requires a non-blank URL.
 */
using System;
using System.Linq;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer;
using System.Drawing;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public sealed class SilverImage
    {
        public double Width;
        public double Height;

        public SilverImageSource currentSource = null;

        public TemplateHorizontalAlignment HorizontalContentAlignment = TemplateHorizontalAlignment.Left;
        public TemplateVerticalAlignment VerticalContentAlignment = TemplateVerticalAlignment.Top;

        public string ImageUrl = string.Empty;

        /// <summary>
        /// Field initializers run before this body, so both content alignments end up Stretch
        /// rather than the Left and Top they are declared with.
        /// </summary>
        public SilverImage()
        {
            HorizontalContentAlignment = TemplateHorizontalAlignment.Stretch;
            VerticalContentAlignment = TemplateVerticalAlignment.Stretch;
        }
        public Stretch ImageStretch { get; set; }
    }
    public abstract class SilverImageSource
    {
        public SilverImageSource()
        {

        }
        /// <summary>
        /// The InvalidOperationException for a null image and any exception from LoadSafe are
        /// caught here and not rethrown, so Load returns normally.
        /// </summary>
        internal virtual void Load()
        {
            try
            {
                var image = LoadSafe();
                if (image == null)
                    throw new InvalidOperationException("Image could be loaded from specified source.");

            }
            catch (Exception)
            {

            }
        }

        protected virtual Image LoadSafe()
        {
            return null;
        }
    }
    public sealed class UrlImageSource : SilverImageSource
    {

        private string url;
        public UrlImageSource(string url)
        {
            // Null, empty and whitespace-only URLs are all rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException("url");
            this.url = url;
        }
        protected override Image LoadSafe()
        {
            return null;
        }
    }
}
