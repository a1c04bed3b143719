using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Newtonsoft.Json;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
    /// <summary>
    /// CompositeLabel is a label display that shows the raw label value set in its label placeholder.
    /// </summary>
    /// <seealso cref="SilverLabel" />
    public class CompositeLabel : SilverLabel
    {
        /// <summary>
        /// Gets or sets the label for.
        /// </summary>
        /// <value>
        /// The label for.
        /// </value>
        [PropertyHidden]
        public override string LabelFor
        {
            get => base.LabelFor;
            set => base.LabelFor = value;
        }

        /// <summary>
        /// Gets or sets the source validation control.
        /// </summary>
        /// <value>
        /// The source validation control.
        /// </value>
        [PropertyHidden]
        public override string SourceValidationControl
        {
            get => base.SourceValidationControl;
            set => base.SourceValidationControl = value;
        }

        /// <summary>
        /// Gets or sets the label asterisk flag.
        /// </summary>
        /// <value>
        /// The label asterisk flag.
        /// </value>
        [PropertyHidden]
        public override Welnotec.Components.LabelAsterisk LabelAsterisk
        {
            get => base.LabelAsterisk;
            set => base.LabelAsterisk = value;
        }

        /// <summary>
        /// Gets or sets the CSS class of the control.
        /// </summary>
        /// <value>
        /// The CSS class of the control.
        /// </value>
        [PropertyHidden]
        public override string CssClass
        {
            get => base.CssClass;
            set
            {
                base.CssClass = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [use form font].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use form font]; otherwise, <c>false</c>.
        /// </value>
        [PropertyHidden]
        public override bool UseFormFont
        {
            get => base.UseFormFont;
            set => base.UseFormFont = value;
        }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        [PropertyHidden]
        public override LabelAttributes Attributes
        {
            get => base.Attributes;
            set => base.Attributes = value;
        }

        /// <summary>
        /// Sets the quick edit value.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void SetQuickEditValue(string value)
        {
            base.SetQuickEditValue(value);
            // The base quick edit runs before the shared helper, so the helper sees the already
            // updated label.
            CompositeControlHelper.SetQuickEditValue(this, value);
        }

        /// <summary>
        /// Gets or sets the label CSS class.
        /// </summary>
        /// <value>
        /// The label CSS class.
        /// </value>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Label Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass
        {
            get => this.labelCssClass;
            set
            {
                this.labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

        /// <summary>
        /// The label CSS class.
        /// </summary>
        private string labelCssClass;
    }
}
