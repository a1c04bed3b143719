using System;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Attributes.Validation;
using TorveNor.Design.Validation.Constraints;
using NorbeTix.UI.Core;

namespace Welnotec.Components {
    /// <summary>
    /// Used to display a toggle button on the form
    /// </summary>
    public class SilverToggleButton : DataContentBase<Object, bool>
    {

        #region Toggle Button Setup

        /// <summary>
        /// Hidden from the designer. The auto-property still stores and saves whatever value is
        /// set.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get; set; }

        /// <summary>
        /// Text to show when the button value is true
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "True Text", "Toggle Button Setup")]
        public string TrueText
        {
            set
            {
                this.trueText = value;
                this.OnPropertyChanged("TrueText");
            }
            get { return this.trueText; }
        }
        /// <summary>
        /// Shown while the value is true. Defaults to "True" until it is configured.
        /// </summary>
        private string trueText = "True";

        /// <summary>
        /// Text to show when the button value is false
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "False Text", "Toggle Button Setup")]
        public string FalseText
        {
            set
            {
                this.falseText = value;
                this.OnPropertyChanged("FalseText");
            }
            get { return this.falseText; }
        }
        private string falseText = "False";

        /// <summary>
        /// This is the default value of the data from this input if not specified otherwise
        /// </summary>
        [ClientOption]
        [PropertyClassification(7, "Is Checked", "Toggle Button Setup")]
        [WritableValue]
        public override bool DefaultValue
        {
            set
            {
                base.DefaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
            get
            {
                return base.DefaultValue;
            }
        }

       #endregion

        #region View

        /// <summary>
        /// The css class for the toggle button.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class","View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass{
            set{
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
            get{ return this.cssClass; }
        }
        private string cssClass;

        #endregion

        #region Validation Settings

        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            set
            {
                base.OverrideRequiredMessage = value;
            }
            get { return base.OverrideRequiredMessage; }
        }

        #endregion
    }
}
