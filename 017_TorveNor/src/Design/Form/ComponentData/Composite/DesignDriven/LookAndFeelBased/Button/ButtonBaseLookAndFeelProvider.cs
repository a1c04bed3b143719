/*
 * Holds the shared look-and-feel settings for text buttons: the caption is either a fixed,
 * translatable string or is read from a named form data item. StaticText chooses between the two
 * modes. InputData, ControlValues and validation only take part when the caption is data-bound.
 * ConsumeData and SetControlValue write incoming values into DisplayText. Derived classes supply
 * the fallback caption through DefaultText.
 */
using System;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.ComponentData;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Button
{
    [Writable]
    [ClientOptionProvider]
    public class ButtonBaseLookAndFeelProvider : BaseLookAndFeelProvider, IDataConsumer, ISilverFormDataConsumer, ITranslate, IControlValueProvider, IComponentQuickEdit, IComponentReplacement
    {
        public ButtonBaseLookAndFeelProvider() : base()
        {
        }

        /// <summary>
        /// Defaults to a fixed caption, so a new button needs no data binding and is valid as
        /// created.
        /// </summary>
        bool staticText = true;

        [ClientOption]
        [PropertyClassification(1, "Static Text", new[] { "Look And Feel" })]
        [WritableValue]
        public bool StaticText
        {
            get { return staticText; }
            // StaticText decides which of DisplayTextDataName and DisplayText is the active
            // caption source, so listeners of both are notified along with StaticText itself.
            set
            {
                staticText = value;
                OnPropertyChanged(nameof(StaticText));
                OnPropertyChanged(nameof(DisplayTextDataName));
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        private string displayTextDataName;
        [ClientOption]
        [PropertyClassification(2, "Text Data Name", new[] { "Look And Feel" })]
        [WritableValue]
        [PropertyHiddenByValue(nameof(StaticText), true, true)]
        [FormDataPickerEditor(false)]
        public string DisplayTextDataName
        {
            get
            {
                return displayTextDataName;
            }
            set
            {
                displayTextDataName = value;
                OnPropertyChanged(nameof(DisplayTextDataName));
            }
        }

        private string displayText;
        [ClientOption]
        [PropertyClassification(3, "Text", new[] { "Look And Feel" })]
        [WritableValue]
        [PropertyHiddenByValue(nameof(StaticText), true, false)]
        [TranslateValue]
        public string DisplayText
        {
            // A null or empty stored caption falls back to DefaultText. For example, setting "" on
            // ButtonLookAndFeelProvider reads back as "Button". In this base class DefaultText has
            // no value of its own, so the caption would be null.
            get { return !string.IsNullOrEmpty(displayText) ? displayText : DefaultText; }
            set
            {
                displayText = value;
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        [PropertyHidden]
        public virtual string DefaultText
        {
            get;
        }

        private bool translate;
        [PropertyClassification(4, "Translate Text", new[] { "Look And Feel" })]
        [WritableValue]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                translate = value;
                OnPropertyChanged(nameof(Translate));
            }
        }

        /// <summary>
        /// Declares at most one required input: a string named by DisplayTextDataName, and only
        /// when the caption is data-bound. In static mode the array is empty.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                var data = new List<DataDescription>();
                Type stringType = typeof(string);
                if (!StaticText)
                {
                    data.Add(new DataDescription(new QuameVex(stringType), DisplayTextDataName, false, false, true));
                }

                return data.ToArray();
            }
        }

        /// <summary>
        /// Reports a fatal issue only in data-bound mode with no data name chosen. Static captions
        /// never produce issues here.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!StaticText && string.IsNullOrEmpty(DisplayTextDataName))
            {
                issues.Add(new ValidationIssue(this, "Text Data Name must be specified.", "", BreakLevel.Fatal, nameof(DisplayTextDataName)));
            }

            return issues.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Does nothing in static mode or when no data name is set. A null value becomes an empty
        /// string. A missing key also clears the caption to "", so both cases read back as
        /// DefaultText through the DisplayText getter.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!StaticText && !string.IsNullOrEmpty(DisplayTextDataName))
            {
                if (data.ContainsKey(DisplayTextDataName))
                {
                    var dataValue = data[DisplayTextDataName];
                    DisplayText = (dataValue ?? String.Empty).ToString();
                }
                else
                {
                    DisplayText = "";
                }
            }
        }

        

        /// <summary>
        /// Returns early on a null or empty dictionary, so no lookup is attempted. Unlike
        /// ConsumeData, it does not check StaticText, so a leftover data name still updates a
        /// static caption.
        /// </summary>
        public void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (dataDictionary == null || dataDictionary.Count == 0)
            {
                return;
            }
            if (!string.IsNullOrEmpty(DisplayTextDataName))
            {
                var val = dataDictionary[DisplayTextDataName];
                // A null value leaves the current caption unchanged instead of clearing it.
                if (val != null)
                    DisplayText = val?.ToString();
            }
        }

        
        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                List<TorveNor.ServiceLayer.Services.ContextData.DataPair> pairs = new List<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
                if (!StaticText && !string.IsNullOrEmpty(DisplayTextDataName))
                {
                    pairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(DisplayTextDataName, DisplayText));
                }
                return pairs.ToArray();
            }
        }

        public bool CanGenerateLabel => false;

        public string EditorWatermark
        {
            get
            {
                return "Text";
            }
        }

        /// <summary>
        /// Quick edit always writes the fixed caption, whatever mode StaticText is in.
        /// </summary>
        public void SetQuickEditValue(string value)
        {
            this.DisplayText = value;
        }

        /// <summary>
        /// Returns an empty array, so no properties are listed for merging.
        /// </summary>
        public string[] GetMergeProperties() {
            return new string[0];
        }
    }
}
