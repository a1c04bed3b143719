/*
 * Adds rich text box settings to FolderDataSilverPart: whether to show a full-view button, that
 * button's caption, text wrapping and a CSS class. Each setter stores the value and raises
 * OnPropertyChanged with the property's name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataRichTextBoxPart : FolderDataSilverPart
    {
        /// <summary>
        /// The button starts hidden. Its caption defaults to "Show control full screen" and is kept
        /// even while ShowButton is false.
        /// </summary>
        private bool showButton = false;
        private string buttonText = "Show control full screen";
        private bool wrapping;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(4, "Show Full View Button", "Data Settings")]
        public bool ShowButton
        {
            get { return showButton; }
            set
            {
                showButton = value;
                OnPropertyChanged("ShowButton");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Button Text", "Data Settings")]
        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                buttonText = value;
                OnPropertyChanged("ButtonText");
            }
        }

        /// <summary>
        /// Wrapping takes order 3, after the base class's Data Name, Can Be Deleted and Read Only
        /// at 0, 1 and 2 in "Data Settings". The show-button pair follows at 4 and 5. Wrapping is
        /// false until set.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Wrapping", "Data Settings")]
        public bool Wrapping
        {
            get { return wrapping; }
            set
            {
                wrapping = value;
                OnPropertyChanged("Wrapping");
            }
        }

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
