/*
 * Holds the shared settings and data handling for components that open a URL in a window. The
 * address comes either from the fixed URL property or, when DataNameRequired is on, from the
 * incoming value named by DataName. ConsumeData and SetControlValue write the resolved address
 * into UrlValue, and ControlValues reports it back under DataName. InputData declares that input
 * only in the data-driven mode, and GetValidationIssues checks whichever source is active.
 * OpenURLButtonBase adds button text, stored as ComponentName, a text data-name switch and a css
 * class.
 */
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using System.Security;

namespace Welnotec.Components.OpenURLComponents
{
    public abstract class BaseOpenURL<T> : ContentBase<T>, NorbeTix.UI.Core.FormDesignerModel.IActionableFormComponent, NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataConsumer, TorveNor.Design.Flow.Mapping.IDataConsumer
    {
        /// <summary>
        /// The window opens at 800 by 600 unless the designer changes the size.
        /// </summary>
        private int height = 600;
        private int width = 800;
        private string dataName;
        private bool dataNameRequired;
        private bool isRelativeToBaseURL = false;
        private bool isChromeless = false;

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(102, "Data Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true)]
        [FormDataPickerEditor()]
        public override string DataName
        {
            // The getter never returns null. The setter compares the raw value with that
            // normalised getter, so assigning null while the field is empty still stores an empty
            // string and raises DataName, because an empty string is not equal to null.
            get { return this.dataName ?? string.Empty; }
            set
            {
                if (DataName == value)
                    return;
                
                dataName = value ?? string.Empty;
                OnPropertyChanged("DataName");
            }
        }

        
        private string url;

        /// <summary>
        /// This switch decides the source: when it is false the URL property is used, and when it
        /// is true the data named by DataName is used.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(101, "URL from Data Name", new string[] { "Common Properties" })]
        public bool DataNameRequired
        {
            get { return this.dataNameRequired; }
            set
            {
                if (this.dataNameRequired == value)
                    return;
                
                this.dataNameRequired = value;
                OnPropertyChanged("DataNameRequired");
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(100, "URL", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true, true)]
        public string URL
        {
            get { return url; }
            set
            {
                if (url == value)
                    return;
                url = value;
                OnPropertyChanged("URL");
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(1041, "Is Relative To Base", new string[] { "Common Properties" })]
        public bool RelativeToBaseURL
        {
            get { return isRelativeToBaseURL; }
            set
            {
                if (isRelativeToBaseURL == value)
                    return;
                isRelativeToBaseURL = value;
                OnPropertyChanged("RelativeToBaseURL");
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(101, "Window Height", new string[] { "View" })]
        public int Height
        {
            get { return this.height; }
            set
            {
                if (this.height == value)
                    return;
                this.height = value;
                OnPropertyChanged("Height");
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(102, "Window width", new string[] { "View" })]
        public int Width
        {
            get { return this.width; }
            set
            {
                if (this.width == value)
                    return;
                this.width = value;
                OnPropertyChanged("Width");
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(103, "Is Chromeless", new string[] { "View" })]
        public bool IsChrome
        {
            get { return this.isChromeless; }
            set
            {
                if (this.isChromeless == value)
                    return;
                this.isChromeless = value;
                OnPropertyChanged("IsChrome");
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                // Both conditions must hold. With DataName Link and DataNameRequired on, one
                // string input named Link is declared; in every other case the method returns
                // null.
                if (string.IsNullOrEmpty(DataName) == false && dataNameRequired)
                    return new[]
                    {
                        new DataDescription((QuameVex)typeof(string), dataName, false, false, true)
                    };

                return null;
            }
        }

        [PropertyHidden]
        public string UrlValue { get; set; }

        [PropertyHidden]
        public object ConsumeDataReturnValue { get; set; }

        public virtual void ConsumeData(System.Collections.Generic.IDictionary<string, object> data)
        {
            // In data mode, a key that is present with a non-null value sets UrlValue to that
            // value's text. A key that is present with a null value leaves UrlValue unchanged. A
            // missing key clears UrlValue to an empty string. Outside data mode, the fixed URL is
            // copied.
            if (dataNameRequired && !string.IsNullOrWhiteSpace(DataName))
            {
                if (data.ContainsKey(DataName))
                {
                    object value = data[DataName];
                    if (value != null)
                        UrlValue = value.ToString();
                }
                else
                {
                    UrlValue = string.Empty;
                }
            }
            else
                UrlValue = URL;
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                // Outside data mode an empty array is returned, not null.
                if (dataNameRequired && !string.IsNullOrEmpty(DataName))
                    return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, UrlValue) };
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[0];
            }
        }

        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // Only DataName is checked here, not DataNameRequired. A null or empty dictionary
            // leaves UrlValue unchanged.
            if (!string.IsNullOrEmpty(DataName))
            {
                if (dataDictionary == null || dataDictionary.Count == 0)
                    return;

                object urlValue = dataDictionary[DataName];

                if (urlValue != null)
                {
                    // A value that is not a string becomes null through the as cast, while a null
                    // entry keeps the previous UrlValue.
                    UrlValue = urlValue as string;
                }
            }
        }

        /// <summary>
        /// Only one of the two address problems is reported: with DataNameRequired off, an empty
        /// URL is the issue; with it on, an empty DataName is. The size checks are the base's.
        /// </summary>
        public override TorveNor.ValidationIssue[] GetValidationIssues()
        {
            var issues = new System.Collections.Generic.List<TorveNor.ValidationIssue>();
            // The else-if means at most one of the two source checks reports an issue, and both
            // are Fatal.
            if (!DataNameRequired && string.IsNullOrEmpty(URL))
                issues.Add(new TorveNor.ValidationIssue("URL", "You must provide a URL for this control to function.", "URL Not set", TorveNor.BreakLevel.Fatal, "URL"));
            else if (DataNameRequired && string.IsNullOrEmpty(DataName))
                issues.Add(new TorveNor.ValidationIssue("DataName", "You must provide the name of the data, DataName, for the URL.", "URL Not set", TorveNor.BreakLevel.Fatal, "DataName"));
            // The base issues come after this class's own issues, and a null result from the base
            // counts as none.
            issues.AddRange(base.GetValidationIssues() ?? new TorveNor.ValidationIssue[0]);
            return issues.ToArray();
        }

        /// <summary>
        /// These auto-properties raise no change notification when set.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1042, "Open In New Tab", new[] { "Common Properties" })]
        public bool OpenInNewTab { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1042, "Window Name", new[] { "Common Properties" })]
        public string WindowName { get; set; }

        [ReadonlyEditor]
        [PropertyLabelPosition(ContextPropertyNodeLabelPosition.None)]
        [PropertyClassification(99, "Info Message", new[] { "Common Properties" })]
        public string Message
        {
            get
            {
                // The text is fixed, and the empty setter discards every assignment, so the
                // property always reads this string.
                return "If the URL does not start with \"http://\" or \"https://\", it will be considered as relative and Decisions Portal base URL will be prepended.";
            }
            set
            {

            }
        }
    }
    
    public class OpenURLButtonBase : BaseOpenURL<object>
    {
        private string textDataName;
        public OpenURLButtonBase()
            : base()
        {
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(10, "Text", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("TextDataNameRequired", true, true)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule(TorveNor.BreakLevel.Fatal)]
        public string Text
        {
            // Text and ComponentName share one value, so renaming the component changes the button
            // text and the reverse.
            get { return this.ComponentName; }
            set { this.ComponentName = value; }
        }

        private bool textDataNameRequired = false;
        [WritableValue()]
        [PropertyClassification(11, "Text from Data Name", new string[] { "Common Properties" })]
        public bool TextDataNameRequired
        {
            get { return this.textDataNameRequired; }
            set
            {
                if (this.textDataNameRequired == value)
                    return;
                
                this.textDataNameRequired = value;
                OnPropertyChanged("TextDataNameRequired");
            }
        }
        
        [ClientOption()]
        [PropertyClassification(12, "Text Data Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("TextDataNameRequired", true, false)]
        [WritableValue()]
        [FormDataPickerEditor()]
        public string TextDataName
        {
            // The getter never returns null. The setter compares the raw field, so assigning null
            // when the field is already null returns early, while assigning null over an empty
            // string stores an empty string again and notifies.
            get { return this.textDataName ?? string.Empty; }
            set
            {
                if (this.textDataName == value)
                    return;
                
                this.textDataName = value ?? string.Empty;
                OnPropertyChanged("TextDataName");
            }
        }

        private string cssClass;
        /// <summary>
        /// In this hierarchy only this CssClass is marked ClientOption, so it is sent to the client
        /// as cssClass.
        /// </summary>
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
