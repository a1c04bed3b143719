/*
 * Defines a toggle button form component whose value is a nullable bool. Two-state buttons read an
 * unset value as false, while three-state buttons keep null as a third state with its own
 * NoneText. Designer settings for the initial state all go through DefaultValue, and IsChecked and
 * IsNullableChecked are two views of it, one per mode. The live value lives in ToggleValue:
 * GetValue reads it, SetValue replaces it only on a real change, and ControlValues publishes it
 * under DataName. Validation drops base issues tied to the required- and optional-on-outputs
 * properties.
 */
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class SilverToggleButton : DataContentBase<object, bool?>, IActionableFormComponent, ITranslate
    {
        [PropertyHidden]
        public override bool StaticInput
        {
            get; set;
        }

        [WritableValue]
        [PropertyClassification(40, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                this.ChangeProperty(ref translate, value, new[] { "Translate" });
            }
        }
        bool translate = false;

        [TranslateValue]
        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "True Text", new[] { "Toggle Button Setup" })]
        public string TrueText
        {
            get { return trueText; }
            set
            {
                trueText = value;
                OnPropertyChanged("TrueText");
            }
        }
        string trueText = "True";

        [TranslateValue]
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "False Text", new[] { "Toggle Button Setup" })]
        public string FalseText
        {
            get { return falseText; }
            set
            {
                falseText = value;
                OnPropertyChanged("FalseText");
            }
        }
        string falseText = "False";

        [ClientOption]
        [WritableValue]
        [BooleanPropertyHidden("IsThreeState", false)]
        [PropertyClassification(7, "None Text", new[] { "Toggle Button Setup" })]
        public string NoneText
        {
            get { return noneText; }
            set
            {
                noneText = value;
                OnPropertyChanged("NoneText");
            }
        }
        string noneText = "None";

        [PropertyHidden]
        [ClientOption]
        [WritableValue]
        public override bool? DefaultValue {
            get
            {
                // In two-state mode a null default collapses to false, so a base value of null
                // reads as false. In three-state mode the value is returned unchanged, so null
                // stands for the None state.
                return IsThreeState ? base.DefaultValue : base.DefaultValue.GetValueOrDefault();
            }
            set
            {
                base.DefaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        [PropertyClassification(8, "Is Checked", new[] { "Toggle Button Setup" })]
        [BooleanPropertyHidden("IsThreeState", true)]
        public bool IsChecked {
            // Shares its display name and slot 8 with IsNullableChecked below, with opposite
            // IsThreeState hiding. Both properties write DefaultValue.
            get
            {
                return DefaultValue.GetValueOrDefault();
            }
            set
            {
                // Going through the DefaultValue setter also raises DefaultValue's own
                // notification.
                this.DefaultValue = value;
                OnPropertyChanged("IsChecked");
            }
        }

        [PropertyClassification( 8, "Is Checked", new[] { "Toggle Button Setup" })]
        [BooleanPropertyHidden("IsThreeState", false)]
        public bool? IsNullableChecked
        {
            get
            {
                return DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
                OnPropertyChanged("IsNullableChecked");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Is Three State", new[] { "Behavior" })]
        public bool IsThreeState
        {
            get
            {
                return this.isThreeState;
            }
            set
            {
                // Changing the mode does not rewrite DefaultValue: a stored null remains and only
                // reads as false while the button is two-state.
                this.isThreeState = value;
                OnPropertyChanged("IsThreeState");
            }
        }
        bool isThreeState = false;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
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
                OnPropertyChanged("CssClass");
            }
        }
        string cssClass;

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


        private bool? ToggleValue
        {
            get;
            set;
        }

        public SilverToggleButton()
        {
            this.Initialize();
        }

        void Initialize()
        {
            this.ComponentId = System.Guid.NewGuid().ToString();
            this.ComponentName = "ToggleButton";
            this.RequestedWidth = 130;
            this.RequestedHeight = 30;
        }

        public override bool ReadFromDefaultValue
        {
            get
            {
                // Three-state buttons always take their initial value from DefaultValue; two-state
                // buttons follow the base rule.
                return this.IsThreeState ? true : base.ReadFromDefaultValue;
            }
        }

        protected override bool? GetValue()
        {
            return this.ToggleValue;
        }

        protected override bool SetValue(bool? value)
        {
            // Both the current and the new value pass through the same conversion before
            // comparing, so values that convert equally do not count as a change.
            bool? convertedValue = this.GetConvertedValue(this.ToggleValue);
            bool? convertedValue2 = this.GetConvertedValue(value);
            // A change needs either a different value or a different null-ness. For example, null
            // versus false gives equal GetValueOrDefault results but different HasValue, so it
            // counts as a change.
            if (convertedValue.GetValueOrDefault() != convertedValue2.GetValueOrDefault() || convertedValue.HasValue != convertedValue2.HasValue)
            {
                // The raw incoming value is stored, not the converted one.
                this.ToggleValue = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                // Exactly one pair, keyed by DataName and carrying the current ToggleValue, which
                // may be null.
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[]
                {
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName, this.GetValue())
                };
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Removes issues whose ReferenceProperty is RequiredOnOutputs or OptionalOnOutputs and
            // passes all other base issues through unchanged.
            return base.GetValidationIssues()
                .Where<ValidationIssue>(x => x.ReferenceProperty != "RequiredOnOutputs" && x.ReferenceProperty != "OptionalOnOutputs")
                .ToArray<ValidationIssue>();
        }
    }
}
