/*
 * Designer image component with a CSS class and horizontal and vertical alignment, all sent to the
 * client as options. It inherits data-name mapping from ContentBase<object>, so form rules still
 * see its value as "Value". ConsumeData ignores the dictionary it receives, and InputData returns
 * null, so the component declares no input data.
 */
namespace Welnotec.Components
{
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;

    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Flow.Mapping;
    using System.Collections.Generic;

    public class CurrentLogoSilverImage : ContentBase<object>
    {
        private string cssClass;

        private LabelAlignment alignment = LabelAlignment.Left;

        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        [ClientOption]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                // This setter and the vertical alignment setter raise the change event on every
                // set, even when the value is unchanged.
                this.alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        [ClientOption]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return this.labelVerticalAlignment;
            }
            set
            {
                this.labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
        }

        /// <summary>
        /// A plain auto-property; ConsumeData does not set it, so it holds whatever was last
        /// assigned.
        /// </summary>
        public object ConsumeDataReturnValue { get; set; }

        public DataDescription[] InputData => null;
    }
}
