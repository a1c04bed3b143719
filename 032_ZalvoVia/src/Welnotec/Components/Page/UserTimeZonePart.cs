/*
 * Settings for a user time zone page part: three CSS classes, one each for its text box, arrow
 * button and save button. All three are grouped under View and Css Classes in the property editor,
 * with the same sort order and the same dropdown editor fed by CssClassList. Each setter stores
 * its value and raises a change notification even when the value is unchanged. Nothing else is
 * stored or computed here, and each class stays null until it is assigned.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
    public class UserTimeZonePart : SilverPart
    {
        private string textBoxCssClass;

        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass
        {
            get
            {
                return textBoxCssClass;
            }
            set
            {
                this.textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        private string arrowButtonCssClass;

        [WritableValue]
        [PropertyClassification(-5, "Arrow Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ArrowButtonCssClass
        {
            get
            {
                return arrowButtonCssClass;
            }
            set
            {
                this.arrowButtonCssClass = value;
                OnPropertyChanged("ArrowButtonCssClass");
            }
        }

        private string saveButtonCssClass;

        [WritableValue]
        [PropertyClassification(-5, "Save Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string SaveButtonCssClass
        {
            get
            {
                return saveButtonCssClass;
            }
            set
            {
                this.saveButtonCssClass = value;
                OnPropertyChanged("SaveButtonCssClass");
            }
        }
    }
}
