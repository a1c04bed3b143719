/*
 * Page part whose only setting is a CSS class from the list named CssClassList; its setter stores
 * the value and then raises a change notification named CssClass, without comparing against the
 * old value.
 */
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class PropertyGridEditorSilverPart : SilverPart
    {
        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
