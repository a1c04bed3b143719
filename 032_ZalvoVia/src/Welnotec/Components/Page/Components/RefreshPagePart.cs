/*
 * A ConfigurableButton subclass that adds horizontal and vertical label alignment and a CSS class
 * to the base text, image and button type. Setters store the value and raise OnPropertyChanged
 * with the property's name. Getters turn a stored Default alignment into Left or Middle.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.Components
{
    public class RefreshPagePart : ConfigurableButton
    {
        private LabelAlignment horizontalAlignment;
        private LabelVerticalAlignment labelVerticalAlignment;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(0, "Horizontal Alignment", "View")]
        public LabelAlignment HorizontalLabelAlignment
        {
            // Example: after HorizontalLabelAlignment = LabelAlignment.Default, the field holds
            // Default and the getter returns Left. Any other value is returned as stored.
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
            // Vertical counterpart: a stored Default becomes Middle when read, and other values
            // pass through.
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
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
 
    }
}
