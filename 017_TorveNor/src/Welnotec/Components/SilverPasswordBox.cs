/*
 * Defines a password form component that holds its value as a string in ValueObject. A default
 * password is exposed only when StaticInput is on: otherwise DefaultValue returns an empty string,
 * and DefaultPassword reads through it. Minimum and maximum lengths are checked at run time along
 * with the required-output check. Both length setters skip notification when the value is
 * unchanged.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;


namespace Welnotec.Components
{
    public class SilverPasswordBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// These bounds are passed to the number rules on both length properties.
        /// </summary>
        public const int Minimum_Length = -1;
        public const int Maximum_Length = 65535;

        int minimumLength;
        int maximumLength;
        /// <summary>
        /// The masking character defaults to Star.
        /// </summary>
        SilverPasswordChar passwordChar = SilverPasswordChar.Star;

        public SilverPasswordBox()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Password TextBox";
            RequestedWidth = 200;
            RequestedHeight = 25;
        }

        #region Properties

        [WritableValue]
        [PropertyClassification(106, "Static Input", "Common Properties")]
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
                OnPropertyChanged("StaticInput");
            }
        }

        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(107, "Default Password", "Common Properties")]
        public string DefaultPassword
        {
            get
            {
                // Reads through DefaultValue, so with StaticInput off this yields an empty string
                // even when a password was stored; a null value is also returned as an empty
                // string.
                if (string.IsNullOrEmpty(DefaultValue))
                {
                    return string.Empty;
                }
                return DefaultValue;
            }
            set
            {
                DefaultValue = value;
                OnPropertyChanged("DefaultPassword");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                // Only the getter checks StaticInput. The setter always passes the value to the
                // base, so what is hidden while StaticInput is false is still handed to the base.
                if(!StaticInput)
                {
                    return string.Empty;
                }
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        /// <summary>
        /// Designer visibility is tied by attribute to IsHTMLPortal, which is true for any display
        /// type other than Silverlight.
        /// </summary>
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        [WritableValue]
        [PropertyClassification(5, "Password Char", "Password Data")]
        public SilverPasswordChar PasswordChar
        {
            get
            {
                return passwordChar;
            }
            set
            {
                passwordChar = value;
                OnPropertyChanged("PasswordChar");
            }
        }
        
        
        [ClientOption]
        [PropertyClassification(6, "Password Minimum Length", "Password Data")]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MinimumLength
        {
            get
            {
                return minimumLength;
            }
            set
            {
                //Don't do anything if the value hasn't changed
                if (minimumLength == value)
                {
                    return;
                }

                minimumLength = value;
                OnPropertyChanged("MinimumLength");
                OnPropertyChanged("MaximumLength");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Password Maximum Length", "Password Data")]
        [WritableValue]
        [NumberAboveRule(Minimum_Length)]
        [NumberBelowRule(Maximum_Length)]
        public int MaximumLength
        {
            get
            {
                return maximumLength;
            }
            set
            {
                //Don't do anything if the value hasn't changed
                if (maximumLength == value)
                {
                    return;
                }

                maximumLength = value;
                OnPropertyChanged("MinimumLength");
                OnPropertyChanged("MaximumLength");
            }
        }

        string cssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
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

		protected override string GetValue()
		{
			// A null value reads as an empty string, so the length checks below never measure
			// null.
			if (this.ValueObject == null)
				return string.Empty;
			else
				return this.ValueObject.ToString();
		}

		protected override bool SetValue(string value)
		{
			// Converted values are compared, and true is returned only when the stored string is
			// replaced.
			if (GetConvertedValue(ValueObject) != GetConvertedValue(value))
			{
				ValueObject = value;
				return true;
			}
			return false;
		}
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Starts from the base runtime issues and appends one issue for each failed password
            // rule.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            // With the default MinimumLength of 0 this check never fails; a MinimumLength of 8
            // with a 5-character password adds one issue that shows 8.
            if ((GetValue() ?? string.Empty).Length < MinimumLength)
            {
                issues.Add(new ValidationIssue(this, string.Format(Translation.TranslateText("Password length cannot be less than {0}"),MinimumLength)));
            }

            // A MaximumLength of 0, the default, turns the upper check off; otherwise a
            // 12-character password against a maximum of 10 adds an issue.
            if (MaximumLength!=0 && (GetValue() ?? string.Empty).Length > MaximumLength)
            {
                issues.Add(new ValidationIssue(this, string.Format(Translation.TranslateText("Password length cannot be greater than {0}"),MaximumLength)));
            }

            // A blank or whitespace-only password fails only when RequiredOnOutputs is non-empty,
            // and the message and its arguments come from GetRuntimeErrorMessage.
            if (string.IsNullOrWhiteSpace(this.GetValue()) && !ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                string[] args;
                issues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out args), args));
            }

            return issues.ToArray();
        }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            get
            {
                // The display type is read from the root user context on every access, so the
                // result follows that context rather than being cached.
                return !(UserContextHolder.GetRootUserContext().DisplayType == DisplayType.Silverlight);
            }
        }
    }
}
