/*
 * Models an image part for Selenium tests, rooted at an element whose id contains
 * "ImagePartControl_". It checks the image source and sends CSS assertions to the image element
 * rather than to the part.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class ImagePart : BaseSilverPart
    {
        protected override string MainContainerSelector => "[id*='ImagePartControl_']";

        public ImagePart(BasePage page, string componentId) : base(page, componentId)
        {
        }

        public bool HasImage(string source, bool relative = true)
        {
            return ImageElement.HasSource(source, relative);
        }
        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            // The override sends the check to the image itself instead of the part's default
            // target.
            AssertCssValue(ImageElement, css, cssValue, message, 2, true);
        }
    }
}
