/*
 * Exposes an editable drop-down field through two lazily created helpers: a combo box bound to
 * this editor's field container and an autocomplete list.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class EditableDropDownEditor : BaseEditor
    {
        private CommonComboBox comboBox = null;
        private AutoCompleteList autoCompleteList = null;

        public EditableDropDownEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        public CommonComboBox ComboBox {
            get
            {
                // Created on first access and reused for the editor's lifetime, so it keeps the
                // FieldContainer it was given at that point.
                if (comboBox == null) comboBox = new CommonComboBox(this, FieldContainer);
                return comboBox;
            }
        }

        public AutoCompleteList AutoCompleteList {
            get
            {
                if (autoCompleteList == null) autoCompleteList = new AutoCompleteList(this);
                return autoCompleteList;
            }
        }
    }
}
