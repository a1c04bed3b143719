/*
 * Gives a contact information page part a single designer setting: a CSS class chosen from
 * CssClassList.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Page;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    public class ContactInfoSilverPart : Plugin
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // Stores the value and raises the inherited OnPropertyChanged through nameof on
                // every assignment, without comparing it with the previous value.
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }
    }
}
