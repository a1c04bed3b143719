/*
 * Defines a form label that inherits from SilverTextBlock and extends it. Its text is either typed
 * directly or, when bound to a data name, shown in the designer as a bracketed placeholder.
 * Number-formatting options appear only once a data name is both required and set, and each unset
 * option falls back to the current UI culture. The label can point at another data-producing
 * control on the same surface, both as the control it describes and as its validation source, and
 * can mark required fields with an asterisk. Separate CSS classes style the label and its holder.
 */
using System;
using System.Linq;

using System.ComponentModel.DataAnnotations;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using System.Windows;
using TorveNor.Design.Properties;
using Welnotec.Designers;
using Welnotec.Designers.Forms.Containers;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using System.Globalization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.validation.Rules;
namespace Welnotec.Components
{
    public class SilverLabel : SilverTextBlock
    {
        private string text;
        private string dataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Text from Data Name", "Common Properties")]
        public bool DataNameRequired
        {
            get
            {
                // When true, Text shows the bound data name instead of the typed text, and
                // ShowFormattingOptions may change, so that property is re-announced too.
                return dataNameRequired;
            }
            set
            {
                dataNameRequired = value;
                base.OnPropertyChanged("DataNameRequired");
                OnPropertyChanged("ShowFormattingOptions");
            }
        }
        [PropertyClassification(11, "Label Text", "Common Properties")]
        [WritableValue]
        [PropertyHiddenByValue("DataNameRequired", true)]
        public override string Text
        {
            get
            {
                // The stored text is kept but not returned while bound, so a label bound to
                // "Customer" reads as "[Customer]", and turning the flag off brings back the typed
                // text.
                if (this.dataNameRequired)
                    return $"[{dataName}]";
                return this.text;
            }
            set
            {
                this.text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        [ClientOption]
        [PropertyClassification(12, "Data Name", "Common Properties")]
        [PropertyHiddenByValue("DataNameRequired", true, false)]
        [WritableValue]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            // A null field reads as an empty string, and the setter stores null as empty, so
            // callers never get null from DataName.
            get { return dataName ?? string.Empty; }
            set
            {
                this.dataName = value ?? string.Empty;
                OnPropertyChanged(nameof(DataName));
                // Text, DataNameIsSet and ShowFormattingOptions are all computed from dataName, so
                // each is re-announced with it.
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(DataNameIsSet));
                OnPropertyChanged("ShowFormattingOptions");
            }
        }

        [PropertyHidden]
        public bool DataNameIsSet
        {
            get
            {
                // Whitespace counts as unset, so a data name of "  " gives false even though it is
                // not empty.
                return !string.IsNullOrWhiteSpace(this.dataName);
            }
        }

        private TextBehaviour textBehaviour;

        [WritableValue]
        [PropertyClassification(3, "Text Behaviour", "Behavior")]

        public TextBehaviour TextBehaviour
        {
            get
            {
                return this.textBehaviour;
            }
            set
            {
                textBehaviour = value;
                OnPropertyChanged(nameof(TextBehaviour));
            }
        }

        private bool isCopyable;
        [WritableValue]
        [PropertyClassification(3, "Is Copyable", "Behavior")]
        public bool IsCopyable
        {
            get
            {
                return this.isCopyable;
            }
            set
            {
                isCopyable = value;
                OnPropertyChanged(nameof(IsCopyable));
            }
        }

        private bool dataNameRequired;

        [PropertyHidden]
        public bool ShowFormattingOptions
        {
            // Every number-formatting property below is hidden unless this is true, so those
            // options need both the data-name flag and a non-blank name.
            get { return DataNameRequired && DataNameIsSet; }
        }

        private bool formatAsNumber;
        [WritableValue]
        [PropertyHiddenByValue("ShowFormattingOptions", false)]
        [PropertyClassification(50, "Format As Number", "View")]
        public bool FormatAsNumber
        {
            get => this.formatAsNumber;

            set
            {
                // Notifies only on an actual change, so setting the same value raises no event;
                // FormatOptions does the same.
                if (this.formatAsNumber != value)
                {
                    this.formatAsNumber = value;
                    this.OnPropertyChanged(nameof(this.FormatAsNumber));
                }
            }
        }


        private NumberFormatOptions formatOptions;
        [WritableValue]
        [PropertyClassification(51, "Format", "View")]
        [PropertyHiddenByValue("ShowFormattingOptions", false)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        public NumberFormatOptions FormatOptions
        {
            get => this.formatOptions;
            set
            {
                if (this.formatOptions != value)
                {
                    this.formatOptions = value;
                    this.OnPropertyChanged(nameof(this.FormatOptions));
                }
            }
        }

        private int? decimalDigits;
        [WritableValue]
        [PropertyClassification(52, "Decimal Digits", "View")]
        [PropertyHiddenByValue("ShowFormattingOptions", false)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public int DecimalDigits
        {
            get
            {
                // While no value has been set, this follows the current UI culture, for example 2
                // for en-US. Because the setter takes an int, it can store a value but cannot
                // bring back the culture default.
                if (this.decimalDigits == null)
                {
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalDigits;
                }
                return this.decimalDigits ?? default(int);
            }
            set
            {
                if (this.decimalDigits != value)
                {
                    this.decimalDigits = value;
                    this.OnPropertyChanged(nameof(this.DecimalDigits));
                }
            }
        }

        private bool? useNumberGroupSeparator;
        [WritableValue]
        [PropertyClassification(53, "Show Number Group Separator", "View")]
        [PropertyHiddenByValue("ShowFormattingOptions", false)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public bool UseNumberGroupSeparator
        {
            get
            {
                if (this.useNumberGroupSeparator == null)
                {
                    // Defaults to true when the current UI culture has a non-empty group
                    // separator, such as "," for en-US, and false when the separator is empty.
                    return !string.IsNullOrEmpty(CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
                }
                else
                    return this.useNumberGroupSeparator ?? default(bool);
            }
            set
            {
                this.useNumberGroupSeparator = value;
                this.OnPropertyChanged(nameof(this.UseNumberGroupSeparator));
            }
        }

        private string numberGroupSeparator;
        [WritableValue]
        [PropertyClassification(54, "Number Group Separator", "View")]
        [PropertyHiddenByValue("ShowFormattingOptions", false)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public string NumberGroupSeparator
        {
            get
            {
                if (this.numberGroupSeparator == null)
                {
                    // Setting null brings back the culture default, which is read again on each
                    // access, so it tracks the current UI culture.
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
                }
                else
                    return this.numberGroupSeparator;
            }
            set
            {
                this.numberGroupSeparator = value;
                this.OnPropertyChanged(nameof(this.NumberGroupSeparator));
            }
        }

        /// <summary>
        /// Supplies the choices for the validation source Control dropdown: the named
        /// data-producing components on the same surface.
        /// </summary>
        [PropertyHidden(true)]
        public string[] ValidationSources
        {
            get
            {
                var surface = Surface;
                // An empty array is returned when the surface has no root container or the label
                // is not yet in a container, so the dropdowns show no choices.
                if (surface?.RootContainer == null || Container == null)
                    return new string[0];
                // Keeps only components that both produce form data and implement IFormComponent,
                // and skips those with blank names so every choice can be stored by name.
                return surface.FilterChildren<ISilverFormDataProducer>().OfType<IFormComponent>()
                    .Where(s => !string.IsNullOrWhiteSpace(s.ComponentName))
                    .Select(s => s.ComponentName).ToArray();
            }
        }

        /// <summary>
        /// The text typed in the designer's quick edit becomes the label text, and the component
        /// is named after it.
        /// </summary>
        public virtual void SetQuickEditValue(string value)
        {
            this.Text = value;
            // With value "Name" and a QuickComponentName of "Label", the component becomes "Name
            // [Label]" while the label text is just "Name".
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        private string labelFor;

        /// <summary>
        /// The control this label describes, picked among the same data controls as the
        /// validation source.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label For", "Common Properties")]
        [SelectStringEditor(nameof(ValidationSources), SelectStringEditorType.DropdownList, true)]
        public virtual string LabelFor
        {
            // LabelFor and SourceValidationControl share the ValidationSources list, so both store
            // a component name; LabelFor is also sent to the client.
            get => labelFor;
            set
            {
                labelFor = value;
                OnPropertyChanged("LabelFor");
            }
        }

        private string _sourceValidationControl;

        [WritableValue]
        [PropertyClassification(0, "Control", "Validation Source")]
        [SelectStringEditor(nameof(ValidationSources), SelectStringEditorType.DropdownList, true)]
        public virtual string SourceValidationControl
        {
            get => _sourceValidationControl;
            set
            {
                _sourceValidationControl = value;
                OnPropertyChanged("SourceValidationControl");
            }
        }

        /// <summary>
        /// A plain auto-property that is hidden in the designer but saved and sent to the client;
        /// nothing shown here assigns it.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string ValidationSourceComponentId { get; set; }

        private LabelAsterisk _labelAsterisk;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Asterisk for required field", "Validation Source")]
        public virtual LabelAsterisk LabelAsterisk
        {
            get => _labelAsterisk;
            set { _labelAsterisk = value; OnPropertyChanged("LabelAsterisk"); }
        }

        private AsteriskPosition _asteriskPosition;

        /// <summary>
        /// Its visibility in the designer depends on LabelAsterisk compared with Never.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Asterisk for required field", "Validation Source")]
        [PropertyHiddenByValue(nameof(LabelAsterisk), LabelAsterisk.Never, true)]
        public AsteriskPosition AsteriskPosition
        {
            get => _asteriskPosition;
            set { _asteriskPosition = value; OnPropertyChanged("AsteriskPosition"); }
        }

        private string cssClass;
        /// <summary>
        /// The CSS Class for Styling the Label
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public override string CssClass {
            // Overrides the inherited CssClass with its own backing field, shown under the View
            // group with choices from CssClassList.
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        private string labelHolderCssClass;
        /// <summary>
        /// The CSS Class for Styling the Label Holder
        /// </summary>
        [PropertyClassification(-6, "Label Holder Css Class", "View")]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public string LabelHolderCssClass
        {
            // Styles the element that holds the label; it is set apart from CssClass, which styles
            // the label itself.
            get
            {
                return labelHolderCssClass;
            }
            set
            {
                labelHolderCssClass = value;
                OnPropertyChanged("LabelHolderCssClass");
            }
        }
    }
}
