/*
 * String format editor that uses the combo editor's behavior unchanged.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

public class StringFormatEditor : ComboEditor {
    public StringFormatEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }
}
