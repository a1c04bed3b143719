/*
 * Locates the entity-details container when the page object is built and exposes it. It creates
 * one EntityDetailsPanel over that element the first time EntityDetails is read and returns the
 * same panel after that.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class EntityDetailsPage : BasePage
    {
        public IWebElement EntityDetailsHolder { get; set; }

        public EntityDetailsPage(BasePage page) : base(page)
        {
            EntityDetailsHolder = _driver.GetWaitableDriver(10).GetElementByCssSelector(".dp-entitydetails-holder", false);
        }

        private EntityDetailsPanel entityDetails;
        public EntityDetailsPanel EntityDetails
        {
            get
            {
                if (entityDetails == null)
                {
                    // The panel is built on the holder found in the constructor, even if
                    // EntityDetailsHolder has been reassigned since.
                    entityDetails = new EntityDetailsPanel(this, EntityDetailsHolder);
                }
                return entityDetails;
            }
        }
    }
}
