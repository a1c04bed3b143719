/*
 * Action control whose primary and secondary buttons are found by the bare
 * dp-primary-action-button and dp-secondary-action-button classes, without an ActionsPrimary or
 * ActionsSecondary container prefix.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class NavigateButton:BasePageActionControl
    {
        #region Constructor
        protected override string PrimaryActionTypeCssSelector => ".dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".dp-secondary-action-button";

        public NavigateButton(BasePage page, string componentId)
            : base(page,componentId)
        {
        }
        #endregion
    }
}
