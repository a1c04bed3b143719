/*
 * Keeps a set of uploaded files as a list of (id, file name, value) entries and passes them to a
 * flow as a typed array of FileData or FileReference. At design time its properties set the output
 * type, the size limit, the allowed extensions and the button look, and they mark which outcome
 * paths require the data, which carry it optionally and which ignore it; the Required, Optional
 * and NotUsed setters keep those path lists from overlapping. At runtime, values arrive through
 * ConsumeData, ServerData, ClientData or SetServerStateData, and each of these changes FilesInfo.
 * Values leave through ProduceData, ServerData, ClientData and GetServerStateData, which read
 * FilesInfo back out, mostly through GetOutputValue. Design-time checks live in
 * GetValidationIssues and upload checks in GetRuntimeValidationIssues, while BeforeSerializing
 * fills the label texts just before the form surface is serialized.
 */
using System;
using System.CodeDom;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ComponentData;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using System.ComponentModel;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System.Collections;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// The runtime value is held in the FilesInfo list rather than in a single value field, and the
    /// members behind most of these interfaces read or rewrite that list.
    /// </summary>
    public class SilverMultiFileUpload : ContentBase<object>, IComponentQuickEdit, IComponentReplacement, INotifyControlValueChanged, ISilverFormEventsProvider, IFormComponent, IControlDataToClientDataConverter, ISilverFormDataConsumer, IDataConsumer, IGetFileInfo, IBeforeFormSessionSurfaceSerializing, ISilverFormDataProducer, IDataProducer, IRuntimeValidationProvider, ISilverFormAsyncDataProducer, ITranslate
    {
        /// <summary>
        /// Key under which the file array is produced, consumed and described; while it is blank,
        /// OutcomeScenarios stays empty and InputData returns null.
        /// </summary>
        private string dataName;
        /// <summary>
        /// The required and optional path lists are written by Read and Save under their own keys,
        /// and their setters keep them from sharing a path.
        /// </summary>
        string[] requiredOnOutputs;
        string[] optionalOnOutputs;
        bool translate;
        OutcomeScenario[] outcomeScenarios;

        /// <summary>
        /// Limit in kilobytes. It starts at 1024, and the MaxFileSize getter puts 1024 back
        /// whenever the field holds 0.
        /// </summary>
        int maxFileSize = 1024;
        bool specifyMaxFileSize;
        bool specifyInputs;
        /// <summary>
        /// FileData mode is the default, so AllowSpecifyingMaxFileSize starts out true.
        /// </summary>
        MultiFileOutputType multiFileOutputType = MultiFileOutputType.FileData;

        MultiFileUploadButtonType multiFileUploadButtonType = MultiFileUploadButtonType.Link; 

        UploadButtonHorizontalAlignment buttonHorizontalAlignment = UploadButtonHorizontalAlignment.Left;

        UploadButtonVerticalAlignment buttonVerticalAlignment = UploadButtonVerticalAlignment.Bottom;
        bool specifyAllowedExtensions;
        string[] allowedExtensions;

        /// <summary>
        /// Default client message; BeforeSerializing writes the current value back through
        /// GetInvalidExtensionMessage.
        /// </summary>
        string invalidExtensionMessage = "File(s) extension are not valid extensions.";

        public SilverMultiFileUpload()
        {
            // Created here so that runtime members can enumerate FilesInfo at once; each tuple is
            // (file id, file name, FileData or FileReference value).
            FilesInfo = new List<Tuple<string, string, object>>();
        }

        /// <summary>
        /// Reads the two path lists under the same keys that Save writes. They go straight into the
        /// fields and bypass the setters, so no overlap pass runs and no change events fire while
        /// loading.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        /// <summary>
        /// Writes the path lists after the base data, under the keys that Read expects.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
        }
        
        /// <summary>
        /// The limit is compared with file length divided by 1024 in GetRuntimeValidationIssues.
        /// The editor hides it according to AllowSpecifyingMaxFileSize.
        /// </summary>
        [PropertyHiddenByValue("AllowSpecifyingMaxFileSize", false, true)]
        [PropertyClassification(3, "Max FileSize(KB)", "Common Properties")]
        [WritableValue]
        [ClientOption]
        public int MaxFileSize
        {
            get
            {
                // A stored 0 is treated as "unset" and becomes 1024 on read, so the effective
                // limit is never 0 KB. Negative values are returned unchanged.
                if (this.maxFileSize == 0)
                {
                    this.maxFileSize = 1024;
                }
                return maxFileSize;
            }
            set
            {
                maxFileSize = value;

                OnPropertyChanged("MaxFileSize");
            }
        }

        /// <summary>
        /// This switch affects the size check only in FileReference mode, through
        /// AllowSpecifyingMaxFileSize. In FileData mode the check applies anyway.
        /// </summary>
        [ClientOption]
        [PropertyHiddenByValue("MultiOutputType", MultiFileOutputType.FileReference, false)]
        [PropertyClassification(3, "Specify Max File Size", "Common Properties")]
        [WritableValue]
        public bool SpecifyMaxFileSize
        {
            get
            {
                return specifyMaxFileSize;
            }
            set
            {
                specifyMaxFileSize = value;

                OnPropertyChanged("SpecifyMaxFileSize");
                // AllowSpecifyingMaxFileSize is derived from this flag, so it is announced too,
                // and the editor then re-evaluates whether MaxFileSize is shown.
                OnPropertyChanged("AllowSpecifyingMaxFileSize");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "OutputType", "Common Properties")]
        public MultiFileOutputType MultiOutputType
        {
            get
            {
                return multiFileOutputType;
            }
            set
            {                
                multiFileOutputType = value;

                OnPropertyChanged("MultiOutputType");
                // The output type decides the data type declared in OutcomeScenarios and whether
                // the size limit applies, so both dependent properties are announced.
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("AllowSpecifyingMaxFileSize");
            }
        }

        /// <summary>
        /// Gates both InputData and ConsumeData; while it is off, the component neither declares
        /// nor accepts incoming data.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Specify Inputs", "Common Properties")]
        public bool SpecifyInputs
        {
            get
            {
                return specifyInputs;
            }
            set
            {
                specifyInputs = value;

                OnPropertyChanged("SpecifyInputs");
            }
        }

        /// <summary>
        /// When on, GetValidationIssues requires AllowedExtensions to hold at least one entry.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Specify Allowed Extensions", "Common Properties")]
        [ClientOption]
        public bool SpecifyAllowedExtensions
        {
            get
            {
                return specifyAllowedExtensions;
            }
            set
            {
                specifyAllowedExtensions = value;

                OnPropertyChanged("SpecifyAllowedExtensions");
            }
        }

        /// <summary>
        /// Sent to the client as an option. This class itself only checks that the list is not
        /// empty when SpecifyAllowedExtensions is on.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Allowed Extensions(Extensions Name Without Dot)", "Common Properties")]
        [ClientOption]
        [PropertyHiddenByValue("SpecifyAllowedExtensions", false, true)]
        public string[] AllowedExtensions
        {
            get
            {
                return allowedExtensions;
            }
            set
            {
                allowedExtensions = value;
                OnPropertyChanged("AllowedExtensions");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Data Name", "Common Properties")]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                // OutcomeScenarios returns nothing while DataName is blank, so a change here must
                // refresh it as well.
                dataName = value;
                base.OnPropertyChanged("DataName");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Type", "Common Properties")]
        public virtual MultiFileUploadButtonType ButtonType
        {
            get
            {
                return multiFileUploadButtonType;
            }
            set
            {
                multiFileUploadButtonType = value;
                OnPropertyChanged("ButtonType");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Button Horizontal Alignment", "Common Properties")]
        public virtual UploadButtonHorizontalAlignment ButtonHorizontalAlignment
        {
            get
            {
                return buttonHorizontalAlignment;
            }
            set
            {
                buttonHorizontalAlignment = value;
                OnPropertyChanged("ButtonHorizontalAlignment");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Button Vertical Alignment", "Common Properties")]
        public virtual UploadButtonVerticalAlignment ButtonVerticalAlignment
        {
            get
            {
                return buttonVerticalAlignment;
            }
            set
            {
                buttonVerticalAlignment = value;
                OnPropertyChanged("ButtonVerticalAlignment");
            }
        }      

        [WritableValue]
        [PropertyClassification(9, "Invalid Extension Message", "Common Properties")]
        [ClientOption]
        public virtual string InvalidExtensionMessage
        {
            get
            {
                return invalidExtensionMessage;
            }
            set
            {
                invalidExtensionMessage = value;
                OnPropertyChanged("InvalidExtensionMessage");
            }
        }

        #region Property Editor Properties
        /// <summary>
        /// Truth table: in FileData mode it returns true; in FileReference mode it mirrors
        /// SpecifyMaxFileSize. For example, FileReference with SpecifyMaxFileSize false gives
        /// false, which hides MaxFileSize and skips the runtime size check.
        /// </summary>
        [PropertyHidden]
        public bool AllowSpecifyingMaxFileSize
        {
            get
            {
                if (this.MultiOutputType == MultiFileOutputType.FileReference)
                {
                    if (this.SpecifyMaxFileSize)
                    {
                        return true;
                    }

                    return false;
                }
                return true;
            }
        }
        
        /// <summary>
        /// This label and the texts below are hidden from the editor and marked for translation.
        /// BeforeSerializing overwrites each of them with a fixed English default before
        /// serialization.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        [TranslateValue]
        public string DragFileLabelText { get; set; }

        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        [TranslateValue]
        public string ChooseFileLabelText { get; set; }

        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string UploadAreaFileLabel { get; set; }

        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string DialogOkBtnText { get; set; }

        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string DialogCancelBtnText { get; set; }

        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string DialogTitleText { get; set; }

        #endregion

        #region IOutcomePathSelector Members
        [PropertyHidden]
        public Dictionary<string, object> AsyncDataDictionary { get; set; }

        [PropertyHidden]
        public string[] Paths
        {
            // Snapshot of the outbound names last seen by FillOutcomePaths. It returns an empty
            // array instead of null so that Length can be compared without a guard.
            get
            {
                if (paths != null)
                    return paths;

                return new string[0];
            }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }
        string[] paths;

        [PropertyHidden]
        public string[] OutcomePaths
        {
            // Reading this property has side effects: FillOutcomePaths reloads the names from a
            // FormSurface and may refresh paths and raise change events. Without a FormSurface the
            // last value stays, which is null until one has been found.
            get
            {
                FillOutcomePaths();
                return this.outcomePaths;
            }
            set
            {
            }
        }
        /// <summary>
        /// Current outbound scenario names of the surface. Readers guard against null with an empty
        /// array.
        /// </summary>
        string[] outcomePaths;

        [PropertyHidden]
        [PropertyClassification(30, "Required Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]        
        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                // Returning on an equal array stops the mutual calls between this setter and
                // OptionalOnOutputs: each calls the other only when it removed something, and the
                // second pass then finds no overlap.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                { return; }
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // A path that becomes required is removed from the optional list. For example,
                // setting required to [A] while optional is [A, B] makes optional [B]; the
                // OptionalOnOutputs setter then finds nothing to remove from [A] and stops.
                List<string> optionalOutputsList = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string requiredOutput in requiredOnOutputs ?? new string[0])
                {
                    if (optionalOutputsList.Contains(requiredOutput))
                    {
                        optionalOutputsList.Remove(requiredOutput);
                    }
                }
                // The other setter is called only if the count shrank, which avoids extra events
                // and recursion when nothing overlapped.
                if ((optionalOnOutputs ?? new string[0]).Length != optionalOutputsList.Count)
                {
                    this.OptionalOnOutputs = optionalOutputsList.ToArray();
                }
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }


        [PropertyHidden]
        [PropertyClassification(31, "Optional Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return this.optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(this.optionalOnOutputs, value))
                { return; }
                this.optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");
                // Mirror of the required setter: a path set as optional is removed from the
                // required list, so the most recent assignment wins.
                List<string> requiredOutputsList = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string optionalOutput in optionalOnOutputs ?? new string[0])
                {
                    if (requiredOutputsList.Contains(optionalOutput))
                    {
                        requiredOutputsList.Remove(optionalOutput);
                    }
                }
                if ((requiredOnOutputs ?? new string[0]).Length != requiredOutputsList.Count)
                {
                    this.RequiredOnOutputs = requiredOutputsList.ToArray();
                }
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");

            }
        }


        [PropertyHidden]
        [PropertyClassification(32, "Not Used Outcome Scenarios", "Common Properties")]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            // Derived list: the outcome paths found in neither list. With OutcomePaths [A, B, C],
            // required [A] and optional [B], it returns [C]. It reads OutcomePaths, so it also
            // triggers FillOutcomePaths.
            get
            {
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // The setter only removes each given path from the required and optional lists. It
                // adds nothing anywhere, and paths left out of the value keep their current
                // classification.
                List<string> requiredList = new List<string>((requiredOnOutputs ?? new string[0]));
                List<string> optionalList = new List<string>((optionalOnOutputs ?? new string[0]));
                foreach (string v in value ?? new string[0])
                {
                    if (requiredList.Contains(v))
                    { requiredList.Remove(v); }
                    if (optionalList.Contains(v))
                    { optionalList.Remove(v); }
                }
                if ((requiredOnOutputs ?? new string[0]).Length != requiredList.Count)
                { this.RequiredOnOutputs = requiredList.ToArray(); }
                if ((optionalOnOutputs ?? new string[0]).Length != optionalList.Count)
                { this.OptionalOnOutputs = optionalList.ToArray(); }
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(106, "Outcome Scenarios", "Outcome Scenarios")]
        [OutcomeScenariosEditor]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            get
            {
                // Rebuilt from the three arrays on every read; the field only caches the last
                // result.
                return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(OutcomePaths,
                    RequiredOnOutputs, OptionalOnOutputs);
            }
            set
            {
                outcomeScenarios = value;
                // The order matters. Required is assigned first, then Optional, whose setter
                // strips any shared path out of Required; so if the same path appears both as
                // Required and as Optional, it ends up optional. NotUsed then removes whatever is
                // left in neither.
                RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                NotUsedOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();
                OnPropertyChanged("RequiredOnOutputs");
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomePathsWithOutcomeType");
            }
        }
        #endregion

        /// <summary>
        /// HTML-encoded and translated; if empty, BeforeSerializing replaces it with "Select
        /// File(s)".
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(11, "File Label", "Common Properties")]
        [TranslateValue]
        [HtmlEncodeValue]
        public string FileLabel
        {
            get
            {
                return fileLabel;
            }
            set
            {
                fileLabel = value;

                OnPropertyChanged("FileLabel");
            }
        }

        [PropertyHiddenByValue("UseFormFont", true, true)]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [ClientOption]
        public virtual LabelAttributes LabelAttributes
        {
            get
            {
                // Delegates to the base helper GetLabelAttributes, passing useFormFont and the
                // backing field by ref.
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        [ClientOption]
        public virtual bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // Passes "LabelAttributes" as a second name because the getter of that property
                // reads useFormFont.
                ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }
      
        [WritableValue]
        [PropertyClassification(1, "FileName Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public virtual string FileNameCssClass
        {
            get
            {
                return this.fileNameCssClass;
            }
            set
            {
                fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

        /// <summary>
        /// The link, button and clip classes are each shown only for the matching ButtonType value.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Link Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Link, false)]
        public virtual string LinkCssClass
        {            
            get
            {
                return this.linkCssClass;
            }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Button, false)]
        public virtual string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Clip Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Clip, false)]
        public virtual string ClipCssClass
        {
            get
            {
                return clipCssClass;
            }
            set
            {
                clipCssClass = value;
                OnPropertyChanged("ClipCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "ProgressBar Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public virtual string ProgressBarCssClass
        {
            get
            {
                return progressBarCssClass;
            }
            set
            {
                progressBarCssClass = value;
                OnPropertyChanged("ProgressBarCssClass");
            }
        }
              
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Dialog Header Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogHeaderClass
        {
            get
            {
                return dialogHeaderClass;
            }
            set 
            {
                dialogHeaderClass = value;
                OnPropertyChanged("DialogHeaderClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Dialog Body Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogBodyClass
        {
            get
            {
                return dialogBodyClass;
            }
            set 
            {
                dialogBodyClass = value;
                OnPropertyChanged("DialogBodyClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Dialog Footer Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogFooterClass
        {
            get
            {
                return dialogFooterClass;
            }
            set 
            {
                dialogFooterClass = value;
                OnPropertyChanged("DialogFooterClass");
            }
        }
        
        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get
            {
                return this.translate;
            }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }
        

        #region Private Code Generation Properties        
        /// <summary>
        /// Describes the data that leaves on each path: one entry per required path, then one per
        /// optional path that is not also required, all named DataName and typed by
        /// MultiOutputType. For example, required [A] and optional [A, B] give entries for A and B
        /// only, and the two kinds differ only in the second flag.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarioData = new List<OutcomeScenarioData>();
                if (!string.IsNullOrWhiteSpace(this.DataName))
                {
                    DecisionsType decisionsType;
                    switch (MultiOutputType)
                    {
                        case MultiFileOutputType.FileData:
                            decisionsType = (QuameVex)typeof(FileData);
                            break;
                        case MultiFileOutputType.FileReference:
                            decisionsType = (QuameVex)typeof(TorveNor.ServiceLayer.Services.FileReference.FileReference);
                            break;
                        default:
                            // Any other output type leaves decisionsType null, and the result is
                            // an empty array.
                            decisionsType = null;
                            break;
                    }
                    if (decisionsType != null)
                    {
                        foreach (string requiredOn in RequiredOnOutputs ?? new string[0])
                        {                            
                            scenarioData.Add(new OutcomeScenarioData(requiredOn, 
                                new DataDescription(decisionsType, this.DataName, true, false, false)));
                        }
                        
                        foreach (string optionalOn in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                        {
                            scenarioData.Add(new OutcomeScenarioData(optionalOn, 
                                new DataDescription(decisionsType, this.DataName, true, true, false)));
                        }
                    }
                }

                return scenarioData.ToArray();                
            }
        }


        /// <summary>
        /// Together with RequiredMessage, this decides which text GetRuntimeErrorMessage returns.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(27, "Override Required Message", "Common Properties")]
        public override bool OverrideRequiredMessage
        {
            get { return overrideRequiredMessage; }
            set
            {
                overrideRequiredMessage = value;
                OnPropertyChanged("OverrideRequiredMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(28, "Required Message", "Common Properties")]
        [PropertyHiddenByValue("OverrideRequiredMessage", true)]
        public override string RequiredMessage
        {
            get { return requiredMessage; }
            set
            {
                requiredMessage = value;
                OnPropertyChanged("RequiredMessage");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads the outbound names from a FormSurface and compares only their count with the Paths
        /// snapshot, so a rename that keeps the count is not seen here. When the count differs,
        /// RefreshOutcomePath has to run before paths is overwritten, because it compares the old
        /// snapshot with the new names.
        /// </summary>
        public void FillOutcomePaths()
        {
            if (this.Surface != null)
            {
                var fs = (this.Surface as FormSurface);
                if (fs != null)
                {
                    outcomePaths = fs.OutboundScenarioNames;
                    bool raiseEvent = true;
                    if (Paths.Length != fs.OutboundScenarioNames.Length)
                    {
                        RefreshOutcomePath();
                        raiseEvent = false;
                        paths = fs.OutboundScenarioNames;
                    }
                    // The change event is raised only when the count changed, meaning after the
                    // refresh and the snapshot update.
                    if (this.outcomePaths.Length >= 0 && !raiseEvent)
                        base.OnPropertyChanged("OutcomePaths");                    
                }
            }
        }

        private void RefreshOutcomePath()
        {
            // The refresh runs only when paths were removed. For example, a snapshot of 3 against
            // 2 current names reaches the helper, while 2 against 3 returns here.
            if (Paths.Length <= outcomePaths.Length)
            {
                return;
            }

            // Hands the whole component to FormDataProducerHelpers.RefreshOutcomePath.
            FormDataProducerHelpers.RefreshOutcomePath(this);
        }

        #endregion

        #region Runtime

        #region IDataProducer Members
        /// <summary>
        /// Returns a dictionary holding DataName and the file array only when outcomePath is listed
        /// as required or optional. For any other path it returns an empty dictionary, not null.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();

            if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1)
                || (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) > -1))
            {
                Array outputValue = GetOutputValue();
                results.Add(this.DataName, outputValue);
            }

            return results;
        }

        /// <summary>
        /// Turns the stored entries into a typed array for the current mode. With no entries, or a
        /// null FilesInfo, the result is an empty array of the mode's element type.
        /// </summary>
        private Array GetOutputValue()
        {
            List<object> values = new List<object>();
            Array output;

            if (FilesInfo != null)
            {
                var filesInfo = FilesInfo.Select(t => t.Item3).ToArray();
                switch (MultiOutputType)
                {
                    case MultiFileOutputType.FileData:
                        foreach (var file in filesInfo)
                        { 
                            // FileDataWithReferencePath is tested before FileData because it is
                            // also treated as FileData elsewhere; testing it first makes sure it
                            // is converted. A FileReference gives its Data. Values of any other
                            // type are left out.
                            if (file is FileDataWithReferencePath)
                            {
                                values.Add((file as FileDataWithReferencePath).ConvertToServerValue() as FileData);
                            }
                            else if (file is FileData)
                            {
                                values.Add(file);
                            }
                            else if (file is FileReference)
                            {
                                FileReference f = (FileReference)file;
                                values.Add(f.Data);
                            }
                           
                        }                            
                        break;
                    case MultiFileOutputType.FileReference:
                        // In FileReference mode the values are passed on unchanged.
                        values.AddRange(filesInfo);
                        break;
                    default:
                        break;
                }

               
            }
            // The element type follows the mode. Array.Copy casts each object into the typed
            // array, so every collected value must fit that element type.
            output = Array.CreateInstance(MultiOutputType == MultiFileOutputType.FileData ? typeof(FileData) : typeof(FileReference), values.Count);
            Array.Copy(values.ToArray(), output, values.Count);

            return output;
        }
        #endregion


        #region IDataConsumer Members

        public virtual DataDescription[] InputData
        {
            get
            {
                // Declares the input only when DataName is set and SpecifyInputs is on; otherwise
                // it returns null rather than an empty array.
                if (!string.IsNullOrEmpty(DataName) && this.SpecifyInputs)
                {
                    DecisionsType decisionsType;
                    switch (MultiOutputType)
                    {
                        case MultiFileOutputType.FileData:
                            decisionsType = (QuameVex)typeof(FileData);
                            break;
                        case MultiFileOutputType.FileReference:
                            decisionsType = (QuameVex)typeof(TorveNor.ServiceLayer.Services.FileReference.FileReference);
                            break;
                        default:
                            decisionsType = null;
                            break;
                    }
                    if (decisionsType != null)
                    {
                        return new DataDescription[]{new DataDescription(decisionsType, 
                            this.DataName, true, false, true)};
                    }
                }

                return null;
            }
        }


        /// <summary>
        /// Shared runtime state that every load, produce, validate and file-access member reads or
        /// rewrites.
        /// </summary>
        protected List<Tuple<string, string, object>> FilesInfo { get; set; }

        /// <summary>
        /// Builds the client-side file list from each entry's name, id and size. Size comes from
        /// FileReference.Size; any other entry is cast to FileData and its Length is used.
        /// </summary>
        protected virtual FileInfo[] GetClientData()
        {
            List<FileInfo> files = new List<FileInfo>();
            foreach (Tuple<string, string, object> uploadadFileInfo in FilesInfo)
            {
                if (uploadadFileInfo.Item3 is FileReference)
                {
                    files.Add(new FileInfo(uploadadFileInfo.Item2, uploadadFileInfo.Item1,
                        ((FileReference)uploadadFileInfo.Item3).Size));
                } 
                else 
                {
                    files.Add(new FileInfo(uploadadFileInfo.Item2, uploadadFileInfo.Item1,
                        ((FileData)uploadadFileInfo.Item3).Length));
                }
            }
            return files.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // Input is taken only when DataName is set, SpecifyInputs is on and the key is
            // present. A null value leaves the current files untouched.
            if (!string.IsNullOrWhiteSpace(this.DataName) && SpecifyInputs && data.ContainsKey(this.DataName))
            {
                object dataValue = data[this.DataName];
                if (dataValue != null)
                {
                    // raiseValueChange is false, so data pushed in by the flow does not fire
                    // ValueChanged.
                    SetValue(dataValue, false);
                }
            }
        }
        #endregion

        #region IFormDataConsumer Members

        #region IControlServerDataToClientsDataConverter Members

        #region IControlServerDataToClientsDataConverter Members

        /// <summary>
        /// Raised by SetValue when the sequence of file names changes; its payload is the FilesInfo
        /// list under DataName.
        /// </summary>
        public event ControlValueChangedEventHandler ValueChanged;

        #endregion
     
        

        /// <summary>
        /// Rebuilds FilesInfo from scratch. FileReference mode accepts only a FileReference array
        /// and keeps each reference's Id; FileData mode accepts a FileDataWithReferencePath or
        /// FileData array and gives each file a fresh GUID. Any other value leaves the list empty.
        /// </summary>
        private void SetValue(object value, bool raiseValueChange = true)
        {
            // Names (Item2) are compared rather than ids because FileData entries get new GUIDs on
            // every call. For example, loading the same two files again gives equal name lists,
            // and no event fires.
            List<string> oldFilesIds = new List<string>(FilesInfo.Select(f => f.Item2));
            FilesInfo.Clear();
            if (MultiOutputType == MultiFileOutputType.FileReference)
            {
                if (value is FileReference[])
                {
                    foreach (FileReference fileInfo in value as FileReference[])
                    {
                        FilesInfo.Add(new Tuple<string, string, object>(fileInfo.Id, fileInfo.FileName, fileInfo));
                    }
                }
            }
            else if (value is FileDataWithReferencePath[])
            {
                foreach (FileDataWithReferencePath fileInfo in value as FileDataWithReferencePath[])
                {
                    // Each entry is converted before it is stored. The tuple keeps the original
                    // FileDataWithReferencePath object, which later readers convert again.
                    fileInfo.ConvertToServerValue();
                    FilesInfo.Add(new Tuple<string, string, object>(Guid.NewGuid().ToString(), fileInfo.FileName, fileInfo));
                }
            }
            else if (value is FileData[])
            {
                foreach (FileData fileInfo in value as FileData[])
                {
                    FilesInfo.Add(new Tuple<string, string, object>(Guid.NewGuid().ToString(), fileInfo.FileName, fileInfo));
                }
            }

            List<string> newFilesIds = new List<string>(FilesInfo.Select(f => f.Item2));
            
            // Fires only when the names differ, a handler is attached and the caller asked for it.
            if (!oldFilesIds.SequenceEqual(newFilesIds) && ValueChanged != null && raiseValueChange)
            {
                this.ValueChanged(this, new ControlValueChangedEventArgs(this,
                    new DataChangedServerEvent(
                        new DataPair[] { new DataPair(this.DataName, FilesInfo) })));
            }
        }

        /// <summary>
        /// Looks up the entry by id (Item1). It returns null for an unknown id, or for FileData
        /// whose Contents is null.
        /// </summary>
        public System.IO.Stream GetFile(string fileId)
        {
            Tuple<string, string, object> fileInfo = FilesInfo.FirstOrDefault(t => t.Item1 == fileId);
            if (fileInfo != null)
            {
                // In FileData mode a FileDataWithReferencePath entry first loads its contents
                // through ConvertToServerValue. A FileReference entry, in either mode, is opened
                // from disk by id, and the caller owns the stream.
                if (this.MultiOutputType == MultiFileOutputType.FileData && !(fileInfo.Item3 is FileReference))
                {
                    FileData fileData = fileInfo.Item3 as FileData;
                    if (fileInfo.Item3 is FileDataWithReferencePath)
                    {
                        fileData = (fileInfo.Item3 as FileDataWithReferencePath).ConvertToServerValue() as FileData;
                    }
                    if (fileData?.Contents != null)
                    {
                        return new System.IO.MemoryStream(fileData.Contents);
                    }                  
                }
                else 
                {
                    return System.IO.File.OpenRead(FileReferenceHandler.SearchDirectoryById(fileInfo.Item1));
                }
            }
            return null;
            
        }
        #endregion
        #endregion
        #region IRuntimeValidationProvider Members

        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // The "must be specified" issue depends only on some path being required, not on which
            // path the user will take.
            if (!ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                if ((FilesInfo ?? new List<Tuple<string, string, object>>()).Count == 0)
                {
                    string[] reasonParams;
                    issues.Add(new ValidationIssue(this,
                        GetRuntimeErrorMessage(out reasonParams), reasonParams));
                }
            }
            // The size check follows AllowSpecifyingMaxFileSize, so it always runs in FileData
            // mode.
            if (this.AllowSpecifyingMaxFileSize)
            {
                foreach (var file in FilesInfo)
                {
                    if (file.Item3 is FileData)
                    {
                        FileData fileData = (FileData)file.Item3;
                        if (file.Item3 is FileDataWithReferencePath)
                        {
                            fileData = (file.Item3 as FileDataWithReferencePath).ConvertToServerValue() as FileData;
                        }
                        // Integer division truncates, so with MaxFileSize 1024 a file of 1,049,599
                        // bytes gives 1024 and passes; only from 1,049,600 bytes (1025 KB) does it
                        // fail. In FileReference mode the check runs only when SpecifyMaxFileSize
                        // is on.
                        if (fileData.Length / 1024 > this.MaxFileSize)
                        {
                            issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText( $"{fileData.FileName}, File size is greater than MaxFileSize"), 
                                null, BreakLevel.Fatal));
                        }
                    }
                    else if (file.Item3 is FileReference && ((FileReference)file.Item3).Size / 1024 > this.MaxFileSize)
                    {
                        // FileReference entries are checked against Size with the same kilobyte
                        // truncation, and the message uses the stored name Item2.
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText( $"{file.Item2}, File size is greater than MaxFileSize"), 
                            null, BreakLevel.Fatal));
                    }
                }
            }
            return issues.ToArray();
        }
        /// <summary>
        /// A custom message is used, translated, only when the override is on and the text is not
        /// empty. Otherwise the untranslated template "'{0}' must be specified" is returned, with
        /// dataName as its single parameter.
        /// </summary>
        protected string GetRuntimeErrorMessage(out string[] reasonParams)
        {
            reasonParams = new string[0];
            string message;
            if (OverrideRequiredMessage && !string.IsNullOrEmpty(RequiredMessage))
            {
                message = TranslationServiceHelper.GetMyTranslatedText(RequiredMessage);
            }
            else
            {
                reasonParams = new string[] { dataName };
                message = "'{0}' must be specified";
            }

            return message;
        }
        #endregion


        #region IConfigurationIssueProvider Members

        public override ValidationIssue[] GetValidationIssues()
        {
            // Design-time checks add to the base issues; a null result from base counts as none.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if (string.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue(this, "DataName is required", null,
                    BreakLevel.Fatal, "DataName"));
            }

            // Reading OutcomePaths refreshes it from the surface first. Because of the else,
            // "select at least one path" is reported only when some paths exist.
            if (ArrayUtilities.IsEmpty(this.OutcomePaths))
            {
                issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null,
                    BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            }
            else if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
            {
                issues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null,
                    BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            }

            if (this.SpecifyAllowedExtensions && ArrayUtilities.IsEmpty(this.AllowedExtensions))
            {
                issues.Add(new ValidationIssue(this, "At least one extension must be specified.", null,
                    BreakLevel.Fatal, "AllowedExtensions"));
            }

            return issues.ToArray();
        }

        #endregion

        #region IAsyncDataProducer Members

        /// <summary>
        /// Returns null for every path; data is produced only through ProduceData.
        /// </summary>
        public Dictionary<string, object> ProduceAsyncData(string outcomePath)
        {
            return null;
        }

        #endregion

        #endregion
                
        /// <summary>
        /// Backing fields for the RequiredMessage and OverrideRequiredMessage overrides.
        /// </summary>
        bool overrideRequiredMessage;
        string requiredMessage;

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            // Always returns one entry under DataName holding the typed array, even when no files
            // are loaded.
            get
            {
                var res = new Dictionary<string, object>();
                res[this.DataName] = GetOutputValue();
                return res;
            }
            set
            {
                // Ignores a null dictionary or a missing key. Values that do arrive go through
                // SetValue with events on, so handlers of ValueChanged see the change.
                if (value != null && value.ContainsKey(DataName))
                {
                    object dataValue = value[DataName];
                    if (dataValue is TorveNor.Data.DataTypes.FileDataWithReferencePath[])
                    {
                        (dataValue as TorveNor.Data.DataTypes.FileDataWithReferencePath[]).Select(t => t.ConvertToServerValue()).ToArray();
                    }
                    SetValue(dataValue, true);
                }
            }
        }

        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            // The client receives FileInfo records under ComponentId rather than DataName.
            get
            {
                return new DataPair[]
                {
                    new DataPair(this.ComponentId, this.GetClientData())
                };
            }
            set
            {
                if (value != null)
                {
                    // Reconciles with the client's list. For example, with FilesInfo ids [a, b]
                    // and client ids [b, c], a is removed, b is kept and c is fetched from
                    // FileReferenceService with the current user context and stored as a
                    // FileReference.
                    var files = value.FirstOrDefault(t => t.Name == this.ComponentId);
                    if (files != null)
                    {
                        // The client may send FileInfo records or plain ids; GetFileIds turns
                        // either into a string array.
                        ValueObject = GetFileIds((object[])files.OutputValue); //returning file ids
                        IEnumerable<string> idsToRemove = this.FilesInfo.Select(t => t.Item1).Except(ValueObject as string[] ?? new string[0]);
                        FilesInfo.RemoveAll(i => idsToRemove.Contains(i.Item1));
                        foreach (string fileId in ValueObject as string[] ?? new string[0])
                        {
                            if (FilesInfo.FirstOrDefault(t => t.Item1 == fileId) == null)
                            {
                                FileReference file = FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), fileId);
                                FilesInfo.Add(new Tuple<string, string, object>(fileId, file.FileName, file));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot of each entry as an id/value pair, grouped under ComponentId;
        /// SetServerStateData reads this shape back.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new DataPair[]
            {
                new DataPair(this.ComponentId, this.FilesInfo.Select(t => new DataPair(t.Item1, t.Item3)).ToArray())
            };
        }

        /// <summary>
        /// Appends one entry per pair to FilesInfo. The name comes from the value's type, and a
        /// value of another type gets an empty name.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                foreach (var fileResult in serverStateData[this.ComponentId] as DataPair[])
                {
                    string fileName = string.Empty;
                    object outputValue = fileResult.OutputValue;
                    if (outputValue is FileDataWithReferencePath)
                    {
                        fileName = (outputValue as FileDataWithReferencePath).FileName;
                    }
                    else if (outputValue is FileData)
                    {
                        fileName = (outputValue as FileData).FileName;
                    }
                    else if (outputValue is FileReference)
                    {
                        fileName = (outputValue as FileReference).FileName;
                    }
                    FilesInfo.Add(new Tuple<string, string, object>(fileResult.Name as string, fileName, outputValue));
                }
            }
        }

        /// <summary>
        /// If the array's element type is FileInfo, the id of each item is taken; otherwise every
        /// element is cast to string.
        /// </summary>
        internal string[] GetFileIds(object[] values)
        {
            if (ArrayUtilities.GetListElementType(values.GetType()) == typeof(FileInfo))
            {
                return values.Cast<FileInfo>().Select(s => s.Id).ToArray();
            }
            return values.Cast<string>().ToArray();
        }

        string fileLabel;
        bool useFormFont;
        LabelAttributes labelAttributes;
        string fileNameCssClass;
        string linkCssClass;
        string buttonCssClass;
        string clipCssClass;
        string progressBarCssClass;
        string dialogHeaderClass;
        string dialogBodyClass;
        string dialogFooterClass;
        /// <summary>
        /// Fills the client texts just before serialization. fileLabel is written to the field, so
        /// it raises no change event, and the other texts receive fixed English defaults.
        /// invalidExtensionMessage is set to its own current value.
        /// </summary>
        public void BeforeSerializing()
        {
            this.fileLabel = this.GetFileLabel();
            this.DragFileLabelText = this.GetDragFileLabelText();
            this.ChooseFileLabelText = this.GetChooseFileLabelText();
            this.invalidExtensionMessage = this.GetInvalidExtensionMessage();
            this.UploadAreaFileLabel = this.GetUploadAreaFileLabel();
            this.DialogOkBtnText = this.GetDialogOkBtnText();
            this.DialogCancelBtnText = this.GetDialogCancelBtnText();
            this.DialogTitleText = this.GetDialogTitleText();
        }      

        private string GetUploadAreaFileLabel()
        {
            return "Choose File(s)"; 
        }

        /// <summary>
        /// Virtual, so a subclass can supply another default; the base class falls back to "Select
        /// File(s)" when FileLabel is empty.
        /// </summary>
        protected virtual string GetFileLabel()
        {
            string fileLabel = this.FileLabel;
            if (string.IsNullOrEmpty(fileLabel))
            {
                fileLabel = "Select File(s)";
            }

            return fileLabel;                    
        }

        private string GetDragFileLabelText()
        {
            return "Drag file(s) here";
        }

        private string GetDialogOkBtnText()
        {
            return "Ok";
        }

        private string GetDialogCancelBtnText()
        {
            return "Cancel";
        }

        private string GetDialogTitleText()
        {
            return "File Upload(s)";
        }

        private string GetChooseFileLabelText()
        {
            return "or";
        }

        protected string GetTranslatedText(string text)
        {
            return TranslationServiceHelper.GetMyTranslatedText(text);
        }

        protected string GetInvalidExtensionMessage()
        {
            return this.InvalidExtensionMessage;
        }

        #region IQuickEditable Members

        /// <summary>
        /// For example, the value "Attachments" sets DataName, with its change events, and makes
        /// ComponentName "Attachments [" + QuickComponentName + "]".
        /// </summary>
        public virtual void SetQuickEditValue(string value)
        {
            DataName = value;
            ComponentName = value + " [" + QuickComponentName + "]";
        }

        public virtual bool CanGenerateLabel
        {
            get { return true; }
        }

        public virtual string EditorWatermark
        {
            get { return "Set Data Name"; }
        }

        #endregion

        /// <summary>
        /// Lists only ValueChanged, which is the one event this class raises through SetValue.
        /// </summary>
        public FormTriggerType[] ProvidedEvents
        {
            get { return new FormTriggerType[] { FormTriggerType.ValueChanged }; }
        }

        /// <summary>
        /// Returns an empty list of property names.
        /// </summary>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[0];
        }

        #region IGetFileInfo Members

        /// <summary>
        /// Returns the name stored as Item2 for the entry with this id.
        /// </summary>
        public string GetFileName(string fileId)
        {
            return FilesInfo.FirstOrDefault(t => t.Item1 == fileId).Item2;
        }

        #endregion
        #region IDataTransformProducer Members

        /// <summary>
        /// Goes through the ServerData setter, so ValueChanged may fire; it reports true whether or
        /// not the key was present.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }

        #endregion

        /// <summary>
        /// View model of string values for a file's progress. Each setter raises PropertyChanged
        /// with its own name, without checking whether the value changed.
        /// </summary>
        public class ProgressBarValues : INotifyPropertyChanged
        {
            private string fileName;
            private string percentValue;
            private string progressValue;

            public string FileName
            {
                get
                {
                    return this.fileName;
                }
                set
                {
                    this.fileName = value;
                    OnPropertyChanged("FileName");
                }
            }

            public string PercentValue
            {
                get
                {
                    return this.percentValue;
                }
                set
                {
                    this.percentValue = value;
                    OnPropertyChanged("PercentValue");
                }
            }

            public string ProgressValue
            {
                get
                {
                    return this.progressValue;
                }
                set
                {
                    this.progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propname)
            {
                // The handler is copied to a local first, so a handler removed between the null
                // check and the call cannot cause a null invocation.
                var e = PropertyChanged;
                if (e != null)
                {
                    e(this, new PropertyChangedEventArgs(propname));
                }
            }

        }
    }
}
