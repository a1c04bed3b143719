/*
 * Models a rich text part for Selenium tests, rooted at ".child-holder". It reads the container's
 * rendered text and checks CSS on the first inner div.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class RichTextPart : BaseSilverPart
    {
        protected override string MainContainerSelector => ".child-holder";
        public RichTextPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public string Text
        {
            get => MainContainer.Text;
        }

        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            // The style is read from the first div inside the container, which is where the check
            // is made instead of on the holder.
            AssertCssValue(MainContainer.FindElementSafe(By.CssSelector("div")), css, cssValue, message, 2, true);
        }
    }
}
