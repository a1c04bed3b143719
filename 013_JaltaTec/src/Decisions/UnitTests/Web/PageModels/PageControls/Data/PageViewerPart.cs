/*
 * Page model for a page viewer part. It reads the text and width of its "child-holder" content,
 * where the not-found message is shown. It also checks CSS on the inner PageViewerStyle element
 * instead of the part's layout element.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Data {
  public class PageViewerPart : BaseSilverPart {
    public PageViewerPart(BasePage page, string componentId) : base(page, componentId) {

    }

    private IWebElement ChildHolderElement() {
      return SilverPartLayoutElement.FindElement(By.ClassName("child-holder"));
    }
    public string PageNotFoundMessage() {
      return ChildHolderElement().Text.Trim();
    }
    public int PageNotFoundMessageWidth() {
      // Returns the width of the first div inside the child holder, as reported by Selenium's
      // element Size.
      return ChildHolderElement().FindElement(By.TagName("div")).Size.Width;
    }

    public override void AssertCssStyle(string css, string cssValue, string message) {
      // FindElement throws if no PageViewerStyle element exists, so the assertion fails before any
      // CSS is compared.
      IWebElement chiledElement= SilverPartLayoutElement.FindElement(By.ClassName("PageViewerStyle"));
      AssertCssValue(chiledElement, css, cssValue, message, 2, true);
    }
  }
}
