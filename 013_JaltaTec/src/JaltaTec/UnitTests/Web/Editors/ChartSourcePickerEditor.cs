/*
 * Adapts the select-element editor page model to the chart source picker: the selected entity is
 * read from the "value" attribute of a dpc-text-field element inside the field container.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.Editors
{
    public class ChartSourcePickerEditor : SelectElementRegistrationEditor
    {
        protected override IWebElement SelectedEntityContainer => FieldContainer.FindElementSafe(By.ClassName("dpc-text-field"));

        /// <summary>
        /// Returns an empty string when the text field is absent.
        /// </summary>
        public override string SelectedEntity => SelectedEntityContainer != null ? SelectedEntityContainer.GetAttribute("value") : string.Empty;

        public ChartSourcePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }
    }
}
