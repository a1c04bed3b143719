/*
 * Reuses the entity picker behaviour unchanged for folder picker fields.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class FolderPickerEditor : EntityPickerEditor
    {
        public FolderPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }
    }
}
