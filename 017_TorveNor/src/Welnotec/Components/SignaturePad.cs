/*
 * A designer form component that stores one SignaturePadInfo value and exposes appearance options
 * tagged as client options. The value lives in ValueObject and is read and written through
 * GetValue and SetValue. ServerData and ClientData exchange it keyed by DataName, while the
 * server-state methods key it by ComponentId. SetServerData and GetServerData simply route through
 * the ServerData property. Design-time validation demands a DataName, and runtime validation
 * reports a missing signature only when RequiredOnOutputs is non-empty.
 */
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnotec.Components
{
    public class SignaturePad : DataContentBase<object, SignaturePadInfo>, IControlDataToClientDataConverter
    {
        private bool showClearBtn;
        private bool showUndoBtn;
        private string cssClass;
        /// <summary>
        /// Defaults give a colour background of white and a grey border one unit wide.
        /// </summary>
        private SignaturePadBackgroundType backgroundType = SignaturePadBackgroundType.Color;
        private DesignerColor backgroundColor = new DesignerColor() { ColorName = "#FFFFFF" };
        private DesignerColor borderColor = new DesignerColor() { ColorName = "#C2C2C2" };
        private double borderWidth = 1;

        public SignaturePad()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each instance gets a fresh GUID, and that GUID is the key used by GetServerStateData
            // and SetServerStateData.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Signature Pad";
            this.RequestedWidth = 150;
            this.RequestedHeight = 50;
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override SignaturePadInfo DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [PropertyHidden]
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
            }
        }
        [PropertyHidden]
        public override KeyTriggerDefinition[] KeyTriggers { get; set; }

        public override FormTriggerType[] ProvidedEvents { get; }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Show Clear Button", "Common Properties")]
        public bool ShowClearBtn
        {
            get { return showClearBtn; }
            set
            {
                showClearBtn = value;
                OnPropertyChanged("ShowClearBtn");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Show Undo Button", "Common Properties")]
        public bool ShowUndoBtn
        {
            get { return showUndoBtn;}
            set
            {                
                showUndoBtn = value;
                OnPropertyChanged("ShowUndoBtn");
            }
        }

        [ClientOption]
        [PropertyClassification(00, "Background type", "View")]
        [WritableValue]
       
        public SignaturePadBackgroundType BackgroundType
        {
            get 
            {
                return this.backgroundType;
            }
            set 
            {
                this.backgroundType = value;
                OnPropertyChanged("BackgroundType");
            }
        }

        /// <summary>
        /// Has no backing field and is derived entirely from backgroundType.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public bool TransparentBackground
        {
            get
            {
                return backgroundType == SignaturePadBackgroundType.Transparent ;
            }

            set
            {
                // True forces Transparent. False only falls back to Color when the type is
                // currently Transparent, so any other type is left as it is.
                if (value == true) {
                    this.backgroundType = SignaturePadBackgroundType.Transparent;
                } else if (this.backgroundType == SignaturePadBackgroundType.Transparent)
                {
                    this.backgroundType = SignaturePadBackgroundType.Color;
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(100, "Background color", "View")]
        [PropertyHiddenByValue("BackgroundType", SignaturePadBackgroundType.Color, false)]
        [ColorPickerEditor(false, false)]
        public DesignerColor BackgroundColor
        {
            get { return this.backgroundColor; }
            set 
            {
                this.backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(150, "Border width", "View")]
        public double BorderWidth
        {
            get { return this.borderWidth; }
            set
            {
                // Compares the raw input before clamping. If the width is already 0, setting -3
                // still stores 0 and raises a notification.
                if(this.borderWidth == value)
                {
                    return;
                }

                // NaN, infinities and negatives are clamped to 0. For example, -2.5 is stored as 0
                // and 3 stays 3.
                this.borderWidth = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                OnPropertyChanged("BorderWidth");
            }
        }

        /// <summary>
        /// The PropertyHiddenByValue attribute ties this property's visibility to BorderWidth being
        /// 0.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(200, "Border color", "View")]
        [PropertyHiddenByValue("BorderWidth", 0d, true)]
        [ColorPickerEditor(false, false)]
        public DesignerColor BorderColor
        {
            get { return this.borderColor; }
            set
            {
                this.borderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        protected override SignaturePadInfo GetValue()
        {
            // A direct cast: a null ValueObject yields null, while an object of another type
            // throws InvalidCastException.
            return (SignaturePadInfo)this.ValueObject;
        }

        protected override bool SetValue(SignaturePadInfo imageData)
        {
            // Null is rejected with false and the previous value is kept.
            if (imageData != null) { 
                ValueObject = imageData;
                return true;
            }
            return false;
        }

        #region IControlDataToClientDataConverter members
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // A new single-entry dictionary is built on every read, so changing the returned
                // dictionary does not affect the component.
                return new Dictionary<string, object>() { { this.DataName, this.GetValue() } };
            }
            set
            {
                if (value == null)
                    return;

                // The input is applied only when DataName is non-empty and is present as a key. It
                // is then wrapped in a FormDataDictionary for SetControlValue.
                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    this.SetControlValue(new FormDataDictionary(value));
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                return new DataPair[] { new DataPair(DataName, GetValue()) };
            }
            set
            {
                // Takes the first pair whose Name matches DataName. Pairs with other names are
                // ignored.
                var pair = value.FirstOrDefault(t => t.Name == DataName);
                if (pair != null)
                    this.ValueObject = (SignaturePadInfo)pair.OutputValue;
            }
        }
        #endregion

        #region validation
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            if (String.IsNullOrEmpty(this.DataName))
                issues.Add(new ValidationIssue(this.DataName, "Data Name cannot be empty", null, BreakLevel.Fatal, "DataName"));
            return issues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // The base result may be null, so it is coalesced to an empty array before copying.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            SignaturePadInfo value = this.GetValue();
            // A null value, or DataJSON shorter than 5 characters, counts as no signature.
            if (value == null || value.DataJSON.Length < 5)
            {
                if (!ArrayUtilities.IsEmpty(RequiredOnOutputs))
                {
                    issues.Add(new ValidationIssue(this, "Signature Required"));
                }
            }
            return issues.ToArray();
        }
        #endregion

        #region IFormStateDataContainer members
        public DataPair[] GetServerStateData()
        {
            // Keyed by ComponentId rather than DataName, unlike ServerData and ClientData.
            return new DataPair[] { new DataPair(this.ComponentId, this.GetValue()) };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // The "as" cast turns a wrong-typed entry into null, which SetValue rejects, so the
            // current value stays.
            if (serverStateData.ContainsKey(this.ComponentId))
                SetValue(serverStateData[this.ComponentId] as SignaturePadInfo);
        }
        #endregion

        #region Data service members

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Returns true even when the ServerData setter ignored the input because it was null
            // or had no DataName key.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            // Each call returns a newly built dictionary.
            return this.ServerData;
        }
        #endregion
    }
}
