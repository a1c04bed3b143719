/*
 * Holds the designer settings for a button behavior that opens a URL. DataNameRequired chooses
 * between a fixed Url and one read at run time from the form data item named by DataName. When the
 * URL comes from data, that name is declared as a string input in InputData, written into Url by
 * ConsumeData, published with UrlValue by ControlValues, and read back into UrlValue by
 * SetControlValue. The window options travel to the client as ClientOption values.
 * GetValidationIssues requires whichever of Url or DataName the chosen mode needs.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// Simple Behavior provider for an open url feature.
    /// </summary>
    [ClientOptionProvider]
    public class OpenUrlBehaviorProvider : 
        BaseBehaviorProvider, 
        IDataConsumer,
        ISilverFormDataConsumer,
        IControlValueProvider
    {
        public const string NAME = "Open URL";

        private bool dataNameRequired;

        [WritableValue]
        [PropertyClassification(0, "URL from Data Name", "Behavior")]
        public bool DataNameRequired
        {
            get { return this.dataNameRequired; }
            set
            {
                // Assigning the same value returns early, so a no-op assignment raises no change
                // notification.
                if (this.dataNameRequired == value)
                    return;

                this.dataNameRequired = value;
                this.OnPropertyChanged(nameof(this.DataNameRequired));
            }
        }

        private string dataName;
        [ClientOption]
        [PropertyClassification(1, "Data Name", "Behavior")]
        [PropertyHiddenByValue("DataNameRequired", true, false)]
        [WritableValue]
        [FormDataPickerEditor(false)]
        public string DataName
        {
            // Never returns null, because a null field reads as an empty string.
            get { return this.dataName ?? String.Empty; }
            set
            {
                // The comparison goes through the getter, so assigning null while the name is
                // already empty does nothing. Otherwise a null value is stored as empty.
                if (this.DataName == value) return;
                this.dataName = value ?? String.Empty;
                this.OnPropertyChanged(nameof(this.DataName));
            }
        }

        private string url;
        [ClientOption]
        [PropertyClassification(2, "URL", "Behavior")]
        [PropertyHiddenByValue("DataNameRequired", true, true)]
        [WritableValue]
        public string Url
        {
            get { return this.url; }
            set
            {
                if (this.url == value)
                    return;

                this.url = value;
                this.OnPropertyChanged(nameof(this.Url));
            }
        }

        private bool isRelativeToBaseUrl;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Is Relative To Base", "Behavior")]
        public bool RelativeToBaseUrl
        {
            get { return this.isRelativeToBaseUrl; }
            set
            {
                if (this.isRelativeToBaseUrl == value)
                    return;

                this.isRelativeToBaseUrl = value;
                this.OnPropertyChanged(nameof(this.RelativeToBaseUrl));
            }
        }

        private bool openInNewTab;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Open In New Tab", "Behavior")]
        public bool OpenInNewTab
        {
            get { return this.openInNewTab; }
            set
            {
                // This setter has no equality check, so every assignment raises a change
                // notification.
                this.openInNewTab = value;
                this.OnPropertyChanged(nameof(this.OpenInNewTab));
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Window Name", "Behavior")]
        [PropertyHiddenByValue("OpenInNewTab", true, true)]
        public string WindowName { get; set; }

        /// <summary>
        /// The default window is 600 high; windowWidth defaults to 800.
        /// </summary>
        private int windowHeight = 600;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Window Height", "Behavior")]
        [PropertyHiddenByValue("OpenInNewTab", true, true)]
        public int WindowHeight
        {
            get { return this.windowHeight; }
            set
            {
                if (this.windowHeight == value) return;
                this.windowHeight = value;
                this.OnPropertyChanged(nameof(this.WindowHeight));
            }
        }

        private int windowWidth = 800;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Window width", "Behavior")]
        [PropertyHiddenByValue("OpenInNewTab", true, true)]
        public int WindowWidth
        {
            get { return this.windowWidth; }
            set
            {
                if (this.windowWidth == value) return;
                this.windowWidth = value;
                this.OnPropertyChanged(nameof(this.WindowWidth));
            }
        }

        [ReadonlyEditor]
        [PropertyClassification(8, "Info Message", "Behavior")]
        [PropertyLabelPosition(ContextPropertyNodeLabelPosition.None)]
        public string Message
        {
            // Read-only guidance text for the property editor. There is no setter, so nothing is
            // stored.
            get { return "If the URL does not start with \"http://\" or \"https://\", it will be considered as relative and Decisions Portal base URL will be prepended."; }
        }

        #region Implementation of ISilverFormDataConsumer

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Runs only in data mode, with a non-blank name that is present in data. A null data
            // value becomes an empty Url. Example: DataNameRequired true, DataName "link", data
            // {"link": "reports/1"} sets Url to "reports/1" through the setter, which raises a
            // change notification.
            if (this.dataNameRequired && !string.IsNullOrWhiteSpace(this.DataName) && data.ContainsKey(this.DataName))
            {
                var dataValue = data[this.DataName];
                this.Url = (dataValue ?? String.Empty).ToString();
            }
        }

        #endregion

        #region Implementation of IControlValueProvider

        [PropertyHidden]
        public string UrlValue { get; set; }

        [PropertyHidden]
        public DataPair[] ControlValues
        {
            get
            {
                var ret = new List<DataPair>();

                // Returns an empty array unless data mode is on and a name is set. The single pair
                // carries UrlValue, which may be null.
                if (this.dataNameRequired && !String.IsNullOrEmpty(this.DataName))
                {
                    ret.Add(new DataPair(this.DataName, this.UrlValue));
                }
                return ret.ToArray();
            }
        }
        public void SetControlValue(FormDataDictionary dataDictionary)
        {
            // DataNameRequired is not consulted here. Only a non-empty name and a non-empty
            // dictionary are needed.
            if (!String.IsNullOrEmpty(this.DataName))
            {
                if (dataDictionary == null || dataDictionary.Count == 0)
                {
                    return;
                }
                var value = dataDictionary[this.DataName];
                if (value != null)
                {
                    // The as cast yields null for a non-string value. For example, an int 5 leaves
                    // UrlValue null.
                    this.UrlValue = value as string;
                }
            }
        }

        #endregion

        #region Implementation of IDataConsumer

        public DataDescription[] InputData
        {
            get
            {
                var dataNameProps = new List<DataDescription>();

                if (!String.IsNullOrEmpty(this.DataName) && this.dataNameRequired)
                {
                    // Declares exactly one string input, named after the data item, and only in
                    // data mode.
                    dataNameProps.Add(new DataDescription(new QuameVex(typeof(string)), this.dataName, false, false, true));
                }
                return dataNameProps.ToArray();
            }
        }

        #endregion

        public override ValidationIssue[] GetValidationIssues()
        {
            var validationIssues = new List<ValidationIssue>(base.GetValidationIssues());

            // At most one issue is added: a missing Url in fixed mode, or a missing DataName in
            // data mode.
            if (!this.DataNameRequired && String.IsNullOrEmpty(this.Url))
            {
                validationIssues.Add(new ValidationIssue("Url", "Url must be specified.", null, BreakLevel.Fatal, "Url"));
            }
            else if (this.DataNameRequired && String.IsNullOrEmpty(this.DataName))
            {
                validationIssues.Add(new ValidationIssue("DataName", "Data name for the url must be specified.", null, BreakLevel.Fatal, "DataName"));
            }

            return validationIssues.ToArray();
        }
    }
}
