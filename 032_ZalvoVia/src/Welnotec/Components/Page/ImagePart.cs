/*
 * Page part that holds a chosen image, a CSS class and an image source, and exposes the image to
 * print export and to element-usage tracking. Export turns the image and the part's requested size
 * into a pixel-sized export element, and GetElementUsages forwards to the image's own usages. Both
 * depend on the image being set: when it is null, export yields no element and usages come back
 * null.
 */
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Page;

namespace Welnotec.Components.Page
{
    public class ImagePart : SilverPart, IPrintExport, TorveNor.Design.IElementLinkProvider
    {
        private ImageInfo image = null;

        [WritableValue]
        [PropertyClassificationAttribute(2, "Image", "Component Settings")]
        public ImageInfo Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public ExportElement Export(PrintExportContext context)
        {
            // With no image there is nothing to print, so the caller gets null rather than an
            // empty image element.
            if (image == null)
                return null;

            // PixelWidth and PixelHeight take the requested size cast to int, which drops any
            // fraction (a requested width of 120.7 gives 120), while Width and Height below are
            // built from the uncast size as pixel dimensions.
            ExportImage element = new ExportImage()
            {
                Image = image,
                PixelWidth = (int)this.RequestedWidth,
                PixelHeight = (int)this.RequestedHeight
            };
            element.Width = new ExportDimension(ExportDimensionType.Pixels, this.RequestedWidth);
            element.Height = new ExportDimension(ExportDimensionType.Pixels, this.RequestedHeight);
            return element;
        }

        public TorveNor.Design.ElementUsageData[] GetElementUsages()
        {
            // The null-conditional call returns null when no image is set, and otherwise returns
            // whatever usages the image reports.
            return Image?.GetElementUsages();
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassificationAttribute(-5, "Css Class", "View")]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        private ImageSource imageSource;
        [WritableValue]
        [PropertyClassification(0, "Image Source", "Image")]
        public ImageSource ImageSource
        {
            get
            {
                return this.imageSource;
            }
            set
            {
                this.imageSource = value;
                base.OnPropertyChanged("ImageSource");
            }
        }
    }
}
