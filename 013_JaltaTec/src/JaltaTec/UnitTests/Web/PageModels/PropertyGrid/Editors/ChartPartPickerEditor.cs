/*
 * Exposes a chart-part picker field as a combo box, created lazily over the field's container.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ChartPartPickerEditor : BaseEditor
    {
        public ChartPartPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }
        CommonComboBox combobox = null;
        public CommonComboBox ComboBox
        {
            get
            {
                // Deferred so it is created after FieldContainer is set.
                if (combobox == null) combobox = new CommonComboBox(this, FieldContainer);
                return combobox;
            }
        }
    }
}
