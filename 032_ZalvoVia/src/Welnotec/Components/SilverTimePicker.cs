/*
 * Configures a time entry field whose data value is a TimeSpan. The rest is design-time settings
 * for the text box, arrow, clock and dropdown CSS classes and the label font. The Time property is
 * the visible editor for the inherited DefaultValue, which is hidden but still sent to the client.
 * Most setters store a field and raise a change notification. The font flag also notifies
 * LabelAttributes, because that getter depends on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components {
    /// <summary>
    /// Displays a textbox for entering a time
    /// </summary>
    public class SilverTimePicker : DataContentBase<Object, TimeSpan>
    {

        #region Time Data
        [PropertyClassification(0, "Time", "Time Data")]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public TimeSpan Time
        {
            // Time has no field of its own. Reading or writing it goes straight through
            // DefaultValue, so both always hold the same TimeSpan.
            get { return this.DefaultValue; }
            set { this.DefaultValue = value; }
        }


        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public override TimeSpan DefaultValue
        {
            // The override adds only attributes, marking the value as a client option and writable
            // while hiding it. Storage stays in the base class.
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }
        #endregion

        #region View

        /// <summary>
        /// Gets/sets the css class name of the textbox
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        [ClientOption]
        public string TextBoxCssClass
        {
            get
            {
                return this.textBoxCssClass;
            }
            set
            {
                // The CSS class setters here have no equality check, so every assignment raises a
                // notification, even when the value is the same.
                this.textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");
            }
        }
        private string textBoxCssClass;

        /// <summary>
        /// Gets/sets the css class name of the up arrow
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Up Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        [ClientOption]
        public string UpArrowCssClass
        {
            get
            {
                return this.upArrowCssClass;
            }
            set
            {
                this.upArrowCssClass = value;
                this.OnPropertyChanged("UpArrowCssClass");
            }
        }
        private string upArrowCssClass;

        /// <summary>
        /// Gets/sets the css class name of the down arrow
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Down Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        [ClientOption]
        public string DownArrowCssClass
        {
            get
            {
                return this.downArrowCssClass;
            }
            set
            {
                this.downArrowCssClass = value;
                this.OnPropertyChanged("DownArrowCssClass");
            }
        }
        private string downArrowCssClass;

        /// <summary>
        /// Gets/sets the css class name of the clock
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Clock Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        [ClientOption]
        public string ClockCssClass
        {
            get
            {
                return this.clockCssClass;
            }
            set
            {
                this.clockCssClass = value;
                this.OnPropertyChanged("ClockCssClass");
            }
        }
        private string clockCssClass;


        /// <summary>
        /// Gets/sets the css class name of the drop down list 
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "DropDown List Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        [ClientOption]
        public string DropDownListCssClass
        {
            get
            {
                return this.dropDownListCssClass;
            }
            set
            {
                this.dropDownListCssClass = value;
                this.OnPropertyChanged("DropDownListCssClass");
            }
        }
        private string dropDownListCssClass;

        /// <summary>
        /// Sets whether to use the font specified in the form
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            set
            {
                // LabelAttributes is passed as a second property name because its getter result
                // depends on useFormFont.
                this.ChangeProperty<bool>(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
            get { return this.useFormFont; }
        }
        private bool useFormFont = false;

        /// <summary>
        /// Gets or sets the Label Attributes
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The field is passed by ref, so GetLabelAttributes can read or replace the stored
                // attributes. The result depends on the useFormFont flag.
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }
        private LabelAttributes labelAttributes;


        #endregion

        #region Validation
        /// <summary>
        /// Sets whether to override the required message
        /// </summary>
        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            set
            {
                // The override only hides the property from the editor. Reads and writes go
                // straight to the base implementation.
                base.OverrideRequiredMessage = value;
            }
            get { return base.OverrideRequiredMessage; }
        }
        #endregion
    }
}
