using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    /// <summary>
    /// Contains methods for Select Folder Action Handler
    /// </summary>
    /// <seealso cref="JaltaTec.UnitTests.Web.PageModels.ActionHandler.BaseActionHandler" />
    public class SelectFolderActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Kept so the pick entity dialog can be built later, on first use.
        /// </summary>
        private BasePage basePage;
        private PickEntityDialog pickEntityDialog = null;
        /// <summary>
        /// The title is passed on to the pick entity dialog, so both look for the same dialog
        /// title.
        /// </summary>
        private readonly string dialogName = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectFolderActionHandler"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="dialogTitle">The dialog title.</param>
        public SelectFolderActionHandler(BasePage page, string dialogTitle = "Move To") : base(page, dialogTitle)
        {
            // The base class keeps the page under another name, so it is stored again here for the
            // lazy property below.
            basePage = page;
            dialogName = dialogTitle;
        }

        /// <summary>
        /// Gets the CSS selector for Ok button.
        /// </summary>
        protected override string OKButtonCssSelector => "#entityPickerControlOK";

        /// <summary>
        /// Gets the action handler container.
        /// </summary>
        protected override IWebElement ActionHandlerContainer => ContainerElement;

        /// <summary>
        /// Gets the pick entity dialog.
        /// </summary>
        public PickEntityDialog PickEntityDialog => pickEntityDialog = pickEntityDialog ?? new PickEntityDialog(basePage,dialogName);
    }
}
