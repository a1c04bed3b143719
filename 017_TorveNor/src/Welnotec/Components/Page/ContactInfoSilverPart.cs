/*
 * A page part built on SilverPart that adds one writable CSS class setting, which the designer
 * offers as a dropdown list sourced from CssClassList.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page
{

    public class ContactInfoSilverPart : SilverPart
    {
        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return this.cssClass; }
            // Every assignment, even one that repeats the current value, passes "CssClass" to the
            // inherited OnPropertyChanged.
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
