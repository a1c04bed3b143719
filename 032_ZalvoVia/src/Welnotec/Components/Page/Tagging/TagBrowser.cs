/*
 * Tag browser part whose only setting is a CSS class picked from the CSS class dropdown. Each
 * assignment raises OnPropertyChanged("CssClass"), even when the value does not change.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.Tagging
{
    public class TagBrowser : SilverPart
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
