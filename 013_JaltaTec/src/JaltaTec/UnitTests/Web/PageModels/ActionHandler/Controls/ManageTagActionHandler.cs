/*
 * Page model for a tag-management dialog that hands out a single lazily built compact tag control.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls.Folders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    public class ManageTagActionHandler : BaseActionHandler
    {
        private CompactTagControl compactTag = null;

        public ManageTagActionHandler(BasePage page, string dialogTitle = "Manage Tags") : base(page, dialogTitle)
        {
            // none
        }

        /// <summary>
        /// Created on first access and cached, so every later read returns the same control.
        /// </summary>
        public CompactTagControl CompactTag => compactTag = compactTag ?? new CompactTagControl(_driver, handlerHolder);
    }
}
