/*
 * Configures a button derived from ConfigurableButton with a horizontal and vertical label
 * alignment and a CSS class. Each setter stores its value and raises a change notification. The
 * alignment getters swap Default for Left and Middle, while the fields themselves keep Default.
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
        private string cssClass;

        [WritableValue]
        [PropertyClassification(0, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            // A stored Default reads back as Left, and any other value reads back unchanged; the
            // stored field is never rewritten.
            get { return (LabelAlignment)((alignment == LabelAlignment.Default) ? LabelAlignment.Left : alignment); }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }


        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            // A stored Default reads back as Middle, and any other value reads back unchanged.
            get { return (LabelVerticalAlignment)((labelVerticalAlignment == LabelVerticalAlignment.Default) ? LabelVerticalAlignment.Middle : labelVerticalAlignment); }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }


        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }

            set
            {
                // Notifies on every assignment, even when the value is the same.
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
