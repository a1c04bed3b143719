/*
 * Wraps the header of a control's layout element. The header element and its h3 title are looked
 * up once in the constructor and kept, so the properties read those stored elements instead of
 * searching again. A null header means the title bar is hidden. AssertTitleBarStyle checks the
 * title's font family, size, line height and weight against fixed values for the small or large
 * style.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    /// <summary>
    /// Control for ActionBar/Header
    /// </summary>
    public class Header : BasePage
    {
        private IWebElement header = null;
        private IWebElement headerTitle = null;
        public Header(RemoteWebDriver driver, IWebElement controlLayoutElement) : base(driver)
        {
            header = controlLayoutElement.FindElementSafe(By.TagName("header"));
            headerTitle = controlLayoutElement.FindElementSafe(By.CssSelector("header h3"));
        }

        /// <summary>
        /// Get header title text 
        /// </summary>
        public string Title
        {
            get
            {
                // Returns null instead of throwing when no h3 was found under a header.
                return headerTitle?.Text;
            }
        }

        /// <summary>
        /// Gets a bool whether title bar is hidden or not
        /// </summary>
        public bool IsTitleBarHidden
        {
            get
            {
                return header == null;
            }
        }

        /// <summary>
        /// Get hether header bar is small or not
        /// </summary>
        public bool IsTitleBarSmall
        {
            get
            {
                // Whether the bar is small depends only on the Headerheightsmall class on the
                // stored header element.
                return header.HasClass("Headerheightsmall");
            }
        }

        /// <summary>
        /// Validates small and large style for header label
        /// </summary>
        /// <param name="titleBarStyle">Ref to TitleBar style</param>
        public void AssertTitleBarStyle(TitleBarStyle titleBarStyle)
        {
            // Example: TitleBarStyle.Small expects 12px, a 19px line height and weight 700. Any
            // other style value expects 16px, 28px and weight 600.
            string fontSize = titleBarStyle == TitleBarStyle.Small ? "12px" : "16px";
            string lineHeight = titleBarStyle == TitleBarStyle.Small ? "19px" : "28px";
            string fontWeight = titleBarStyle == TitleBarStyle.Small ? "700" : "600";

            // The font family check goes through HasFontFamily and Assert. The three checks after
            // it compare single CSS properties by exact string.
            FrameworkUnitTestAssertion.Assert(HasFontFamily(headerTitle, "Nunito"), $"Fail: Correct font family is not applied on header title for { titleBarStyle.ToString() } Titlebar Length Size.");
            AssertCssValue(headerTitle, "font-size", fontSize, $"Fail: Correct font size is not applied on header title for { titleBarStyle.ToString() } Titlebar Length Size.");
            AssertCssValue(headerTitle, "line-height", lineHeight, $"Fail: Correct line height is not applied on header title for { titleBarStyle.ToString() } Titlebar Length Size.");
            AssertCssValue(headerTitle, "font-weight", fontWeight, $"Fail: Correct font weight is not applied on header title for { titleBarStyle.ToString() } Titlebar Length Size.");
        }
    }
}
