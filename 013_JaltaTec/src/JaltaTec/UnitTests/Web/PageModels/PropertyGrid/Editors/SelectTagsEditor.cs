/*
 * Exposes a tag-selection editor as a combo box over the field container, created on first access
 * and reused afterwards.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class SelectTagsEditor : BaseEditor
    {
        private CommonComboBox comboBox = null;

        public SelectTagsEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        public CommonComboBox ComboBox
        {
            get
            {
                if (comboBox == null)
                    comboBox = new CommonComboBox(this, FieldContainer);
                return comboBox;
            }
        }
    }
}
