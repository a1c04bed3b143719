/*
 * Models the "Edit Suggestions" dialog. Its body is wrapped in a BasePropertyGrid, and each
 * property is returned as a typed editor, found by its data label on every access. UnHook and Save
 * click buttons by id inside the dialog container.
 */
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;


namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class EditSuggestionsDialog : Dialog
    {
        private BasePropertyGrid PropertyGrid = null;
        public EditSuggestionsDialog(BasePage page) : base(page, "Edit Suggestions", "#edit-suggestion-list-Dialog", true, true)
        {
            // The grid can only be built here, after the base constructor has set
            // DialogBodyElement.
            this.PropertyGrid = new BasePropertyGrid(page, this.DialogBodyElement);
        }

        /// <summary>
        /// The editor type argument must match the kind of editor rendered for that label.
        /// </summary>
        public ReadOnlyEditor ListName => this.PropertyGrid.GetEditorByDataLabel<ReadOnlyEditor>("List Name");

        public BoolEditor Sort => this.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Sort");

        public BoolEditor SuggestAddNewValue => this.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Suggest Add New Value");

        public StringArrayEditor Values => this.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Values");

        public void UnHook()
        {
            this.ContainerElement.FindElementSafe(By.Id("unHookbtn")).Click();
        }

        public void Save()
        {
            this.ContainerElement.FindElementSafe(By.Id("okbtn")).Click();
        }
    }
}
