/*
 * Uses the same key and flag as DisableControlStep, applied through BaseSimpleFormControlsStep to
 * every control in the input array. All of them receive one shared HideValueWhenControlIsDisabled
 * setting.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ComponentData
{
    [Writable]
    public class DisableMultipleControlsStep : BaseSimpleFormControlsStep
    {
        public const string STEP_LABEL = "Disable Multiple Controls";
        public const string STEP_ID = "disable_controls";

        /// <summary>
        /// Persisted field behind HideValueWhenControlIsDisabled; it defaults to false, so by
        /// default each control receives false under the key.
        /// </summary>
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
                this.OnPropertyChanged("HideValueWhenControlIsDisabled");
            }
        }

        public override object Value { get { return HideValueWhenControlIsDisabled; } }
        public override string Key { get { return "DisabledAndHideValue"; } }
    }
}
