/*
 * Checks which entity a designer element preview shows. The preview item and its overlay are
 * located once in Initialize, and the item's entityid attribute is then polled.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DesignerElementViewEditor : BaseEditor
    {
        private IWebElement container;
        private IWebElement overlay;

        public DesignerElementViewEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            this.container = this.FindElementByCss(this.FieldContainer, ".designerItem", true);
            this.overlay = this.FindElementByCss(this.FieldContainer, ".FolderItemOverlay", true);
        }

        public void AssertCorrectEntityPreviewDisplayed(string entityId, string failMesssage, int timeout = 5)
        {
            bool result = false;
            // Polls until entityid equals the expected id or timeout seconds pass. The attribute
            // is read again for the failure message, so the message shows the value at assertion
            // time.
            this.WaitUntil(delegate
            {
                return result = this.container.GetAttribute("entityid") == entityId;
            }, System.TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMesssage}, expected entity id as '{entityId}' but getting '{this.container.GetAttribute("entityid")}'.");
        }

    }
}
