/*
 * Defines form components for a designer: a radio button list, a rich text box that feeds its
 * value to rules, and a rich text display, plus a label subclass of the display. Properties carry
 * designer attributes, and their setters raise change notifications named after the property. The
 * rich text display either shows its own XmlText or takes its value from form data under DataName,
 * and StaticInput chooses between the two. The rich text box can pass its value to rules as plain
 * text. It stores that choice under the "sendPlain" key through Save and Read.
 */
using System;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Utilities.Data;
namespace Welnotec.Components
{
    public class SilverRadioButtonList : ListBase<object> {
        /// <summary>
        /// Shared by IsBorderNeeded and HasTransparentBackground with opposite meanings, so setting
        /// either one changes what the other reports.
        /// </summary>
        private bool isBorderNeeded;
        private bool isHorizontal;
        private bool useFormFont = false;

        private NorbeTix.UI.Utilities.LabelAttributes labelAttributes;
        private string checkBoxCssClass;
        private string itemTextCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public bool IsBorderNeeded {
            get { return isBorderNeeded; }
            set {
                this.isBorderNeeded = value;
                this.OnPropertyChanged("IsBorderNeeded");
            }
        }

        [PropertyClassification(1, "Transparent Background", new string[]{"View"})]
        public bool HasTransparentBackground {
            // Inverted view of isBorderNeeded: for example, IsBorderNeeded = true makes this
            // return false.
            get { return !IsBorderNeeded; }            
            set {
                // Writes the field directly, so only the "HasTransparentBackground" notification
                // fires and no notification is raised for IsBorderNeeded.
                this.isBorderNeeded = !value;
                this.OnPropertyChanged("HasTransparentBackground");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Is Horizontal", new string[] { "View" })]
        public bool IsHorizontal {
            get { return this.isHorizontal; }
            set {
                this.isHorizontal = value;
                OnPropertyChanged("IsHorizontal");
            }

        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes LabelAttributes {
            // The result comes from GetLabelAttributes, which receives useFormFont and the
            // labelAttributes field by reference, so the returned value depends on UseFormFont as
            // well as on the stored attributes.
            get { return this.GetLabelAttributes(useFormFont, ref this.labelAttributes); }
            set {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont {
            get { return this.useFormFont; }
            set {
                // Passes "LabelAttributes" to ChangeProperty along with "UseFormFont", because the
                // LabelAttributes getter reads useFormFont and its visibility attribute is keyed
                // on UseFormFont.
                base.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        /// <summary>
        /// Defaults to true, so a new list starts without a border, and the BorderThicknessValue
        /// property is keyed on this flag.
        /// </summary>
        private bool noBorder = true;

        [ClientOption]
        [PropertyClassification(1, "No Border", new string[] { "View", "Border" })]
        [WritableValue]
        public bool NoBorder {
            get { return this.noBorder; }
            set {
                this.noBorder = value;
                base.OnPropertyChanged(nameof(NoBorder));
            }
        }

        double borderThicknessValue = 1.000;

        [ClientOption]
        [PropertyClassification(2, "Border Thickness", new string[] { "View", "Border" })]
        [PropertyHiddenByValue("NoBorder", true, true)]
        [WritableValue]
        public double BorderThicknessValue {
            get { return this.borderThicknessValue; }
            set {
                this.borderThicknessValue = value;
                base.OnPropertyChanged(nameof(BorderThicknessValue));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Container Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass {
            // The value is kept in the checkBoxCssClass field even though the property is named
            // ContainerCssClass.
            get { return this.checkBoxCssClass; }
            set {
                this.checkBoxCssClass = value;
                this.OnPropertyChanged("ContainerCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Item Text Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public string ItemTextCssClass {
            get { return this.itemTextCssClass; }
            set {
                this.itemTextCssClass = value;
                this.OnPropertyChanged("ItemTextCssClass");
            }
        }


        public override void Read(ReadStream stream){
            base.Read(stream);

            // Maps a stored "DataName" value onto SelectedItemDataName after base.Read has run, so
            // this value overrides anything base.Read set for SelectedItemDataName; streams
            // without the key keep the base result.
            if (stream.ContainsValue("DataName")){
                this.SelectedItemDataName = stream.GetValue<string>("DataName");
            }
        }

        [PropertyHidden]
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        public new string DataName 
        {
            get
            {
                // Pure forwarder: reading or writing DataName on this type acts on
                // SelectedItemDataName, and the member hides the inherited DataName.
                return SelectedItemDataName;
            }
            set
            {
                SelectedItemDataName = value;
            }
        }
    }


    public class SilverRichLabel : SilverRichTextDisplay{
        [WritableValue]
        [PropertyHidden]
        public override bool StaticInput { get ; set; }
    }

    public class SilverRichTextBox : DataContentBase<object, string>, 
        ISilverFormRuleDataProducer, IRaiseValueChangeEventOnExit {

        public SilverRichTextBox() {
            this.Initialize();
        }

        private void Initialize(){
            // Each instance gets a fresh GUID as its ComponentId.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "RichTextBox";

            // set default size
            this.RequestedWidth = 600;
            this.RequestedHeight = 150;
        }

        [ClientOption]
        [PropertyHidden]
        public override string DefaultValue {
            get {
                // When StaticInput is false the default is always empty; otherwise XmlText is the
                // default. The value passed to the setter goes to base.DefaultValue and is never
                // read back by this getter.
                if (!this.StaticInput) {
                    return string.Empty;
                }

                return this.XmlText;
            }
            set {
                base.DefaultValue = value;
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [RichTextInputEditor(true)]
        [PropertyClassification(1, "RichText", new string[]{"Data"})]
        public string XmlText{
            get{ return xmlText; }
            set{
                xmlText = value;
                this.OnPropertyChanged("XmlText");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Send Plain Text to Rules", new string[] { "Data" })]
        public bool SendPlainTextToRules {
            get { return this.sendPlainTextToRules; }
            set {
                base.ChangeProperty(ref this.sendPlainTextToRules, value, "SendPlainTextToRules");
            }
        }

        #region cssclass
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor( "CssClassList", SelectStringEditorType.DropdownList, true )]
        public string CssClass {
            get { return this.cssClass; }
            set {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
        #endregion

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Default Font", new string[] { "Data" })]
        [SelectStringEditor("EditorFonts", SelectStringEditorType.DropdownList, true)]
        public string DefaultFont {
            get { return defaultFont; }
            set {
                defaultFont = value;
                this.OnPropertyChanged("DefaultFont");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Default Font Size", new string[] { "Data" })]
        [SelectStringEditor("EditorFontsSize", SelectStringEditorType.DropdownList, false)]
        public string DefaultFontSizeString {
            get { return defaultFontSizeString; }
            set {
                defaultFontSizeString = value;
                this.OnPropertyChanged("DefaultFontSizeString");
            }
        }

        [ClientOption]
        [PropertyHidden]
        public double DefaultFontSize{
            get { return Convert.ToDouble( defaultFontSizeString ); }
            set { }
        }

        /// <summary>
        /// Defaults to true, and Read keeps this default when a stream has no "sendPlain" entry.
        /// </summary>
        private bool sendPlainTextToRules = true;

        private string defaultFont = "Arial";
        private string defaultFontSizeString = "9";

        [TorveNor.Design.Properties.PropertyHidden(true)]
        public string[] EditorFonts {
            // A new array is built on each read. The DefaultFont editor refers to this property by
            // the name "EditorFonts".
            get { return (new string[] { "Arial", "Comic Sans MS", "Courier New", "Georgia", "Times New Roman", "Trebuchet MS", "Verdana" }); }
        }

        [TorveNor.Design.Properties.PropertyHidden(true)]
        public string[] EditorFontsSize {
            // Lists the choices for DefaultFontSizeString, whose editor names "EditorFontsSize".
            // Each entry must parse as a number for DefaultFontSize to work.
            get { return (new string[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" }); }
        }

        public override void Read(ReadStream stream){
            base.Read(stream);

            if (stream.ContainsValue("sendPlain")){
                // Assigns the field directly, so no change notification is raised while loading.
                this.sendPlainTextToRules = stream.GetValue<bool>("sendPlain");
            }
        }

        public override void Save(WriteStream stream){
            base.Save(stream);

            // Written under the same "sendPlain" key that Read looks for, after the base data.
            stream.Add("sendPlain", this.sendPlainTextToRules );
        }


        private string xmlText;
        private string cssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }

        /// <summary>
        /// Builds a map from outcome path to a data dictionary. With plain-text mode off, the work
        /// is handed to base.ProduceData unchanged.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths) {
            if (!this.SendPlainTextToRules) {
                return base.ProduceData(outcomePaths);
            }
            Dictionary<string, Dictionary<string, object>> outcomeXpathToData = new Dictionary<string, Dictionary<string, object>>();

            // A null outcomePaths array yields an empty result. A path that appears twice and
            // qualifies both times makes the second Add throw ArgumentException.
            foreach (string outcomePath in outcomePaths ?? new string[0]) {
                Dictionary<string, object> outputData = new Dictionary<string, object>();

                if (!string.IsNullOrWhiteSpace(this.DataName)) {
                    // A path contributes data only if it appears in RequiredOnOutputs or
                    // OptionalOnOutputs. Example: outcomePaths {"A","B"} with RequiredOnOutputs
                    // {"A"} and OptionalOnOutputs null yields only "A" mapped to {DataName:
                    // converted text}.
                    if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1) || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1)) {
                        string convertedValue = this.GetValue() ?? string.Empty;
                        convertedValue = StringUtils.ConvertCustomHtmlToAscii(convertedValue);
                        outputData.Add(this.DataName, convertedValue);
                    }
                }

                // Paths with nothing to contribute are left out rather than mapped to empty
                // dictionaries.
                if (outputData.Count > 0) {
                    outcomeXpathToData.Add(outcomePath, outputData);
                }
            }

            return outcomeXpathToData;
        }

        protected override string GetValue() {
            if (this.ValueObject != null) {
                // A null ValueObject reads as an empty string, so callers of GetValue never see
                // null.
                return this.ValueObject.ToString();
            }
            return string.Empty;
        }
        protected override bool SetValue(string value) {
            if (!string.IsNullOrEmpty(value)) {
                // The case-insensitive "script" substring check is only a prefilter: any text
                // containing it, such as "Javascript", is passed to EncodeScriptTags before
                // comparison and storage.
                if (value.IndexOf("script", StringComparison.OrdinalIgnoreCase) > -1) {
                    value = StringUtils.EncodeScriptTags(value);
                }
            }

            // Stores the value and reports true only when the converted new value differs from the
            // converted current value. A null value is stored as an empty string.
            if (this.GetConvertedValue(this.ValueObject) != this.GetConvertedValue(value)) {
                this.ValueObject = value ?? string.Empty;
                return true;
            }
            return false;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues(){
            // Starts from the base issues, and a null base result is treated as no issues.
            List<ValidationIssue> issues = new List<ValidationIssue>( base.GetRuntimeValidationIssues() ?? new ValidationIssue[0] );

            // Adds a runtime issue when the text is blank but at least one output requires it.
            // GetRuntimeErrorMessage returns the message and supplies the affected output paths
            // through its out parameter.
            if (string.IsNullOrWhiteSpace(this.GetValue()) && !TorveNor.Utilities.ArrayUtilities.IsEmpty(this.RequiredOnOutputs)){
                string[] outputXpaths;
                issues.Add( new ValidationIssue(this, this.GetRuntimeErrorMessage( out outputXpaths ), outputXpaths ) );
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Returns a single pair keyed by DataName, converted to plain text when
        /// SendPlainTextToRules is set and raw otherwise.
        /// </summary>
        public DataPair[] ProduceDataForRules(){
            string value = this.GetValue() ?? string.Empty;
            if (this.SendPlainTextToRules) { 
                 value = StringUtils.ConvertCustomHtmlToAscii( value );
            }
            return new DataPair[] { new DataPair(this.DataName, value) };
        }


        [TorveNor.Design.Properties.PropertyHidden]
        public DataDescription[] RuleOutputData{
            get{ 
                // Always empty: this component declares no rule output data.
                return new DataDescription[0];
            }
        }
    }

    public class SilverRichTextDisplay : ContentBase<object>, IComponentQuickEdit, IComponentReplacement, ISilverFormDataConsumer, IDataConsumer {
        public SilverRichTextDisplay() {
            this.Initialize();
        }

        private void Initialize() {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "RichTextDisplay";

            // set default size
            this.RequestedWidth = 100;
            this.RequestedHeight = 100;
        }

        #region component properties
        private string dataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Input Data Name", new string[] { "Data" })]
        [PropertyHiddenByValue("StaticInput", true, true)]
        [FormDataPickerEditor( false )]
        public override string DataName {
            get {
                // Never returns null; the setter also stores null as an empty string.
                return this.dataName ?? string.Empty;
            }
            set {
                this.dataName = value ?? string.Empty;
                this.OnPropertyChanged("DataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Rich Text", new string[]{"Data"})]
        [RichTextInputEditor( true )]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public string XmlText{
            get{ return this.xmlText; }
            set{
                this.xmlText = value;
                this.OnPropertyChanged("XmlText");
            }
        }

        private bool staticInput;
        [WritableValue]
        [PropertyClassification(10, "Static Input", new string[] { "Data" })]
        public virtual bool StaticInput {
            get {
                return this.staticInput;
            }
            set {
                this.staticInput = value;
                if (!this.staticInput) {
                    // Turning static input off clears XmlText through its setter, which raises the
                    // XmlText notification before the StaticInput notification.
                    this.XmlText = null;
                }
                this.OnPropertyChanged("StaticInput");
            }
        }
        #endregion
        #region advanced properties
        private bool showScrollbars = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Show Scrollbars", new string[] { "Behavior" })]
        public bool ShowScrollbars {
            get { return this.showScrollbars; }
            set {
                base.ChangeProperty(ref this.showScrollbars, value, "ShowScrollbars");
            }
        }
        #endregion

        #region event properties
        [PropertyHidden]
        public override bool RespectTabbing {
            // Always false, and the property has no setter.
            get { return false; }
        }
        #endregion

        #region cssclass
        private string xmlText;
        private string cssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass {
            get { return this.cssClass; }
            set {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
        #endregion

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data) {
            // In data-bound mode the value is taken only when DataName is set and the key exists
            // in data. A present value is cast to string, so a non-string value throws
            // InvalidCastException. A null value leaves ValueObject unchanged.
            if (!this.StaticInput /*component is not a rich text input*/ && !string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName)) {
                object dataValue = data[this.DataName];
                if (dataValue != null) {
                    this.ValueObject = (string)dataValue;
                    return;
                }
            } else if (this.StaticInput) {
                // In static mode the incoming data is ignored and the display shows XmlText.
                this.ValueObject = this.XmlText;
            }
        }

        [PropertyHidden]
        public override DataPair[] ControlValues {
            get {
                // Only data-bound components with a DataName report a value; static ones report an
                // empty array.
                if (!this.StaticInput && !string.IsNullOrEmpty(this.DataName)) {
                    return new DataPair[] { 
                        new DataPair(this.DataName, this.ValueObject)
                    };
                }
                else{
                    return new DataPair[0];
                }
            }
        }

        public override void SetControlValue( TorveNor.Utilities.Data.FormDataDictionary dataDictionary ) {
            // Unlike ConsumeData, this does not check StaticInput. It returns early on a null or
            // empty dictionary and ignores values that are not strings.
            if (!string.IsNullOrEmpty(this.DataName)) {
                if (dataDictionary == null || dataDictionary.Count == 0) {
                    return;
                }

                object dataValue = dataDictionary[this.DataName];
                if ((dataValue != null) && (dataValue is string)) {
                    this.ValueObject = dataValue as string;
                }
            }
        }

        public DataDescription[] InputData {
            get {
                if (this.StaticInput) {
                    // Static displays declare no input data and return null instead of an empty
                    // array.
                    return null;
                }

                // Declares one string input under the raw dataName field.
                return new DataDescription[]{ new DataDescription(new QuameVex(typeof(string)), this.dataName, false, false, true) };
            }
        }

        public override ValidationIssue[] GetValidationIssues(){
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange( base.GetValidationIssues() );

            // A data-bound display without a DataName is reported as a Fatal issue against the
            // "DataName" property.
            if (!this.StaticInput && string.IsNullOrEmpty(this.DataName)) {
                issues.Add(new ValidationIssue(this, "Property DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
            }
            return issues.ToArray();
        }

        void IComponentQuickEdit.SetQuickEditValue(string value) {
            this.DataName = value;
            // Sets the data name and renames the component after it: for example, "Notes" with
            // QuickComponentName "X" gives "Notes [X]".
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        bool IComponentQuickEdit.CanGenerateLabel {
            get { return true; }
        }

        string IComponentQuickEdit.EditorWatermark {
            get { return "Set Data Name"; }
        }

        string[] IComponentReplacement.GetMergeProperties() {
            // Always empty, so no properties are named for merging.
            return new string[0];
        }
    }
}
