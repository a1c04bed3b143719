/*
 * Action control for the parent-folder action, using the same container-scoped selectors as the
 * folder navigation control.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class NavigateToParentFolder : BasePageActionControl
    {
        #region Constructor
        protected override string PrimaryActionTypeCssSelector => ".ActionsPrimary .dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".ActionsSecondary .dp-secondary-action-button";

        public NavigateToParentFolder(BasePage page, string componentId)
            : base(page, componentId)
        {
        }
        /// <summary>
        /// Controls of type ButtonType.Button keep their caption in the value attribute, so Text
        /// reads that attribute. Other types use the element text, trimmed.
        /// </summary>
        public override string Text => ButtonType == ButtonType.Button ? ActionControl().GetAttribute("value") : ActionControl().Text.Trim();
        #endregion
    }
}
