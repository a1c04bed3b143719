/*
 * Action control for folder navigation whose buttons sit under ActionsPrimary or ActionsSecondary
 * containers. It reads the caption from the value attribute for plain buttons and from trimmed
 * text otherwise, and it can check the button's image source.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class NavigateToFolder : BasePageActionControl
    {
        #region Constructor
        protected override string PrimaryActionTypeCssSelector => ".ActionsPrimary .dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".ActionsSecondary .dp-secondary-action-button";

        public NavigateToFolder(BasePage page, string componentId)
            : base(page, componentId)
        {
        }
        public override string Text => ButtonType == ButtonType.Button ? ActionControl().GetAttribute("value") : ActionControl().Text.Trim();
        #endregion

        #region UI Actions
        /// <summary>
        /// Delegates to the HasSource extension on the resolved action element, passing src
        /// unchanged.
        /// </summary>
        public bool HasImageSourceMatch(string src)
        {
            return ActionControl().HasSource( src);
        }
        #endregion
    }
}
