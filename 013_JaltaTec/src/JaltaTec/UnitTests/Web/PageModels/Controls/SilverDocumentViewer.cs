/*
 * Passes the page and component id to BaseControl and adds no members of its own.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    public class SilverDocumentViewer : BaseControl {
           public SilverDocumentViewer(BasePage page, string componentId) : base(page, componentId) {

        }
    }
}
