/*
 * Holds the designer settings of a part with a label and an image: a separate CSS class for each,
 * chosen from the CSS class dropdown. Each setter reports the change through OnPropertyChanged
 * with the property's name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.FolderData
{
    public class OpenChatPart : SilverPart
    {
        /// <summary>
        /// Both fields stay null until the designer assigns them.
        /// </summary>
        private string labelCssClass;
        private string imageCssClass;
        private string cssClass;
        
        [WritableValue]
        [PropertyClassification(-5, "Label Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string LabelCssClass
        {
            get { return labelCssClass; }
            set
            {
                labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Image Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ImageCssClass
        {
            get { return imageCssClass; }
            set
            {
                imageCssClass = value;
                OnPropertyChanged("ImageCssClass");
            }
        }

     
    }
}
