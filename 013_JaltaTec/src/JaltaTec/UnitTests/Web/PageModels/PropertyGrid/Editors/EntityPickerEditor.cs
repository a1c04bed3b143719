/*
 * Adapts the shared select-element editor to an entity picker field and adds a shortcut for its
 * pick action.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class EntityPickerEditor : SelectElementRegistrationEditor
    {
        public EntityPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override By ClearButtonSelector => By.ClassName("dpc-text-input__clear-icon");
        protected override IWebElement SelectedEntityContainer => FieldContainer.FindElementSafe(By.ClassName("dpc-text-field"));

        public override string SelectedEntity => SelectedEntityContainer != null ? SelectedEntityContainer.GetAttribute("value") : string.Empty;

        public void ClickOnPickButton()
        {
            // Goes through the base action handler with EntityAction.Pick instead of locating the
            // button here.
            ClickOnEntityAction(EntityAction.Pick);
        }
    }
}
