/*
 * Exposes a rich label by reusing SilverRichTextDisplay unchanged for the given component.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverRichLabel : SilverRichTextDisplay
    {
        public SilverRichLabel(BasePage page, string componentId) : base(page, componentId)
        {
        }
    }
}
