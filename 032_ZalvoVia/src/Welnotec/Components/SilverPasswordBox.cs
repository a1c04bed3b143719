/*
 * Holds the configuration of a password input whose value is a string: the mask character, minimum
 * and maximum lengths, a CSS class and a default password. The default password is stored in the
 * base DefaultValue but is visible only while StaticInput is true; otherwise both DefaultValue and
 * DefaultPassword read as an empty string. Setters store the value and raise change notifications.
 * The length setters skip unchanged values and notify both length names.
 */
namespace Welnotec.Components
{
    using System;
    using NorbeTix.UI.Badges;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form.ComponentData;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities.validation.Rules;

    public sealed class SilverPasswordBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// Bounds passed to NumberAboveRule and NumberBelowRule on both length properties; the
        /// length fields themselves start at 0.
        /// </summary>
        public const int Minimum_Length = -1;
        public const int Maximum_Length = 65535;
        private SilverPasswordChar passwordChar = SilverPasswordChar.Dot;
        private int minimumLength;
        private int maximumLength;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(106, "Static Input", "Common Properties")]
        public override bool StaticInput
        {
            get { return base.StaticInput; }
            set
            {
                // Notifies only StaticInput, although reads of DefaultValue and DefaultPassword
                // depend on it.
                base.StaticInput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(107, "Default Password", "Common Properties")]
        public string DefaultPassword
        {
            // Null or empty becomes an empty string. For example, with StaticInput false, a
            // DefaultPassword set to "abc" reads back as "". The "abc" stays in the base value and
            // shows again once StaticInput is true.
            get { return !string.IsNullOrEmpty(this.DefaultValue) ? this.DefaultValue : string.Empty; }
            set
            {
                this.DefaultValue = value;
                this.OnPropertyChanged("DefaultPassword");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                // Hides the stored value while StaticInput is false; the setter below still stores
                // whatever is assigned.
                if (!this.StaticInput)
                {
                    return string.Empty;
                }

                return base.DefaultValue;
            }

            set => base.DefaultValue = value;
        }

        [WritableValue]
        [PropertyClassification(5, "Password Char", "Password Data")]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public SilverPasswordChar PasswordChar
        {
            get { return this.passwordChar; }
            set
            {
                this.passwordChar = value;
                this.OnPropertyChanged("PasswordChar");
            }
        }

        [ClientOption]
        [PropertyClassification(6, "Password Minimum Length", "Password Data")]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MinimumLength
        {
            get { return this.minimumLength; }
            set
            {
                // Equal values return early without notifying; a change notifies both length
                // names. Neither setter checks that the minimum is not above the maximum.
                if (this.minimumLength == value) return;
                this.minimumLength = value;
                this.OnPropertyChanged("MinimumLength");
                this.OnPropertyChanged("MaximumLength");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Password Maximum Length", "Password Data")]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MaximumLength
        {
            get { return this.maximumLength; }
            set
            {
                if (this.maximumLength == value) return;
                this.maximumLength = value;
                this.OnPropertyChanged("MinimumLength");
                this.OnPropertyChanged("MaximumLength");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// An auto-property, so setting it raises no change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
