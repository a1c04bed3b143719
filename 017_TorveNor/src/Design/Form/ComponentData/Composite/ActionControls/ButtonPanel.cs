using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.ActionControls
{
    /// <summary>
    /// Panel offering two fixed outcomes whose names fall back to "Ok" and "Cancel" while unset.
    /// </summary>
    public class ButtonPanel : ContentBase<string>, ISilverFormOutcomePathProvider
    {
        private string okOutcomeName;
        private string cancelOutcomeName;

        [ClientOption]
        [WritableValue]
        public string OkOutcomeName
        {
            get { return okOutcomeName ?? "Ok"; }
            set
            {
                // Compares the stored field, not the getter, so assigning "Ok" to an unset field
                // still counts as a change.
                if (okOutcomeName != value)
                {
                    string oldValue = okOutcomeName;
                    okOutcomeName = value;
                    OnPropertyChanged("OkOutcomeName");

                    // The old value passed on may be null while the defaulted name was the one in
                    // use; listeners see null, not "Ok".
                    OnOutComePathChanged(oldValue, okOutcomeName);
                }
            }
        }
        [ClientOption]
        [WritableValue]
        public string CancelOutcomeName
        {
            get { return cancelOutcomeName ?? "Cancel"; }
            set
            {
                if (cancelOutcomeName != value)
                {
                    string oldValue = cancelOutcomeName;
                    cancelOutcomeName = value;
                    OnPropertyChanged("CancelOutcomeName");

                    OnOutComePathChanged(oldValue, cancelOutcomeName);
                }
            }
        }

        /// <summary>
        /// Always two entries, built from the defaulted getters, so neither is ever null.
        /// </summary>
        [ClientOption]
        public string[] PossibleOutcomeNames
        {
            get
            {
                return new string[]{ OkOutcomeName, CancelOutcomeName };
            }
        }
	}
}
