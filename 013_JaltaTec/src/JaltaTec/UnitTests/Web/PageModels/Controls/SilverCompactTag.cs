/*
 * Wraps a compact tag form control on a page. The constructor finds the tag view container inside
 * the control's layout. The CompactTag property builds a CompactTagControl over that container,
 * and AssertControlStyle checks a CSS property on its inner compact-tag-container element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Folders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverCompactTag : BaseDataControl
    {
        private IWebElement tagContainer = null;
        private CompactTagControl compactTag = null;
        public SilverCompactTag(BasePage page, string componentId) : base(page, componentId)
        {
            tagContainer = FindElementByCss(ControlLayoutElement, ".SilverCompactTagViewFormControl", true);
        }

        public CompactTagControl CompactTag
        {
            get
            {
                // The control is created on first read and cached, so later reads share the same
                // instance.
                if (compactTag == null)
                    compactTag = new CompactTagControl(_driver, this.tagContainer);

                return compactTag;
            }
        }

        public void AssertControlStyle(string css, string cssValue, string message)
        {
            var tagLabelContainer = this.tagContainer.FindElementSafe(By.ClassName("compact-tag-container"));
            AssertCssValue(tagLabelContainer, css, cssValue, message);
        }
    }
}
