/*
 * Configures the shared select-element editor for a defined-type field by pointing its clear
 * button and selected-entity lookups at a text-input field.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DefinedTypeEditor : SelectElementRegistrationEditor
    {
        public DefinedTypeEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override By ClearButtonSelector => By.ClassName("dpc-text-input__clear-icon");
        protected override IWebElement SelectedEntityContainer =>  FieldContainer.FindElementSafe(By.ClassName("dpc-text-field"));

        /// <summary>
        /// Reads the input's value attribute; an absent field yields an empty string.
        /// </summary>
        public override string SelectedEntity => SelectedEntityContainer != null ? SelectedEntityContainer.GetAttribute("value") : string.Empty;
    }
}
