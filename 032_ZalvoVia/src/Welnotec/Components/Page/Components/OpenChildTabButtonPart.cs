/*
 * Holds the designer settings of a button part: its caption, the horizontal and vertical label
 * alignment, and a CSS class picked from a dropdown. Each setter stores the value and raises
 * OnPropertyChanged with the property's name, even when the value is unchanged. The alignment
 * getters replace the Default enum value with a concrete one when read.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.Components
{
    [Writable]
    public class OpenChildTabButtonPart : SilverPart
    {

        /// <summary>
        /// The caption starts as "Open Child Tab", so the part has a caption before ButtonText is
        /// ever assigned.
        /// </summary>
        [WritableValue]
        private string buttonText = "Open Child Tab";
        
        private LabelAlignment horizontalAlignment;
        private LabelVerticalAlignment labelVerticalAlignment;
        private string cssClass;

        [PropertyClassification(1, "Button Text", "View")]
        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                buttonText = value;
                OnPropertyChanged("ButtonText");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Horizontal Alignment", "View")]
        public LabelAlignment HorizontalLabelAlignment
        {
            // Only the read is mapped. The field keeps Default, so setting LabelAlignment.Default
            // raises a change and yet reads back as Left; any other value is returned as stored.
            get
            {
                if (horizontalAlignment == LabelAlignment.Default)
                    return LabelAlignment.Left;
                else
                    return horizontalAlignment;
            }
            set
            {
                horizontalAlignment = value;
                OnPropertyChanged("HorizontalLabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            // Same mapping for the vertical axis: a stored Default reads back as Middle, and any
            // other value reads back as itself.
            get
            {
                if (labelVerticalAlignment == LabelVerticalAlignment.Default)
                    return LabelVerticalAlignment.Middle;
                else
                    return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get{ return cssClass;}
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

    }
}
