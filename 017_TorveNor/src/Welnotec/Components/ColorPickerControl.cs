/*
 * Colour picker component whose value is a string. The constructor gives each instance a fresh
 * component id, the ColorPicker name and a requested size of 200 by 30. The display switches for
 * the pick icon, right-hand buttons and textbox are sent to the client. SetValue stores a new
 * string only when its converted form differs, and runtime validation reports a missing colour
 * only for a control that is required on an output.
 */
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    public class ColorPickerControl : DataContentBase<object, System.String>
    {
        #region Constructor

        public ColorPickerControl()
        {
            Initialize();
        }

        /// <summary>
        /// Each instance gets a new GUID as its component id, so two pickers do not share one.
        /// defaultComponentName is an inherited member, set here before it is copied to
        /// ComponentName.
        /// </summary>
        void Initialize()
        {
            defaultComponentName = "ColorPicker";
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = defaultComponentName;
            this.RequestedWidth = 200;
            this.RequestedHeight = 30;
        }

        #endregion

        /// <summary>
        /// An auto-property override has its own storage, so the base DefaultValue and StaticInput
        /// implementations are bypassed as well as hidden from the designer.
        /// </summary>
        [PropertyHidden]
        public override string DefaultValue { get; set; }

        [PropertyHidden]
        public override bool StaticInput { get; set; }

        /// <summary>
        /// On by default, like ShowRightButtons and ShowTextbox.
        /// </summary>
        bool showPickIcon =true;
        /// <summary>
        /// Indicates if show_pick icon is shown in the control
        /// </summary>
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(1, "Show Pick Icon", "View")]
        public bool ShowPickIcon
        {
            get { return this.showPickIcon; }
            set
            {
                this.showPickIcon = value;
                this.OnPropertyChanged("ShowPickIcon");
            }
        }

        bool showRightButtons = true;
        /// <summary>
        /// Indicates if show_right_buttons are shown in the color palette
        /// </summary>
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "Show Right Buttons", "View")]
        public bool ShowRightButtons
        {
            get { return this.showRightButtons; }
            set
            {
                this.showRightButtons = value;
                this.OnPropertyChanged("ShowRightButtons");
            }
        }

        bool showTextbox = true;
        /// <summary>
        /// Indicates if the textbox is shown in the control
        /// </summary>
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "Show Textbox", "View")]
        public bool ShowTextbox
        {
            get { return this.showTextbox; }
            set
            {
                this.showTextbox = value;
                this.OnPropertyChanged("ShowTextbox");
            }
        }

        /// <summary>
        /// Unlike the three switches above, CssClass carries no ClientOption attribute.
        /// </summary>
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get => this.cssClass;
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        protected override System.String GetValue()
        {
            return this.ValueObject as System.String;
        }

        /// <summary>
        /// Both sides pass through GetConvertedValue, whose string results are compared by value.
        /// Storing the same text again therefore returns false and leaves ValueObject untouched.
        /// </summary>
        protected override bool SetValue(System.String value)
        {
            if (this.GetConvertedValue(this.ValueObject) != this.GetConvertedValue(value))
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Null is folded into empty so that both count as no colour.
            string val = GetValue();
            if (val == null)
            {
                val = string.Empty;
            }
            // A null array from the base is treated as no issues.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // An issue is added only when the value is empty and RequiredOnOutputs names at least
            // one output, so an empty picker that is only optional passes.
            if (string.IsNullOrEmpty(val) && !TorveNor.Utilities.ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] er;
                // GetRuntimeErrorMessage supplies both the message and the extra strings passed as
                // the third argument.
                issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out er), er));
            }
            return issues.ToArray();
        }

    }
}
