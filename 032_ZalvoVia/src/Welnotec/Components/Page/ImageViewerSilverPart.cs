/*
 * Page part whose only setting is a CSS class chosen from the list named CssClassList; the setter
 * stores the value and then raises a change notification named CssClass, so the stored value is
 * current when listeners run.
 */
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class ImageViewerSilverPart : SilverPart
    {

        private string cssClass;
        [WritableValue]
        [PropertyClassificationAttribute(-5, "Css Class", "View")]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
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
