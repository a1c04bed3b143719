/*
 * Supplies the selectors that callout page models use to locate a callout, its body and its action
 * links.
 */
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Common
{
    public class CalloutLayer
    {
        public string SectionCssSelector { get => ".dpc-callout"; }
        public string BodyCssSelector { get => ".dpc-callout__body"; }
        public By ActionSelector = By.ClassName("dpc-action-link");
    }
}
