/*
 * Page part holding label alignment settings and a CSS class. The alignment getters replace a
 * stored Default with Right horizontally and Middle vertically, leaving the field itself as
 * Default. Listeners notified of a change to Default therefore read back the concrete value rather
 * than the one that was set. Both alignment settings are classified under Common, while the CSS
 * class sits under View.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
    public class NavigateToParentProcessPart : SilverPart
    {

        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;

        [WritableValue]
        [PropertyClassification(0, "Alignment", "Common")]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // Only Default is remapped; any other stored member is returned as is.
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
        [PropertyClassification(1, " Vertical Alignment", "Common")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // Vertical counterpart: a stored Default reads back as Middle, and other members
                // pass through.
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
