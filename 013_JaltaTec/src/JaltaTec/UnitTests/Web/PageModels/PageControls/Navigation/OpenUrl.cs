/*
 * Action control for opening a URL. It uses the container-scoped primary and secondary selectors
 * and reads its caption from the value attribute or the trimmed text, depending on ButtonType.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class OpenUrl :BasePageActionControl
    {
        #region Constructor
        protected override string PrimaryActionTypeCssSelector => ".ActionsPrimary .dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".ActionsSecondary .dp-secondary-action-button";
        public OpenUrl(BasePage page, string componentId)
            : base(page, componentId)
        {
        }
        public override string Text
        {
            get
            {
                // For example, a ButtonType.Button control whose value is "Open" returns "Open".
                // Any other type returns ActionControl().Text with surrounding whitespace removed.
                return ButtonType == ButtonType.Button ? ActionControl().GetAttribute("value") : ActionControl().Text.Trim();
            }
        }
        #endregion
    }
}
