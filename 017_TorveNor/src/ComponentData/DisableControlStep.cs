/*
 * Disables one form control by writing the configured flag under "DisabledAndHideValue". The
 * control receives the flag's value rather than a fixed true, so the same write also carries
 * whether its value is hidden.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ComponentData
{
    [Writable]
    public class DisableControlStep : BaseSimpleFormControlStep
    {
        public const string STEP_LABEL = "Disable Control";
        public const string STEP_ID = "disable";

        [WritableValue]
        private bool hideValueWhenControlIsDisabled = false;
        [PropertyClassification(10, "Hide Value When Control Is Disabled", "Behavior")]
        public bool HideValueWhenControlIsDisabled
        {
            get
            {
                return hideValueWhenControlIsDisabled;

            }
            set
            {
                hideValueWhenControlIsDisabled = value;
                // Notifies listeners so the bound property is refreshed after the flag changes.
                this.OnPropertyChanged("HideValueWhenControlIsDisabled");
            }
        }

        public override object Value { get { return HideValueWhenControlIsDisabled; } }
        public override string Key { get { return "DisabledAndHideValue"; } }
    }
}
