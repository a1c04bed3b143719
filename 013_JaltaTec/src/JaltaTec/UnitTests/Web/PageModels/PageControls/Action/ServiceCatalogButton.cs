/*
 * Action control for service catalog buttons that finds the primary and secondary buttons by their
 * "dp-" classes and treats plain button elements as the button type.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class ServiceCatalogButton : BasePageActionControl
    {
        protected override string PrimaryActionTypeCssSelector => ".dp-primary-action-button";

        protected override string SecondaryActionTypeCssSelector => ".dp-secondary-action-button";

        protected override string ButtonTypeCssSelector => "button";


        public ServiceCatalogButton(BasePage page, string componentId) :
            base(page, componentId)
        { }

        /// <summary>
        /// Text is read from the element that ActionControl() returns, in place of the base
        /// implementation.
        /// </summary>
        public override string Text => this.ActionControl().Text;
    }
}
