/*
 * Implements a form control that shows a list of items as images with labels and lets the user
 * select one item or, when AllowMultipleSelections is on, several. Items that arrive under
 * DataName are turned by EvaluateDataSource into tuples of a generated key, a label with an image
 * reference, and the original item, and these tuples are held in the ListData field. Selections
 * come in three forms: as original objects under SelectedItemDataName, as keys from the client, or
 * as keys from saved server state. The selected original objects go back out through ProduceData,
 * but only on outcome paths marked Required or Optional. Images given as FileData or FileReference
 * are wrapped in providers whose ids are sent as image references and later resolved by GetFile
 * and GetFileName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.DataTypes;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer;

namespace Welnotec.Components {
    /// <summary>
    /// Designer-configured picker component; it consumes and produces form data, raises
    /// value-change events, and serves image files by provider id.
    /// </summary>
    [Writable]
    public class SilverImagePicker : ContentBase<FileData>, ISilverFormEventsProvider, IFormComponent, ISilverFormValidationSettingSource,
        ISilverFormDataConsumer, IDataConsumer, ISilverFormDataProducer, IDataProducer, IControlDataToClientDataConverter, INotifyControlValueChanged, IGetFileInfo, TorveNor.Design.ConfigurationStorage.IReadComplete {
        /// <summary>
        /// Holds every item as a (key, image info, original item) tuple, plus the current
        /// selection; the designer, server state and client data all read and write through this
        /// field.
        /// </summary>
        protected ListData<SilverImagePickerImageInfo> data;
        /// <summary>
        /// Providers created for file-based images. GetImageInfo appends to this list and nothing
        /// in this class clears it, so ids issued earlier still resolve in GetFile.
        /// </summary>
        System.Collections.Generic.List<IFileDataProvider> fileDataProviders = new System.Collections.Generic.List<IFileDataProvider>();
        /// <summary>
        /// Set to true once any item's image is a FileReference or FileData, and sent to the
        /// client; no code in this class sets it back to false.
        /// </summary>
        private bool IsImageFileData = false;

        private const string INPUT_DATA_NODE_NAME = "Input Data";
        private const string OUTPUT_DATA_NODE_NAME = "Output Data";
        /// <summary>
        /// Outcome path names whose produced data is required; the setters of this field and
        /// optionalOnOutputs remove overlap so that a path sits in at most one of the two.
        /// </summary>
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string[] paths;
        /// <summary>
        /// Last outcome scenario names read from the form surface; FillOutcomePaths refreshes it on
        /// every OutcomePaths read.
        /// </summary>
        private string[] outcomePaths;
        /// <summary>
        /// Cache of the scenarios last built by the OutcomePathsWithOutcomeType getter or assigned
        /// to its setter.
        /// </summary>
        private OutcomeScenario[] outcomeScenarios;
        private bool _allowMultipleSelections;

        public SilverImagePicker() : base() {
            // The comparer is given a reference to this picker, so item comparison can use the
            // picker's current settings.
            this.data = new ListData<SilverImagePickerImageInfo>(new SilverImagePickerComparer(this));
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(new string[] { OUTPUT_DATA_NODE_NAME }, "Multiple Selection", 0)]
        public bool AllowMultipleSelections {
            get { return _allowMultipleSelections; }
            set { _allowMultipleSelections = value; OnPropertyChanged("AllowMultipleSelections"); }
        }

        [PropertyClassification(0, "Type", new string[] { INPUT_DATA_NODE_NAME })]
        [DecisionsTypePickerEditorAttribute(true)]
        [WritableValue]
        public virtual DecisionsType Type {
            get { return type; }
            set {
                // Stores the type before rebuilding the dropdown options, so that the change
                // notifications below already see the new option lists; ImageDataField and
                // DisplayLabelField keep their values even if the new type lacks them.
                type = value;
                UpdateFieldOptions();
                OnPropertyChanged("Type");
                OnPropertyChanged("ImageDataField");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        private DecisionsType type;

        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Selected Data Name is required.")]
        [FormDataPickerEditor(false)]
        [PropertyClassification(1, "Selected Data Name", new string[] { OUTPUT_DATA_NODE_NAME })]
        [WritableValue]
        [ClientOption]
        public string SelectedItemDataName {
            get { return _selectedItemDataName; }
            set { _selectedItemDataName = value; OnPropertyChanged("SelectedItemDataName"); }
        }
        private string _selectedItemDataName;

        [WritableValue]
        [PropertyClassification(1, "Image Data Field", new string[] { INPUT_DATA_NODE_NAME })]
        [PropertyHiddenByValue("Type", null, true)]
        [SelectStringEditor("ImageFieldOptions", SelectStringEditorType.DropdownList, true)]
        public string ImageDataField {
            get { return _imageDataField; }
            set {
                _imageDataField = value;
                OnPropertyChanged("ImageDataField");
            }
        }
        private string _imageDataField;

        [WritableValue]
        [PropertyClassification(1, "Display Label Field", new string[] { INPUT_DATA_NODE_NAME })]
        [PropertyHiddenByValue("Type", null, true)]
        [SelectStringEditor("DisplayFieldOptions", SelectStringEditorType.DropdownList, true)]
        public string DisplayLabelField {
            get { return _displayLabelField; }
            set {
                _displayLabelField = value;
                OnPropertyChanged("DisplayLabelField");
            }
        }
        private string _displayLabelField;
        private string imagecssClass;
        private string labelcssClass;
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private ControlValidationSetting formValidationSetting;

        [WritableValue]
        [ClientOption]
        [PropertyClassification(0, "Data Name", new string[] { INPUT_DATA_NODE_NAME })]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Data name is required.")]
        [FormDataPickerEditor(false)]
        public override string DataName {
            get { return _dataName; }
            set { _dataName = value; OnPropertyChanged("DataName"); }
        }
        private string _dataName;

        /// <summary>
        /// Supplies the choices for the ImageDataField dropdown, which refers to this property by
        /// name.
        /// </summary>
        [PropertyHidden]
        private string[] ImageFieldOptions { get { return imageFieldOptions.ToArray(); } }
        [PropertyHidden]
        private string[] DisplayFieldOptions { get { return displayFieldOptions.ToArray(); } }

        [PropertyHidden]
        [ClientOption]
        public string SelectedItemDataKey {
            get {
                // Key under which selected item keys are stored in server state and client data;
                // for ComponentId "c1" it is "c1_Selected".
                return this.ComponentId + "_Selected";
            }
        }

        private System.Collections.Generic.List<string> imageFieldOptions = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> displayFieldOptions = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Rebuilds both dropdown option lists from the public properties of the native type behind
        /// Type.
        /// </summary>
        private void UpdateFieldOptions() {
            imageFieldOptions.Clear();
            displayFieldOptions.Clear();

            // If Type is null or has no native type, both lists stay empty after the clears above.
            if (Type?.GetNativeType() is { }) { 
                foreach (PropertyInfo p in this.Type.GetNativeType().GetProperties()) {
                    Type t = p.PropertyType;
                    if (t == null)
                        continue;
                    
                    // String properties can serve as an image reference or as a label, so they go
                    // into both lists. File properties go only into the image list. Properties of
                    // any other type are not offered.
                    if (t == typeof(string)) {
                        imageFieldOptions.Add(p.Name);
                        displayFieldOptions.Add(p.Name);
                    } else if (t == typeof(FileData) || t == typeof(FileReference)) {
                        imageFieldOptions.Add(p.Name);
                    }
                }
            }
        }

        public override string[] GetDataNames() {
            // Either entry may be null or empty if that name has not been configured.
            return new string[] { DataName, SelectedItemDataName };
        }

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames {
            get {
                // Flattens the OutputData names of every scenario and removes duplicates, so a
                // name shared by several paths appears once.
                return (this.OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name))).ExpandLists().Distinct().ToArray();
            }
        }

        /// <summary>
        /// Pulls the current outbound scenario names from the form surface; it does nothing when
        /// the surface is missing or is not a FormSurface.
        /// </summary>
        private void FillOutcomePaths() {
            if (this.Surface != null) {
                FormSurface formSurface = this.Surface as FormSurface;
                if (formSurface != null) {
                    outcomePaths = formSurface.OutboundScenarioNames;
                    bool pathsChanged = false;
                    // Only the counts are compared, so renaming a path without changing the number
                    // of paths leaves paths as it is.
                    if (Paths.Length != formSurface.OutboundScenarioNames.Length) {
                        // Must run before paths is overwritten: RefreshOutcomePath compares the
                        // old Paths with the new outcomePaths to detect that paths were removed.
                        RefreshOutcomePath();
                        pathsChanged = true;
                        paths = formSurface.OutboundScenarioNames;
                    }
                    if (pathsChanged) {
                        this.OnPropertyChanged("OutcomePaths");
                    }
                }
            }
        }

        [PropertyHidden]
        public string[] Paths {
            get {
                // Never returns null, so callers can read Length without a check.
                return paths ?? new string[0];
            }
            set {
                paths = value;
                this.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths {
            get {
                // Every read re-syncs with the surface and returns a sorted copy. The setter
                // ignores its value, because the list always comes from the surface.
                FillOutcomePaths();
                return (outcomePaths ?? new string[0]).OrderBy(k => k).ToArray();
            }
            set {  }
        }

        [PropertyClassification(106, "Outcome Scenarios", new string[] { "Outcome Scenarios" })]
        [OutcomeScenariosEditor]
        public OutcomeScenario[] OutcomePathsWithOutcomeType {
            get {
                // Rebuilds the scenarios from the current surface paths and the required and
                // optional lists on every read, and caches the result.
                return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, RequiredOnOutputs, OptionalOnOutputs);
            }
            set {
                outcomeScenarios = value;
                // Splits the edited scenarios into three lists by OutcomeType. NotUsedOnOutputs is
                // assigned last, and its setter removes its paths from the other two lists.
                this.RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                this.OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                this.NotUsedOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();
                this.OnPropertyChanged("RequiredOnOutputs");
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomePathsWithOutcomeType");
            }
        }

        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(106, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs {
            get {
                return requiredOnOutputs;
            }
            set {
                // An equal assignment returns before any notification or cross-list update, which
                // also ends the mutual calls between this setter and OptionalOnOutputs.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) {
                    return;
                }
                this.requiredOnOutputs = value;
                this.OnPropertyChanged("RequiredOnOutputs");
                // Removes newly required paths from the optional list. Example: optional [A, B]
                // and required set to [B] makes optional [A]. The OptionalOnOutputs setter then
                // finds nothing to remove from required, so the recursion stops after one step.
                List<string> tempPaths = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in requiredOnOutputs ?? new string[0]) {
                    if (tempPaths.Contains(path)) {
                        tempPaths.Remove(path);
                    }
                }
                // Assigns through the property only when something was removed, so change
                // notifications fire just for a real change.
                if ((optionalOnOutputs ?? new string[0]).Length != tempPaths.Count) {
                    this.OptionalOnOutputs = tempPaths.ToArray();
                }
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(107, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs {
            get {
                return optionalOnOutputs;
            }
            set {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) {
                    return;
                }
                this.optionalOnOutputs = value;
                this.OnPropertyChanged("OptionalOnOutputs");
                // Mirror of the RequiredOnOutputs setter: paths made optional are removed from the
                // required list, so the most recent assignment decides which list a path belongs
                // to.
                List<string> tempPaths = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string path in optionalOnOutputs ?? new string[0]) {
                    if (tempPaths.Contains(path)) {
                        tempPaths.Remove(path);
                    }
                }
                if ((requiredOnOutputs ?? new string[0]).Length != tempPaths.Count) {
                    this.RequiredOnOutputs = tempPaths.ToArray();
                }
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(108, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs {
            get {
                // Computed rather than stored: it returns the surface paths that are in neither
                // the required nor the optional list.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set {
                // Only removes the given paths from the required and optional lists and never adds
                // any. Assigning an empty array changes nothing apart from the notifications.
                List<string> requiredPaths = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> optionalPaths = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string path in value ?? new string[0]) {
                    if (requiredPaths.Contains(path)) {
                        requiredPaths.Remove(path);
                    }
                    if (optionalPaths.Contains(path)) {
                        optionalPaths.Remove(path);
                    }
                }
                if ((requiredOnOutputs ?? new string[0]).Length != requiredPaths.Count) {
                    this.RequiredOnOutputs = requiredPaths.ToArray();
                }
                if ((optionalOnOutputs ?? new string[0]).Length != optionalPaths.Count) {
                    this.OptionalOnOutputs = optionalPaths.ToArray();
                }
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios {
            get {
                // Required paths and optional paths get descriptions that differ only in their
                // fourth constructor argument; both use Type and SelectedItemDataName, and
                // AllowMultipleSelections as the third argument.
                DataDescription requiredDataDescription = new DataDescription(this.Type, SelectedItemDataName, AllowMultipleSelections, false, false);
                
                List <OutcomeScenarioData> ret = new List<OutcomeScenarioData>();
                foreach (string path in RequiredOnOutputs ?? new string[0]) {
                    
                    ret.Add(new OutcomeScenarioData(path, new DataDescription[] { requiredDataDescription }));
                }
                
                
                DataDescription optionalDataDescription = new DataDescription(this.Type, SelectedItemDataName, AllowMultipleSelections, true, false);

                // A path listed in both lists is described once, as required.
                foreach (string path in (optionalOnOutputs ?? new string[0]).Except(requiredOnOutputs ?? new string[0])) {
                    ret.Add(new OutcomeScenarioData(path, new DataDescription[] { optionalDataDescription }));
                }
                return ret.ToArray();
            }
        }

        [PropertyHidden]
        public FormTriggerType[] ProvidedEvents {
            // Selection change is the only form trigger this control offers.
            get { return new FormTriggerType[] { FormTriggerType.SelectionChanged }; }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(-5, "Image CSS Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ImageCssClass {
            get {
                return imagecssClass;
            }
            set {
                imagecssClass = value;
                this.OnPropertyChanged("ImageCssClass");
            }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(-5, "Label CSS Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass {
            get {
                return labelcssClass;
            }
            set {
                labelcssClass = value;
                this.OnPropertyChanged("LabelCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont {
            get { return this.useFormFont; }
            // Also names LabelAttributes, whose getter depends on useFormFont through
            // GetLabelAttributes.
            set { this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes {
            get { return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes); }
            set { this.labelAttributes = value; this.OnPropertyChanged("LabelAttributes"); }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Control Validation Settings", new string[] { "View", "Validations" })]
        public ControlValidationSetting FormValidationSetting {
            get {
                return this.formValidationSetting;
            }
            set {
                this.formValidationSetting = value;
                this.OnPropertyChanged("FormValidationSetting");
            }
        }
        
        /// <summary>
        /// Calls the shared refresh helper only when the old Paths list is longer than the new
        /// surface list, that is, when paths were removed. Growth or equal counts return early.
        /// </summary>
        private void RefreshOutcomePath()
        {
            if (this.Paths.Length <= this.outcomePaths.Length)
            {
                return;
            }
            else
            {
                FormDataProducerHelpers.RefreshOutcomePath(this);
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data) {
            // A value that is not IEnumerable becomes null here, and EvaluateDataSource turns null
            // into an empty item list.
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName)) {
                IEnumerable e = data[DataName] as IEnumerable;

                this.SetItemsSource(this.EvaluateDataSource(e));
            }

            // Items are set before the selection, so the selection is applied to the list that was
            // just loaded.
            if (!string.IsNullOrEmpty(SelectedItemDataName) && data.ContainsKey(SelectedItemDataName)) {
                IEnumerable selectedData;
                if (!AllowMultipleSelections) {
                    // In single-selection mode the value is wrapped as it is, so a null value
                    // becomes a one-element array that holds null.
                    selectedData = new object[] { data[SelectedItemDataName] };
                } else {
                    // In multiple mode a value that is not IEnumerable is passed on as null.
                    selectedData = data[SelectedItemDataName] as IEnumerable;
                }

                this.SetSelected(selectedData);
            }
        }

        /// <summary>
        /// The bool returned by ListData reports whether anything changed; the ServerData setter
        /// uses it to decide whether to raise events.
        /// </summary>
        private bool SetItemsSource(Tuple<string, SilverImagePickerImageInfo, object>[] source) {
            return data.SetItems(source);
        }

        private bool SetSelected(IEnumerable source) {
            return data.SetSelected(source);
        }
        
        private void SetSelectedByKey(string[] keys) {
            data.SetSelectedByKey(keys);
        }

        /// <summary>
        /// Builds one tuple per source item: a new Guid string as its key, the label and image
        /// reference, and the original object, which GetServerValue later returns.
        /// </summary>
        private Tuple<string, SilverImagePickerImageInfo, object>[] EvaluateDataSource(IEnumerable source) {
            List<Tuple<string, SilverImagePickerImageInfo, object>> tuples = new List<Tuple<string, SilverImagePickerImageInfo, object>>();

            if (source != null) {
                foreach (object sourceItem in source) {
                    // Convert our source item into a friendlier internal structure for work
                    SilverImagePickerImageInfo convertedItem = new SilverImagePickerImageInfo(
                        this.GetDisplayLabelForItem(sourceItem),
                        this.GetImageInfo(sourceItem)
                    );

                    // Keys are regenerated on every evaluation, so the same item loaded twice gets
                    // different keys. Only SetServerStateData reuses saved keys.
                    tuples.Add(new Tuple<string, SilverImagePickerImageInfo, object>(Guid.NewGuid().ToString(), convertedItem, sourceItem));
                }
            }

            return tuples.ToArray();
        }

        private string GetImageInfo(object convertedItem) {
            // Reads the ImageDataField value from the item; the result depends on that value's
            // runtime type.
            object item = DataUtilities.GetValue(convertedItem, this.ImageDataField, false, true);

            switch (item) {
                // A string is passed to the client unchanged as the image reference.
                case string str:
                    return str;
                case FileReference file:
                    // File values are wrapped in a provider that is kept in fileDataProviders, and
                    // only the provider's Id is returned, so GetFile and GetFileName can resolve
                    // it later.
                    FileReferenceDataProvider fileReferenceDataProvider = new FileReferenceDataProvider(file);
                    fileDataProviders.Add(fileReferenceDataProvider);
                    IsImageFileData = true;
                    return fileReferenceDataProvider.Id;
                case FileData file:
                    FileDataDataProvider fileDataDataProvider = new FileDataDataProvider(file);
                    fileDataProviders.Add(fileDataDataProvider);
                    IsImageFileData = true;
                    return fileDataDataProvider.Id;
            }

            // A null value, or a value of any other type, gives no image reference.
            return null;
        }

        private string GetDisplayLabelForItem(object convertedItem) {
            // With no DisplayLabelField the item itself becomes the label, so an item "Cat" shows
            // as "Cat". Interpolation turns a null value into an empty label.
            return $"{(string.IsNullOrWhiteSpace(DisplayLabelField) ? convertedItem : DataUtilities.GetValue(convertedItem, DisplayLabelField, false, true))}";
        }

        public Dictionary<string, object> ProduceData(string outcomePath) {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (!string.IsNullOrWhiteSpace(SelectedItemDataName)) {
                // Data is produced only for paths marked Required or Optional; any other path, or
                // an empty SelectedItemDataName, gives an empty dictionary.
                if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) || (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)) {
                    data.Add(SelectedItemDataName, GetServerValue());
                }
            }

            return data;
        }

        private object GetServerValue() {
            // Returns the original source objects, not the generated keys.
            object[] ser = this.data.SelectedItems.Select(t => t.Item3).ToArray();
            // Multiple mode returns an object array, or null when nothing is selected. Single mode
            // returns the first selected object or null.
            if (AllowMultipleSelections) {
                if (ser.Count() > 0) {
                    return ser;
                }

                return null;
            }
            return ser.FirstOrDefault();
        }

        [PropertyHidden]
        public DataDescription[] InputData {
            // Declares the item list under DataName and the incoming selection under
            // SelectedItemDataName, both typed by Type.
            get { return new DataDescription[] { new DataDescription(Type, DataName, true, true, false), new DataDescription(Type, SelectedItemDataName, AllowMultipleSelections, true, false) }; }
        }

        public DataPair[] GetServerStateData() {
            // Saves each item's key with its original object, and the selected keys separately, so
            // that SetServerStateData can rebuild the same keys and selection.
            return new DataPair[] {
                    new DataPair(this.ComponentId, data.ItemsSource.Select(itmSrc => new DataPair(itmSrc.Item1, itmSrc.Item3)).ToArray()),
                    new DataPair(SelectedItemDataKey, data.SelectedItems.Select(itmSrc => itmSrc.Item1).ToArray())
            };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData) {
            if (serverStateData.ContainsKey(this.ComponentId)) {
                DataPair[] dataPairs = serverStateData[this.ComponentId] as DataPair[];

                // Rebuilds the tuples with the saved keys and derives labels and image references
                // again from the original objects; file images therefore get new provider ids.
                this.SetItemsSource(
                    dataPairs.Select(itmSrc => new Tuple<string, SilverImagePickerImageInfo, object>(
                                        itmSrc.Name, new SilverImagePickerImageInfo(
                                                                this.GetDisplayLabelForItem(itmSrc.OutputValue),
                                                                this.GetImageInfo(itmSrc.OutputValue)),
                                            itmSrc.OutputValue)
                                    ).ToArray());
            }

            if (serverStateData.ContainsKey(this.SelectedItemDataKey)) {
                string[] selectedItemKeys = serverStateData[this.SelectedItemDataKey] as string[];

                // Restoring by key works because the item keys were reused above, not regenerated.
                this.data.SetSelectedByKey(selectedItemKeys);
            }
        }

        public event ControlValueChangedEventHandler ValueChanged;

        [PropertyHidden]
        public IDictionary<string, object> ServerData {
            get {
                // Exposes the current selection under SelectedItemDataName, in the shape that
                // GetServerValue returns.
                return new Dictionary<string, object>() {
                    { SelectedItemDataName, GetServerValue() }
                };
            }
            set {
                if (value == null) {
                    return;
                }

                bool modifiedItemSource = false;
                bool modifiedSelectedItem = false;

                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName)) {
                    IEnumerable source = value[DataName] as IEnumerable;
                    modifiedItemSource = this.SetItemsSource(this.EvaluateDataSource(source));
                    // Reapplies the previously selected source objects to the new item list, so a
                    // selection can survive a reload of the items.
                    modifiedSelectedItem = SetSelected(this.data.SelectedItems.Select(t => t.Item3));
                }

                if (value.ContainsKey(SelectedItemDataName)) {
                    object val = value[SelectedItemDataName];
                    // A non-null value replaces the selection: it is wrapped in single mode, or
                    // used as it is in multiple mode. A multiple-mode value that is not
                    // IEnumerable leaves the selection and the modified flag unchanged.
                    if (val is {}) {
                        if (!AllowMultipleSelections) {
                            modifiedSelectedItem = SetSelected(new object[] { val });
                        } else if (val is IEnumerable) {
                            modifiedSelectedItem = SetSelected(val as IEnumerable);
                        }
                    } else {
                        // A null value clears the selection.
                        modifiedSelectedItem = SetSelected(new object[0]);
                    }
                }

                List<IDecisionsControlServerEvent> events = new List<IDecisionsControlServerEvent>();
                if (modifiedItemSource) {
                    // The data event carries the new items under DataName, and the selection event
                    // follows it, so listeners see both changes from one assignment.
                    events.Add(new DataChangedServerEvent(new DataPair[] { new DataPair(DataName, this.data.Items) }));
                }
                if (modifiedSelectedItem) {
                    events.Add(new SelectionChangedServerEvent());
                }
                this.RaiseControlEvents(events);

            }
        }

        protected void RaiseControlEvents(IEnumerable<IDecisionsControlServerEvent> events) {
            // Nothing is raised when every event is null or nobody is subscribed; the events are
            // copied into an array for the event arguments.
            if (events.Any(ev => ev != null) && ValueChanged != null) {
                ValueChanged(this, new ControlValueChangedEventArgs(this, events.ToArray()));
            }
        }

        public DataPair[] GetItemSourceData() {
            // Sends only each key and its image info to the client; an empty array is returned
            // when there is no item source.
            return this.data.ItemsSource?.Select(s => new DataPair(s.Item1, s.Item2))?.ToArray() ?? new DataPair[0];
        }

        public string[] GetSelectedItems() {
            // Returns null, not an empty array, when SelectedItems is null.
            return this.data.SelectedItems?.Select(s => s.Item1)?.ToArray();
        }

        [PropertyHidden]
        public DataPair[] ClientData {
            get {
                // Sends the items, the selected keys and the file-image flag. DataName and
                // SelectedItemDataName are sent with null values, so the original objects stay on
                // the server.
                return new DataPair[] {
                        new DataPair(ComponentId, GetItemSourceData()),
                        new DataPair(SelectedItemDataKey, GetSelectedItems()),
                        new DataPair($"{ComponentId}_imageFileData", IsImageFileData),
                        new DataPair(DataName, null),
                        new DataPair(SelectedItemDataName, null)
                };
            }
            set {
                if (value == null) {
                    return;
                }

                // Of everything the client sends, only the selected keys are read; the items are
                // kept as the server has them.
                DataPair dp = value.FirstOrDefault(s => s.Name == this.SelectedItemDataKey);
                if (dp != null) {
                    // The client value is expected as an object array of key strings; a null value
                    // gives null keys.
                    string[] keys = ((object[])dp.OutputValue)?.Cast<string>()?.ToArray();
                    SetSelectedByKey(keys);
                }
            }
        }

        private DataPair[] GetClientData() {
            return data.ItemsSource.Select(t => new DataPair(t.Item1, t.Item2)).ToArray();
        }

        public override ValidationIssue[] GetValidationIssues() {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            // The field checks run only when Type is set, because the field dropdowns stay empty
            // without a type.
            if (this.Type == null) {
                issues.Add(new ValidationIssue(this, "Type is required", "", BreakLevel.Fatal, "Type"));
            }

            if (this.Type != null && string.IsNullOrEmpty(this.ImageDataField)) {
                issues.Add(new ValidationIssue(this, "Image data field is required", "", BreakLevel.Fatal, "ImageDataField"));
            }

            if (this.Type != null && string.IsNullOrEmpty(this.DisplayLabelField)) {
                issues.Add(new ValidationIssue(this, "Display label field is required", "", BreakLevel.Fatal, "DisplayLabelField"));
            }


            // The surface must offer at least one outcome path, and at least one of them must be
            // marked Required or Optional.
            if (this.OutcomePaths.IsEmpty()) {
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            } else if (this.RequiredOnOutputs.IsEmpty() && this.OptionalOnOutputs.IsEmpty()) {
                issues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            }

            return issues.ToArray();
        }

        public Stream GetFile(string fileId){
            // Takes the first provider with a matching id; an unknown id gives null.
            return fileDataProviders.FirstOrDefault(t => t.Id == fileId)?.GetFile();
        }

        public string GetFileName(string fileId){
            return fileDataProviders.FirstOrDefault(t => t.Id == fileId)?.FileName;
        }

        public void ReadComplete() {
            // Rebuilds the field dropdowns from Type after configuration has been read.
            this.UpdateFieldOptions();
        }

        public bool SetServerData(IDictionary<string, object> serverData) {
            this.ServerData = serverData;
            // Always reports success once the assignment has run through the ServerData setter.
            return true;
        }
        public IDictionary<string, object> GetServerData() {
            return this.ServerData;
        }
    }
}
