/*
 * Holds the validation appearance settings that the form designer shows in categorized property
 * lists and stores through the Writable and WritableValue attributes. BaseFormValidationSetting
 * keeps the shared style values: display and outline type, background and border colors for the
 * break, warning and no-issue states, and the valid message. ControlValidationSetting adds only a
 * display label. FormValidationSetting also adds state images and a break symbol. Every setter
 * raises PropertyChanged with the property's name, so bound editors and the visibility attributes,
 * which name properties by string, can react to each change.
 */
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Abstract, so a concrete subclass such as ControlValidationSetting or FormValidationSetting
    /// is needed. The CategoryClassification indices 0 to 3 order the subgroups under "Form
    /// Validations", and PropertyClassification refers to these subgroups by their exact text.
    /// </summary>
    [Writable]
    [CategoryClassification(0, "Form Validations", "Validation Style")]
    [CategoryClassification(1, "Form Validations", "Break")]
    [CategoryClassification(2, "Form Validations", "Warning")]
    [CategoryClassification(3, "Form Validations", "No Issue")]
    public abstract class BaseFormValidationSetting : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Every other property in this class and in FormValidationSetting names this flag in a
        /// PropertyHiddenByValueAttribute, so it is the master switch that the style properties
        /// depend on.
        /// </summary>
        private bool _overrideValidationsSettings;

        private DesignerColor _warningBorderColor;
        private DesignerColor _breakBorderColor;
        private DesignerColor _noIssueBorderColor;
        private DesignerColor _warningBackgroundColor;
        private DesignerColor _breakBackgroundColor;
        private DesignerColor _noIssueBackgroundColor;
        private ValidationDisplayType _displayType;
        private ValidationOutlineType _outlineType;
        private bool _displayNoIssueValidation;
        private string _isValidMessage;
        /// <summary>
        /// Starts as true, unlike the other fields here, which start as false, null or the enum's
        /// default value.
        /// </summary>
        private bool _onlyShowValidMessageWhenFilledIn = true;

        #endregion

        #region Properties

        /// <summary>
        /// This property has no hidden attribute and no subgroup argument, so it stays directly
        /// under "Form Validations" and does not depend on any other property.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-12, "Override Validation Settings", "Form Validations")]
        public bool OverrideValidationsSettings
        {
            get { return _overrideValidationsSettings; }
            // There is no equality check, so assigning the current value still raises
            // PropertyChanged; the other setters in this file work the same way.
            set
            {
                _overrideValidationsSettings = value;

                // This string must stay identical to the property name, because the
                // PropertyHiddenByValueAttribute declarations refer to the property by this same
                // text.
                OnPropertyChanged("OverrideValidationsSettings");
            }
        }

        /// <summary>
        /// The first PropertyClassification argument sets the order within the subgroup named by
        /// the last argument, and the numbers start again in each subgroup; here DisplayType (-1)
        /// and OutlineType (-2) share "Validation Style".
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(-1, "Validation Display", "Form Validations", "Validation Style")]
        public ValidationDisplayType DisplayType
        {
            get { return _displayType; }
            set { _displayType = value;
            OnPropertyChanged("DisplayType");
            }
        }

        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(-2, "Validation Outline", "Form Validations", "Validation Style")]
        public ValidationOutlineType OutlineType
        {
            get { return _outlineType; }
            set { _outlineType = value;
            OnPropertyChanged("OutlineType");
            }
        }


        /// <summary>
        /// Break uses the numbers 0 to 1 and Warning uses 2 to 3; each number is local to its own
        /// subgroup.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(0, "Background Color", "Form Validations", "Break")]
        public DesignerColor BreakBackgroundColor
        {
            get { return _breakBackgroundColor; }
            set { _breakBackgroundColor = value;
            OnPropertyChanged("BreakBackgroundColor");
            }
        }


        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(1, "Border Color", "Form Validations", "Break")]
        public DesignerColor BreakBorderColor
        {
            get { return _breakBorderColor; }
            set { _breakBorderColor = value;
            OnPropertyChanged("BreakBorderColor");
            }
        }


        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(2, "Background Color", "Form Validations", "Warning")]
        public DesignerColor WarningBackgroundColor
        {
            get { return _warningBackgroundColor; }
            set { _warningBackgroundColor = value;
            OnPropertyChanged("WarningBackgroundColor");
            }
        }

        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(3, "Border Color", "Form Validations", "Warning")]
        public DesignerColor WarningBorderColor
        {
            get { return _warningBorderColor; }
            set { _warningBorderColor = value;
            OnPropertyChanged("WarningBorderColor");
            }
        }




        /// <summary>
        /// The four properties after this one also name this flag, so it controls the rest of the
        /// "No Issue" subgroup.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(0, "Display No Issue Validation", "Form Validations", "No Issue")]
        public bool DisplayNoIssueValidation
        {
            get { return _displayNoIssueValidation; }
            set
            {
                _displayNoIssueValidation = value;
                OnPropertyChanged("DisplayNoIssueValidation");
            }
        }

        /// <summary>
        /// This property names both DisplayNoIssueValidation and OverrideValidationsSettings, so it
        /// depends on two flags, not one.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("DisplayNoIssueValidation", true, false)]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(1, "Background Color", "Form Validations", "No Issue")]
        public DesignerColor NoIssueBackgroundColor
        {
            get { return _noIssueBackgroundColor; }
            set { _noIssueBackgroundColor = value; OnPropertyChanged("NoIssueBackgroundColor"); }
        }
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(2, "Border Color", "Form Validations", "No Issue")]
        [PropertyHiddenByValueAttribute("DisplayNoIssueValidation", true, false)]
        public DesignerColor NoIssueBorderColor
        {
            get { return _noIssueBorderColor; }
            set
            {
                _noIssueBorderColor = value;
                OnPropertyChanged("NoIssueBorderColor");
            }
        }

        /// <summary>
        /// IsValidMessage starts as null, and nothing here checks for null or empty text.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("DisplayNoIssueValidation", true, false)]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(3, "Is Valid Message", "Form Validations", "No Issue")]
        public string IsValidMessage
        {
            get { return _isValidMessage; }
            set { _isValidMessage = value;
            OnPropertyChanged("IsValidMessage");
            }
        }
        [WritableValue]
        [PropertyHiddenByValueAttribute("DisplayNoIssueValidation", true, false)]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(4, "Only Show Valid Message When FilledIn", "Form Validations", "No Issue")]
        public bool OnlyShowValidMessageWhenFilledIn
        {
            get { return _onlyShowValidMessageWhenFilledIn; }
            set
            {
                _onlyShowValidMessageWhenFilledIn = value;
                OnPropertyChanged("OnlyShowValidMessageWhenFilledIn");
            }
        }

        #endregion

        #region propertychange/update

        /// <summary>
        /// Raised by OnPropertyChanged for every property set in this class and in
        /// FormValidationSetting.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can handle each property change; the null check skips raising the
        /// event when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion
    }

    /// <summary>
    /// Adds no settings of its own; it exists as a concrete type, and
    /// ISilverFormValidationSettingSource exposes it.
    /// </summary>
    public class ControlValidationSetting : BaseFormValidationSetting
    {
        /// <summary>
        /// Returns a fixed label instead of the type name, which is what object.ToString would
        /// give.
        /// </summary>
        public override string ToString()
        {
            return "Control Validations";
        }
    }

    /// <summary>
    /// Extends the base settings with images for the break, warning and valid states and a text
    /// symbol, placed in a "Validation Icon" subgroup with orders 5 to 8.
    /// </summary>
    public class FormValidationSetting : BaseFormValidationSetting
    {
        #region Fields

        /// <summary>
        /// These image fields start as null until they are assigned.
        /// </summary>
        private ImageInfo _breakImage;
        private ImageInfo _warningImage;
        private ImageInfo _validImage;
        /// <summary>
        /// Starts as "*" so a break symbol exists without any setup; the property setter can
        /// replace it with any string, including null.
        /// </summary>
        private string validationBreakSymbol = "*";

        #endregion

        #region Properties
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(5, "Break Image", "Form Validations", "Validation Icon")]
        public ImageInfo BreakImage
        {
            get { return _breakImage; }
            set { _breakImage = value;
            OnPropertyChanged("BreakImage");
            }
        }

        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(6, "Warning Image", "Form Validations", "Validation Icon")]
        public ImageInfo WarningImage
        {
            get { return _warningImage; }
            set { _warningImage = value;
            OnPropertyChanged("WarningImage");
            }
        }


        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(7, "Valid Image", "Form Validations", "Validation Icon")]
        public ImageInfo ValidImage
        {
            get { return _validImage; }
            set { _validImage = value;
            OnPropertyChanged("ValidImage");
            }
        }

        /// <summary>
        /// Like the images, this property names OverrideValidationsSettings in its hidden
        /// attribute.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValueAttribute("OverrideValidationsSettings", true, false)]
        [PropertyClassification(8, "Validation Break Symbol", "Form Validations", "Validation Icon")]
        public string ValidationBreakSymbol
        {
            get {return validationBreakSymbol;}
            set { validationBreakSymbol = value;
            OnPropertyChanged("ValidationBreakSymbol");
            }
        }

        #endregion

        /// <summary>
        /// Gives a fixed label, different from ControlValidationSetting's, so the two kinds can be
        /// told apart where they are shown as text.
        /// </summary>
        public override string ToString()
        {
            return "Form Validations";
        }
    }
}
