/*
 * Defines a numeric spinner form component that holds its value as a double in ValueObject and
 * bounds it with integer Minimum and Maximum settings. Designer properties raise change
 * notifications. Minimum, Maximum and InitialValue each notify all three, so views bound to any of
 * them refresh together. InitialValue is only a view onto DefaultValue, which forwards to the base
 * class. Values move through three channels: ServerData and GetServerData/SetServerData keyed by
 * DataName, ClientData as DataPair arrays keyed by DataName, and server state keyed by
 * ComponentId. Design-time validation adds fatal issues for inconsistent bounds.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData;
using NorbeTix.UI.Utilities;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
    /// <summary>
    /// Summary description for NumberSpinner
    /// </summary>
    public class SilverNumberSpinner : DataContentBase<object, double>, IControlDataToClientDataConverter, IRaiseValueChangeEventOnExit
    {
        int minimum;
        int decimalPlaces;
        bool isEditable;
        bool useFormFont;
        LabelAttributes labelAttributes;
        string textBoxCssClass;
        string upArrowCssClass;
        string downArrowCssClass;
        
        public SilverNumberSpinner()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each instance gets a new GUID string as ComponentId, which is the key used by the
            // server-state methods, and a default size of 200 by 25.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Number Spinner";

            this.RequestedWidth = 200;
            this.RequestedHeight = 25;

            // LabelAttributes starts non-null here because its getter passes this field by
            // reference to GetLabelAttributes.
            labelAttributes = new LabelAttributes();
        }

        #region Properties
        /// <summary>
        /// StaticInput is a plain auto-property hidden from the property grid, so its reads and
        /// writes stay on this class and do not reach the base StaticInput.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to int.MaxValue, so with the default Minimum of 0 the range has no practical
        /// upper bound until one is set.
        /// </summary>
        int maximum = int.MaxValue;

        [ClientOption]
        [PropertyClassification(5, "Minimum", "Spinner Data")]
        [WritableValue]
        public int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                // Notifies Maximum and InitialValue as well, so anything bound to the related
                // spinner bounds refreshes along with Minimum.
                minimum = value;
                OnPropertyChanged("Minimum");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("InitialValue");
            }
        }

        [ClientOption]
        [PropertyClassification(6, "Maximum", "Spinner Data")]
        [WritableValue]
        public int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
                OnPropertyChanged("InitialValue");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Initial Value", "Spinner Data")]
        public double InitialValue
        {
            get
            {
                // InitialValue stores nothing itself; it reads and writes DefaultValue, so the two
                // always agree.
                return this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
                OnPropertyChanged("InitialValue");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override double DefaultValue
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

        /// <summary>
        /// Step size defaults to 1; the NumberAboveRule(0) attribute on the property ties it to a
        /// lower bound of 0.
        /// </summary>
        double increment = 1;

        [ClientOption]
        [PropertyClassification(8, "Increment", "Spinner Data")]
        [WritableValue]
        [NumberAboveRule(0)]
        public double Increment
        {
            get
            {
                return increment;
            }
            set
            {
                increment = value;
                this.OnPropertyChanged("Increment");
            }
        }

        [ClientOption]
        [PropertyClassification(9, "Decimal Places", "Spinner Data")]
        [WritableValue]
        public int DecimalPlaces
        {
            get
            {
                // The getter caps the stored value at 20 and writes the cap back, so setting 25
                // reads back as 20; negative values pass through unchanged.
                if (decimalPlaces > 20)
                    decimalPlaces = 20;
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
                OnPropertyChanged("DecimalPlaces");
            }
        }

        [ClientOption]
        [PropertyClassification(10, "IsEditable", "Spinner Data")]
        [WritableValue]
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // GetLabelAttributes receives the useFormFont flag and the backing field by
                // reference, so it may replace the stored instance while reading.
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // ChangeProperty is given both names because LabelAttributes reads useFormFont in
                // its getter, so toggling the form font changes what LabelAttributes returns.
                this.ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "LabelAttributes" });
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass
        {
            get
            {
                return textBoxCssClass;
            }
            set
            {
                textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Up Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string UpArrowCssClass
        {
            get
            {
                return upArrowCssClass;
            }
            set
            {
                upArrowCssClass = value;
                this.OnPropertyChanged("UpArrowCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Down Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string DownArrowCssClass
        {
            get
            {
                return downArrowCssClass;
            }
            set
            {
                downArrowCssClass = value;
                this.OnPropertyChanged("DownArrowCssClass");
            }
        }

        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            get
            {
                return base.OverrideRequiredMessage;
            }
            set
            {
                base.OverrideRequiredMessage = value;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit
        {
            get;
            set;
        }

        #endregion

        protected override double GetValue()
        {
            // The raw ValueObject goes through GetConvertedValue to produce the double exposed to
            // callers.
            return GetConvertedValue(ValueObject);
        }

        protected override bool SetValue(double value)
        {
            // Both sides are converted before they are compared. The stored object is replaced,
            // and true returned, only when the converted values differ; setting 3 while 3 is held
            // returns false and leaves ValueObject alone.
            if (GetConvertedValue(ValueObject) != GetConvertedValue(value))
            {
                ValueObject = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // A new single-entry dictionary is built on each read, keyed by DataName with the
                // current converted value.
                return new Dictionary<string, object>
                {
                    {this.DataName , this.GetValue()}
                };
            }
            set
            {
                // Null input, or a dictionary without this component's DataName, leaves the value
                // untouched.
                if (value == null)
                    return;

                if (value.ContainsKey(this.DataName))
                {
                    // The whole dictionary is wrapped in a FormDataDictionary and handed to
                    // SetControlValue, which does the actual assignment.
                    SetControlValue(new FormDataDictionary(value));
                }
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                return new DataPair[] 
                {
                    new DataPair(this.DataName, this.GetValue())
                };
            }
            set
            {
                if (value == null)
                    return;

                // Only the first pair whose Name matches DataName is used; any later pairs with
                // the same name are ignored.
                var dataPair = value.FirstOrDefault(s => s.Name == this.DataName);

                // OutputValue is written straight to ValueObject, without the change comparison
                // that SetValue performs.
                if (dataPair != null)
                    this.ValueObject = dataPair.OutputValue;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Base issues are copied first, and a null result from the base is treated as no
            // issues.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // This check and the next test the same condition, so an invalid pair yields one fatal
            // issue on Minimum and one on Maximum; for example, Minimum 10 with Maximum 10 gives
            // two issues.
            if (this.Minimum >= this.Maximum)
            {
                issues.Add(new ValidationIssue(this.Minimum, "Minimum cannot be greater than or equal to Maximum", null, TorveNor.BreakLevel.Fatal, "Minimum"));
            }
            if (this.Maximum <= this.Minimum)
            {
                issues.Add(new ValidationIssue(this.Maximum, "Maximum cannot be less than or equal to Minimum", null, TorveNor.BreakLevel.Fatal, "Maximum"));
            }
            if (this.DecimalPlaces > 20)
            {
                issues.Add(new ValidationIssue(this.DecimalPlaces, "Please enter a value between 0 and 20", null, TorveNor.BreakLevel.Fatal, "DecimalPlaces"));
            }
            return issues.ToArray();
        }

        public DataPair[] GetServerStateData()
        {
            // Server state is keyed by ComponentId rather than DataName, so it stays tied to this
            // component instance even if DataName changes.
            return new DataPair[]
            {
                new DataPair(ComponentId, GetValue())
            };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                // The stored entry must be a boxed double because the cast unboxes it directly; a
                // missing key leaves the value as it is.
                var val = (double)serverStateData[ComponentId];
                // SetValue assigns only when the converted value differs, and its result is
                // discarded here.
                this.SetValue(val);
            }
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Always reports success, because the ServerData setter silently ignores null or
            // non-matching input.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            // Returns a freshly built dictionary on each call, so editing it does not change the
            // component's value.
            return this.ServerData;
        }
    }
}
