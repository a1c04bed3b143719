/*
 * A rich text box page component with four settings: a full-view button flag, that button's text,
 * wrapping, and a CSS class. Each setter stores the new value and then raises a property-changed
 * notification under the property's own name. The constructor gives the component its name and
 * copies that name into its title.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataRichTextBoxPart : FolderDataSilverPart
    {
        private bool showButton;
        private bool wrapping;
        private string cssClass;
        /// <summary>
        /// Starts with this default text, so the button has a label even if ButtonText is never
        /// set.
        /// </summary>
        private string buttonText = "Show control full screen";
        private bool ignoredLostFocus;
        [WritableValue]
        [PropertyClassification(4, "Show Full View Button", new[] { "Data Settings" })]
        public bool ShowButton
        {
            get { return showButton; }
            set
            {
                // The value is stored before the notification, so listeners that read ShowButton
                // see the new value.
                showButton = value;
                this.OnPropertyChanged(nameof(ShowButton));
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Button Text", new string[] { "Data Settings" })]
        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                buttonText = value;
                this.OnPropertyChanged(nameof(ButtonText));
            }
        }
        [WritableValue]
        [PropertyClassification(3, "Wrapping", new string[] { "Data Settings" })]
        public bool Wrapping
        {
            get { return wrapping; }
            set
            {
                wrapping = value;
                this.OnPropertyChanged(nameof(Wrapping));
            }
        }
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // There is no equality check, so assigning the same value still raises the
                // notification.
                cssClass = value;
                this.OnPropertyChanged(nameof(CssClass));
            }
        }
        public FolderDataRichTextBoxPart() : base()
        {
            ComponentName = "Rich Textbox";
            // Title is copied from ComponentName, so this line must come after the name is
            // assigned.
            Title = ComponentName;
        }
    }
}
