/*
 * Page object for a report viewer part on a page. It finds the .ReportViewerPart element inside
 * the part layout, wraps that element in a ReportViewer, and offers size, CSS and font checks on
 * it.
 */
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class ReportViewerPart : BaseSilverPart
    {
        public IWebElement ReportViewerPartElement { get; set; }
        public ReportViewer ReportViewer { get; set; }
        public ReportViewerPart(BasePage page, string componentId) : base(page, componentId)
        {
            ReportViewerPartElement = FindElementByCss(SilverPartLayoutElement, ".ReportViewerPart");
            ReportViewer = new ReportViewer(page, ReportViewerPartElement);
        }

        /// <summary>
        /// Returns the part itself so a mode change can be chained with further calls.
        /// </summary>
        public ReportViewerPart SetMode(ReportViewMode reportViewMode)
        {
            ReportViewer.ReportViewMode = reportViewMode;
            return this;
        }

        /// <summary>
        /// Leaves ReportViewerPartElement and ReportViewer unset for a subclass to fill in, as
        /// ReportViewerInNewWindow does.
        /// </summary>
        public ReportViewerPart(BasePage page) : base(page, null)
        {
        }

        public Size GetSize()
        {
            return ReportViewerPartElement.Size;
        }

        public void AssertCSSStyleValue(string cssProperty, string cssValue, string failMessage)
        {
            AssertCssValue(ReportViewerPartElement, cssProperty, cssValue, failMessage);
        }

        /// <summary>
        /// Uses FindElement rather than a safe lookup, so a missing preview panel throws instead of
        /// yielding null.
        /// </summary>
        IWebElement ReportViewerPreviewPanel => ReportViewerPartElement.FindElement(By.ClassName("dp-reportrow-rightside"));
        public void AssertCssStylePreviewPanel(string cssProperty, string cssValue, string failMessage)
        {
            AssertCssValue(ReportViewerPreviewPanel, cssProperty, cssValue, failMessage);
        }

        /// <summary>
        /// Checks the font on the viewer part element itself, using the overload that takes an
        /// element.
        /// </summary>
        public override bool HasFontFamily(string cssValue)
        {
            return HasFontFamily(ReportViewerPartElement, cssValue);
        }
    }
}
