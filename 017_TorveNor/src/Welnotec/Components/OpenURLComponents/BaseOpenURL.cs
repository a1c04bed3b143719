/*
 * A generic base for form components that open a URL, where the URL is either a fixed designer
 * value or is read from form data under a configured name. DataNameRequired picks the source.
 * ConsumeData and SetControlValue fill UrlValue from incoming data, and ControlValues and
 * InputData expose that name back to the form only in data-name mode. GetValidationIssues checks
 * that the chosen source is configured and that any min or max size brackets the requested size.
 * Most designer properties raise OnPropertyChanged only when the stored value actually differs.
 */
using System.Collections.Generic;
using TorveNor.Utilities.Data;
using TorveNor;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components.OpenURLComponents
{
    /// <summary>
    /// The self-referencing constraint means T is the concrete subclass itself, as in class X :
    /// BaseOpenURL&lt;X&gt;.
    /// </summary>
    public abstract class BaseOpenURL<T> : ContentBase<T>, IActionableFormComponent, ISilverFormDataConsumer, IDataConsumer, IValidationSource where T : BaseOpenURL<T>
    {
        /// <summary>
        /// Starts as null, but the DataName getter turns null into an empty string, so callers
        /// never see null through the property.
        /// </summary>
        private string dataName = null;
        private bool dataNameRequired = false;
        /// <summary>
        /// Height and Width return these defaults, 600 high by 800 wide, until they are set.
        /// </summary>
        private int height = 600;
        private int width = 800;
        private string url = null;
        private bool isRelativeToBaseURL = false;
        private bool isChromeless = false;

        /// <summary>
        /// In data-name mode with a non-blank DataName, a missing key clears UrlValue to empty and
        /// a null value leaves it unchanged. Any other value is stringified, so {"Link": 42} with
        /// DataName "Link" gives "42". Otherwise UrlValue is copied from URL, which may be null,
        /// and a whitespace-only DataName also takes this URL branch.
        /// </summary>
        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            if (dataNameRequired && !string.IsNullOrWhiteSpace(DataName))
            {
                if (data.ContainsKey(DataName))
                {
                    object value = data[DataName];
                    if (value != null)
                    {
                        UrlValue = value.ToString();
                    }
                }
                else
                {
                    UrlValue = string.Empty;
                }

            }
            else
                UrlValue = URL;
        }

        /// <summary>
        /// The URL resolved at run time, kept separate from the designer-set URL.
        /// </summary>
        [PropertyHidden]
        public string UrlValue { get; set; }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> dataList = new List<DataPair>();
                // Emits at most one pair, only in data-name mode. This check uses IsNullOrEmpty,
                // so a whitespace-only name still yields a pair here even though ConsumeData
                // treated it as blank.
                if ((dataNameRequired && !string.IsNullOrEmpty(DataName)))
                    dataList.Add(new DataPair(DataName, UrlValue));

                return dataList.ToArray();
            }

        }

        /// <summary>
        /// Does not look at DataNameRequired, only at whether DataName is non-empty. A null or
        /// empty dictionary is ignored.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (!string.IsNullOrEmpty(DataName))
            {
                if (dataDictionary == null || dataDictionary.Count == 0)
                    return;

                object urlValue = dataDictionary[DataName];

                if (urlValue != null)
                {
                    // The as-cast gives null for non-string values, so a stored 42 sets UrlValue
                    // to null rather than "42".
                    UrlValue = urlValue as string;
                }
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                // When this holds, dataName is the same non-empty string DataName returned,
                // because the getter only swaps in an empty string for null.
                if (string.IsNullOrEmpty(DataName) == false && dataNameRequired)
                    return new[]
                    {
                        new DataDescription((QuameVex)typeof(string), dataName, false, false, true)
                    };

                return null;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // The else-if means at most one of these two source issues is reported, matching
            // whichever mode is active.
            if (!DataNameRequired && string.IsNullOrEmpty(URL))
                issues.Add(new ValidationIssue("URL", "You must provide a URL for this control to function.", "URL Not set", BreakLevel.Fatal, "URL"));
            else if (DataNameRequired && string.IsNullOrEmpty(DataName))
                issues.Add(new ValidationIssue("DataName", "You must provide the name of the data, DataName, for the URL.", "URL Not set", BreakLevel.Fatal, "DataName"));

            if (this.SetMinSize)
            {
                // The 0.01 allowance lets the minimum exceed the width slightly. With width 100, a
                // minimum of 100.005 passes and 100.02 is flagged.
                if (this.RequestedMinWidth > this.RequestedWidth + 0.01)
                {
                    issues.Add(new ValidationIssue(this.RequestedMinWidth, "Minimum Width should be less than Width", null, TorveNor.BreakLevel.Fatal, "RequestedMinWidth"));
                }

                if (this.RequestedMinHeight > this.RequestedHeight + 0.01)
                {
                    issues.Add(new ValidationIssue(this.RequestedMinHeight, "Minimum Height should be less than Height", null, TorveNor.BreakLevel.Fatal, "RequestedMinHeight"));
                }
            }

            if (this.SetMaxSize)
            {
                // Mirrors the minimum check with the same 0.01 allowance. With width 100, a
                // maximum of 99.995 passes and 99.98 is flagged.
                if (this.RequestedMaxWidth < this.RequestedWidth - 0.01)
                {
                    issues.Add(new ValidationIssue(this.RequestedMaxWidth, "Maximum Width should be greater than Width", null, TorveNor.BreakLevel.Fatal, "RequestedMaxWidth"));
                }

                if (this.RequestedMaxHeight < this.RequestedHeight - 0.01)
                {
                    issues.Add(new ValidationIssue(this.RequestedMaxHeight, "Maximum Height should be greater than Height", null, TorveNor.BreakLevel.Fatal, "RequestedMaxHeight"));
                }
            }

            return issues.ToArray();
        }

        #region Required Properties

        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Data Name", new[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true, false)]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get
            {
                return dataName ?? string.Empty;
            }
            set
            {
                // Comparing through the getter makes assigning null a no-op when the name is
                // already empty, so no change event fires.
                if (DataName == value)
                    return;

                // Null is stored as empty, keeping the field and getter consistent.
                this.dataName = value ?? string.Empty;
                this.OnPropertyChanged("DataName");
            }
        }
        /// <summary>
        /// Switches every method above between URL and form data as the URL source.
        /// </summary>
        [WritableValue]
        [PropertyClassification(101, "URL from Data Name", new[] { "Common Properties" })]
        public bool DataNameRequired
        {
            get
            {
                return this.dataNameRequired;
            }
            set
            {
                if (this.dataNameRequired == value)
                    return;
                this.dataNameRequired = value;
                this.OnPropertyChanged("DataNameRequired");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(100, "URL", new[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true, true)]
        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                // No format checks are made here. Null and relative strings are stored as given.
                if (url == value)
                    return;

                url = value;
                this.OnPropertyChanged("URL");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1041, "Is Relative To Base", new[] { "Common Properties" })]
        public bool RelativeToBaseURL
        {
            get
            {
                return isRelativeToBaseURL;
            }
            set
            {
                if (isRelativeToBaseURL == value)
                    return;

                isRelativeToBaseURL = value;
                this.OnPropertyChanged("RelativeToBaseURL");
            }

        }

        /// <summary>
        /// OpenInNewTab and WindowName are plain auto-properties, so unlike the other options they
        /// raise no change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1042, "Open In New Tab", new[] { "Common Properties" })]
        public bool OpenInNewTab { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1042, "Window Name", new[] { "Common Properties" })]
        public string WindowName { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Window Height", new[] { "View" })]
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height == value)
                    return;

                height = value;
                this.OnPropertyChanged("Height");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Window width", new[] { "View" })]
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width == value)
                    return;

                width = value;
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Backed by isChromeless, and the event name raised is "IsChrome", the property name
        /// rather than the field name.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(103, "Is Chromeless", new[] { "View" })]
        public bool IsChrome
        {
            get
            {
                return isChromeless;
            }
            set
            {
                if (isChromeless == value)
                    return;

                isChromeless = value;
                this.OnPropertyChanged("IsChrome");
            }
        }

        [ReadonlyEditor]
        [PropertyLabelPosition(ContextPropertyNodeLabelPosition.None)]
        [PropertyClassification(99, "Info Message", new[] { "Common Properties" })]
        public string Message
        {
            get
            {
                // The setter below discards any assigned value, so Message always returns this
                // fixed text.
                return "If the URL does not start with \"http://\" or \"https://\", it will be considered as relative and Decisions Portal base URL will be prepended.";
            }
            set
            {

            }
        }

        #endregion

    }
}
