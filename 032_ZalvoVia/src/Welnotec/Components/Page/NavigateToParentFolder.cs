/*
 * Configurable button with horizontal and vertical label alignment and a CSS class. Both alignment
 * getters translate the enum's Default member into a concrete value, Right and Middle, while the
 * stored field keeps Default. As a result, an unset part and one explicitly set to Default read
 * back the same.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page
{
    public class NavigateToParentFolder : ConfigurableButton
    {
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;


        [WritableValue]
        [PropertyClassification(0, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // Setting Default and reading it back gives Right, not Default, so code that
                // compares the getter's result to Default never finds a match; any other stored
                // value passes through unchanged.
                if (this.alignment == LabelAlignment.Default)
                    return LabelAlignment.Right;
                return this.alignment;
            }
            set
            {
                this.alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // The same mapping applies on the vertical axis: a stored Default reads back as
                // Middle.
                if (this.labelVerticalAlignment == LabelVerticalAlignment.Default)
                    return LabelVerticalAlignment.Middle;
                return this.labelVerticalAlignment;
            }
            set
            {
                this.labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }


        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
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
