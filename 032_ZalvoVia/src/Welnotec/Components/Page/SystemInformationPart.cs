/*
 * A system information page part with a single designer setting: a CSS class picked through a
 * dropdown editor fed by CssClassList. Every assignment raises a change notification.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
    public class SystemInformationPart : SilverPart
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }
    }//SystemInformationPart
}
