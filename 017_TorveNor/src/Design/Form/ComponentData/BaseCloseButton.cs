/*
 * Holds the confirmation-dialog settings shared by close-style buttons: whether to confirm, plus a
 * message and yes/no button labels. Each of the three texts can be typed in the designer or taken
 * from named form data. Each text has a designer value, a flag that chooses data-name mode, and a
 * data name. When the flag is on and the name is set, ConsumeData and SetControlValue copy the
 * incoming value into a runtime field, ControlValues reports those runtime values back under the
 * same names, and InputData declares the names as string inputs. Setters skip unchanged values, so
 * change notifications fire only on real edits.
 */
using System.Collections.Generic;
using System.Linq;

using Welnotec.Components;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form.ComponentData
{
    /// <summary>
    /// Abstract, so concrete buttons derive from it and inherit both the data-consumer behaviour
    /// and the designer properties below; ControlValues and SetControlValue override members of
    /// ContentBase&lt;object&gt;, and every setter raises its change events through the base
    /// OnPropertyChanged.
    /// </summary>
    public abstract class BaseCloseButton : ContentBase<object>, ISilverFormDataConsumer, IDataConsumer
    {
        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Pushes named values from the data dictionary into the runtime text fields, one block per
        /// text, each guarded by its From-Data-Name flag and a non-empty data name. A key missing
        /// from data leaves the current text as it is, while a key present with a null value clears
        /// it to an empty string; for example with ConfirmMessageDataName "Msg", {"Msg": 42} sets
        /// the message to "42" and {"Msg": null} sets it to "".
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(this.confirmMessageDataName))
            {
                if (data.ContainsKey(this.confirmMessageDataName))
                {
                    object confirmMessageValue = data[this.confirmMessageDataName];
                    this.confirmationText = (confirmMessageValue ?? string.Empty).ToString();
                }
            }

            if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(this.YesButtonTextDataName))
            {
                if (data.ContainsKey(this.YesButtonTextDataName))
                {
                    object yesButtonValue = data[this.YesButtonTextDataName];
                    this.yesButtonText = (yesButtonValue ?? string.Empty).ToString();
                }
            }

            if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(this.NoButtonTextDataName))
            {
                if (data.ContainsKey(this.NoButtonTextDataName))
                {
                    object noButtonValue = data[this.NoButtonTextDataName];
                    this.noButtonText = (noButtonValue ?? string.Empty).ToString();
                }
            }
        }

        /// <summary>
        /// Reports the current runtime texts under their data names, in the fixed order message,
        /// yes, no, using the same flag-and-name guards as ConsumeData so only names in use appear.
        /// Null texts are sent as empty strings, and when nothing is enabled the result is an empty
        /// array rather than null; after ConsumeData with {"Msg": 42} this yields one pair ("Msg",
        /// "42").
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                // confirm message
                if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(this.ConfirmMessageDataName))
                {
                    pairs.Add(new DataPair(this.ConfirmMessageDataName, (this.confirmationText ?? string.Empty)));
                }
                // confirm yes button text
                if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(this.YesButtonTextDataName))
                {
                    pairs.Add(new DataPair(YesButtonTextDataName, (this.yesButtonText ?? string.Empty)));
                }
                // confirm no button text
                if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(this.NoButtonTextDataName))
                {
                    pairs.Add(new DataPair(NoButtonTextDataName, (this.noButtonText ?? string.Empty)));
                }
                return pairs.Count > 0 ? pairs.ToArray() : new DataPair[0];
            }
        }

        /// <summary>
        /// Declares each active data name as a string-typed input, with the same guards and order
        /// as ControlValues; unlike ControlValues it returns null, not an empty array, when no name
        /// is active, so callers must handle null.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                // confirm message
                if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(this.ConfirmMessageDataName))
                {
                    inputs.Add(new DataDescription((DecisionsType)(QuameVex)typeof(string), this.ConfirmMessageDataName, false, false, true));
                }
                // confirm yes button text
                if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(this.YesButtonTextDataName))
                {
                    inputs.Add(new DataDescription((DecisionsType)(QuameVex)typeof(string), this.YesButtonTextDataName, false, false, true));
                }
                // confirm no button text
                if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(this.NoButtonTextDataName))
                {
                    inputs.Add(new DataDescription((DecisionsType)(QuameVex)typeof(string), this.NoButtonTextDataName, false, false, true));
                }
                return inputs.Count > 0 ? inputs.ToArray() : null;
            }
        }

        /// <summary>
        /// Applies values from a form data dictionary to the runtime texts; a null or empty
        /// dictionary is ignored outright. Unlike ConsumeData it checks only that a data name is
        /// set, not the From-Data-Name flags, and a null value leaves the existing text in place
        /// instead of clearing it.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (dataDictionary == null || dataDictionary.Count == 0)
                return;

            //confirm message
            if (!string.IsNullOrEmpty(this.ConfirmMessageDataName))
            {
                object confirmationMessage = dataDictionary[this.ConfirmMessageDataName];
                if (confirmationMessage != null)
                    this.confirmationText = confirmationMessage.ToString();
            }
            // confirm yes button text
            if (!string.IsNullOrEmpty(this.YesButtonTextDataName)) {
                object yesButtonText = dataDictionary[YesButtonTextDataName];
                if (yesButtonText != null)
                    this.yesButtonText = yesButtonText.ToString();
            }
            // confirm no button text
            if (!string.IsNullOrEmpty(this.NoButtonTextDataName)) {
                object noButtonText = dataDictionary[NoButtonTextDataName];
                if (noButtonText != null)
                    this.noButtonText = noButtonText.ToString();
            }
        }

        /// <summary>
        /// Runtime texts filled from form data by ConsumeData and SetControlValue and read back by
        /// ControlValues; they start empty and are kept apart from the designer-entered values
        /// below.
        /// </summary>
        private string confirmationText = string.Empty;

        private string yesButtonText = string.Empty;

        private string noButtonText = string.Empty;

        /// <summary>
        /// Designer-entered values behind ConfirmationMessage, ConfirmDialogYesButtonText and
        /// ConfirmDialogNoButtonText; nothing in this class copies them into the runtime texts
        /// above.
        /// </summary>
        private string confirmMessage = string.Empty;

        private string confirmDialogYesButtonText = string.Empty;

        private string confirmDialogNoButtonText = string.Empty;

        private bool needsConfirm;

        /// <summary>
        /// Master switch for the confirmation settings: every other confirmation property in this
        /// class carries a PropertyHiddenByValue attribute keyed to NeedsConfirm.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[]
        {
            "Behavior"
        })]
        public bool NeedsConfirm
        {
            get
            {
                return this.needsConfirm;
            }
            set
            {
                // Returning early on an unchanged value avoids raising change events; every setter
                // in this class uses the same guard.
                if (this.needsConfirm == value)
                {
                    return;
                }
                this.needsConfirm = value;
                base.OnPropertyChanged("NeedsConfirm");
                // ConfirmationMessage is announced as well because its visibility attribute
                // depends on NeedsConfirm, so listeners re-evaluate it when the switch flips.
                base.OnPropertyChanged("ConfirmationMessage");
            }
        }

        /// <summary>
        /// Meant to be shown only while confirmation is on and the message is not taken from data;
        /// the two PropertyHiddenByValue attributes express those two conditions together.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", true, true)]
        public string ConfirmationMessage
        {
            get
            {
                return this.confirmMessage;
            }
            set
            {
                if (this.confirmMessage == value)
                {
                    return;
                }
                this.confirmMessage = value;
                base.OnPropertyChanged("ConfirmationMessage");
            }
        }

        /// <summary>
        /// Protected, unlike the other data-name fields, so derived buttons can read or assign it
        /// directly; a direct write bypasses the setter and raises no ConfirmMessageDataName change
        /// event.
        /// </summary>
        protected string confirmMessageDataName = string.Empty;
        
        /// <summary>
        /// Chooses data-name mode for the message: when true, ConsumeData, ControlValues and
        /// InputData use ConfirmMessageDataName, and the visibility attributes swap
        /// ConfirmationMessage for ConfirmMessageDataName.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Confirmation Message From Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsConfirmMessageFromDataName
        {
            get
            {
                return this.isConfirmMessageFromDataName;
            }
            set
            {
                if (this.isConfirmMessageFromDataName == value)
                {
                    return;
                }
                this.isConfirmMessageFromDataName = value;
                base.OnPropertyChanged("IsConfirmMessageFromDataName");
            }
        }

        private bool isConfirmMessageFromDataName;
        
        /// <summary>
        /// Used as the key both when reading incoming data and when writing ControlValues and
        /// InputData, so renaming it changes all three at once.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Confirmation Message Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", false, true)]
        [FormDataPickerEditor(false)]
        public string ConfirmMessageDataName
        {
            get
            {
                return this.confirmMessageDataName;
            }
            set
            {
                if (this.confirmMessageDataName == value)
                {
                    return;
                }
                this.confirmMessageDataName = value;
                base.OnPropertyChanged("ConfirmMessageDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Yes Button Text On Confirm Dialog", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", true, true)] // hide it when yes button text form  data name is true
        public string ConfirmDialogYesButtonText
        {
            get
            {
                return confirmDialogYesButtonText;
            }
            set
            {
                if (confirmDialogYesButtonText == value)
                {
                    return;
                }
                confirmDialogYesButtonText = value;
                base.OnPropertyChanged("ConfirmDialogYesButtonText");
            }
        }

        /// <summary>
        /// Same role as IsConfirmMessageFromDataName, applied to the yes button label and
        /// YesButtonTextDataName.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Yes Button Text From Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)] // hide it when needs confirm is false
        public bool IsYesButtonTextFromDataName
        {
            get
            {
                return this.isYesButtonTextFromDataName;
            }
            set
            {
                if (this.isYesButtonTextFromDataName == value)
                {
                    return;
                }
                this.isYesButtonTextFromDataName = value;
                base.OnPropertyChanged("IsYesButtonTextFromDataName");
            }
        }

        private bool isYesButtonTextFromDataName = false;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(125, "Yes Button Text Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)] // hide it when needs confirm is false
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", false, true)] // hide it when yes button text form data name is false
        [FormDataPickerEditor(false)]
        public string YesButtonTextDataName
        {
            get
            {
                return this.yesButtonTextDataName;
            }
            set
            {
                if (this.yesButtonTextDataName == value)
                {
                    return;
                }
                this.yesButtonTextDataName = value;
                base.OnPropertyChanged("YesButtonTextDataName");
            }
        }

        /// <summary>
        /// Starts as null, not empty like confirmMessageDataName; the IsNullOrEmpty guards treat
        /// both the same way, so an unset name is simply skipped.
        /// </summary>
        private string yesButtonTextDataName;
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(126, "No Button Text On Confirm Dialog", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", true, true)] // hide it when no button text form data name is true
        public string ConfirmDialogNoButtonText
        {
            get
            {
                return confirmDialogNoButtonText;
            }
            set
            {
                if (confirmDialogNoButtonText == value)
                {
                    return;
                }
                confirmDialogNoButtonText = value;
                base.OnPropertyChanged("ConfirmDialogNoButtonText");
            }
        }

        /// <summary>
        /// Same role as IsConfirmMessageFromDataName, applied to the no button label and
        /// NoButtonTextDataName.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(127, "No Button Text From Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)] // hide it when needs confirm is false
        public bool IsNoButtonTextFromDataName
        {
            get
            {
                return this.isNoButtonTextFromDataName;
            }
            set
            {
                if (this.isNoButtonTextFromDataName == value)
                {
                    return;
                }
                this.isNoButtonTextFromDataName = value;
                base.OnPropertyChanged("IsNoButtonTextFromDataName");
            }
        }

        private bool isNoButtonTextFromDataName = false;
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(128, "No Button Text Data Name", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)] // hide it when needs confirm is false
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", false, true)] // hide it when no button text form data name is false
        [FormDataPickerEditor(false)]
        public string NoButtonTextDataName
        {
            get
            {
                return this.noButtonTextDataName;
            }
            set
            {
                if (this.noButtonTextDataName == value)
                {
                    return;
                }
                this.noButtonTextDataName = value;
                base.OnPropertyChanged("NoButtonTextDataName");
            }
        }

        /// <summary>
        /// Same null default and handling as yesButtonTextDataName.
        /// </summary>
        private string noButtonTextDataName;
    }
}
