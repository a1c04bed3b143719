/*
 * A form component that takes one file from the user and hands it to the flow under DataName on
 * the outcome paths the designer picked. In the designer, outcome path names come from the hosting
 * FormSurface, and each path is sorted into Required, Optional or not used through three arrays
 * whose setters keep each other in sync; OutcomeScenarios then builds a data description per used
 * path, typed by OutputType. At runtime the client posts a file id through ClientData, which is
 * resolved to a FileReference held in SelectedFile. GetOutputValue turns that reference into the
 * shape OutputType asks for, and ProduceData, ServerData and runtime validation all read through
 * it. BeforeSerializing fills the label and dialog texts just before the form surface is
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    /// <summary>
    /// Most public properties carry WritableValue and ClientOption attributes and raise a change
    /// notification under their own name from the setter; the outcome-path and output-type
    /// properties also notify the properties derived from them.
    /// </summary>
    public class SilverFileUpload 
        : ContentBase<object>
        , IComponentQuickEdit
        , IComponentReplacement
        , IControlDataToClientDataConverter
        , ISilverFormDataProducer
        , IDataProducer
        , IRuntimeValidationProvider
        , ISilverFormAsyncDataProducer
        , IBeforeFormSessionSurfaceSerializing
		, IRuntimeValidationRulesProvider
		, ISilverFormEventsProvider
		, IFormComponent
        , ITranslate
    {
        public SilverFileUpload()
            : base()
        {
            // Each new instance gets a fresh GUID string as ComponentId, so two uploads on one
            // form get distinct ids; GetServerStateData and SetServerStateData key the selected
            // file by that id.
            Initialize();
        }
        
        void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            ComponentName = "File Upload";
            this.RequestedWidth = 225;
            this.RequestedHeight = 25;
        }

        /// <summary>
        /// Only the two outcome arrays are read here, and they go straight into the fields,
        /// bypassing the setters, so loading neither cross-removes overlapping paths nor raises
        /// change notifications.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        /// <summary>
        /// Keys must match those in Read exactly; renaming one side alone drops the path selection
        /// on the next load.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
        }

		string dataName;

		[ClientOption]
        [WritableValue]
 		[PropertyClassification(10, "DataName", new string[]{"Common Properties"})]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                dataName = value;
                base.OnPropertyChanged("DataName");
                // OutcomeScenarios is empty while DataName is blank, and every scenario's
                // description carries the name, so a rename changes the scenarios too.
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        
        /// <summary>
        /// Called from the OutcomePaths getter, so every read of OutcomePaths re-syncs with the
        /// surface's outbound scenario names; without a surface, or with one that is not a
        /// FormSurface, outcomePaths keeps its previous value, which is null until first filled.
        /// </summary>
        public void FillOutcomePaths()
        {
            if (this.Surface != null)
            {
                var formSurface = this.Surface as FormSurface;
                if (formSurface != null)
                {
                    this.outcomePaths = formSurface.OutboundScenarioNames;

                    bool refresh = true;

                    // A change in the number of paths triggers RefreshOutcomePath before paths is
                    // overwritten, so that method still sees the old count, and only then is
                    // OutcomePaths announced as changed.
                    if (this.Paths.Length != formSurface.OutboundScenarioNames.Length)
                    {
                        this.RefreshOutcomePath();
                        refresh = false;
                        this.paths = formSurface.OutboundScenarioNames;
                    }

                    if (this.outcomePaths.Length >= 0 && !refresh)
                        base.OnPropertyChanged("OutcomePaths");
                }
            }
        }
        
        /// <summary>
        /// The helper runs only when the stored list is longer than the surface's current list,
        /// that is, when paths were removed; e.g. 3 stored against 2 on the surface calls it, while
        /// 2 stored against 3 returns early.
        /// </summary>
        private void RefreshOutcomePath()
        {
            if (this.Paths.Length <= this.outcomePaths.Length)
                return;
			FormDataProducerHelpers.RefreshOutcomePath(this);
        }

		#region Properties

	    string fileLabel;

		[ClientOption]
        [WritableValue]
 		[PropertyClassification(12, "File Label", new string[]{"Common Properties"})]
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

	    /// <summary>
	    /// Sent to the client as an option; BeforeSerializing re-reads it through the getter, so an
	    /// override of InvalidExtensionMessage ends up in the field.
	    /// </summary>
	    string invalidExtensionMessage = "File extension is not a valid extension.";

        [WritableValue]
		[PropertyClassification(12, "Invalid Extension Message", new string[]{"Common Properties"})]
        [ClientOption]
        [TranslateValue]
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

        FileUploadButtonType buttonType = FileUploadButtonType.Button;

		[ClientOption]
        [WritableValue]
 		[PropertyClassification(11, "Button Type", new string[]{"Common Properties"})]
        public virtual FileUploadButtonType ButtonType
        {
            get
            {
                return buttonType;
            }
            set
            {
                this.buttonType = value;
                OnPropertyChanged("ButtonType");
            }
        }

	    bool useFullSize;

		[ClientOption]
        [WritableValue]
 		[PropertyClassification(11, "Use Full Size", new string[]{"Common Properties"})]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Button)]
        public virtual bool UseFullSize
        {
            get
            {
                return this.useFullSize;
            }
            set
            {
                this.useFullSize = value;
                OnPropertyChanged("UseFullSize");
            }
        }

	    FileOutputType outputType = FileOutputType.FileData;

		[ClientOption]
        [WritableValue]
 		[PropertyClassification(13, "OutputType", new string[]{"Common Properties"})]
        public FileOutputType OutputType
        {
            get
            {
                // A field holding the enum's default value is reported as ByteArray; every other
                // value is returned as stored.
                return outputType == default(FileOutputType) ? FileOutputType.ByteArray : outputType;
            }
            set
            {
                // The output type decides the scenario data type and whether a size limit applies,
                // hence the two extra notifications.
                this.ChangeProperty(ref outputType, value, "OutputType", "OutcomeScenarios","AllowSpecifyingMaxFileSize");
            }
        }

        bool specifyMaxFileSize;

        [ClientOption][PropertyHiddenByValue("OutputType", FileOutputType.FileReference)]
        [PropertyClassification(13, "Specify Max File Size", new string[] { "Common Properties" })]
        [WritableValue]
        public bool SpecifyMaxFileSize
        {
            get
            {
                return this.specifyMaxFileSize;
            }
            set
            {
                this.specifyMaxFileSize = value;
                OnPropertyChanged("SpecifyMaxFileSize");
                // AllowSpecifyingMaxFileSize is derived from this flag, so it is announced as
                // well.
                OnPropertyChanged("AllowSpecifyingMaxFileSize");
            }
        }

	    int maxFileSize = 1024;

		[ClientOption]
		[PropertyHiddenByValue("AllowSpecifyingMaxFileSize", false, true)]
		[PropertyClassification(14, "Max File Size (KB)", new string[]{"Common Properties"})]
        [WritableValue]
        public int MaxFileSize
        {
            get
            {
                return this.maxFileSize;
            }
            set
            {
                // Values below 10 are raised to 10, so 0 or -5 store 10 while 2048 stays 2048; the
                // unit is kilobytes, matching the byte-to-KB division in
                // GetRuntimeValidationIssues.
                this.maxFileSize = Math.Max(10, value);
                OnPropertyChanged("MaxFileSize");
            }
        }
		
		bool specifyAllowedExtensions;

		[WritableValue]
		[PropertyClassification(15, "Specify Allowed Extensions", new string[]{"Common Properties"})]
		[ClientOption]
		public bool SpecifyAllowedExtensions
        {
            get
            {
                return this.specifyAllowedExtensions;
            }
            set
            {
                this.specifyAllowedExtensions = value;
                OnPropertyChanged("SpecifyAllowedExtensions");
            }
        }

	    /// <summary>
	    /// Only a non-empty check is made in this class, in GetValidationIssues when
	    /// SpecifyAllowedExtensions is on; the list itself goes to the client as an option.
	    /// </summary>
	    string[] allowedExtensions;


		[WritableValue]
		[PropertyClassification(16, "Allowed Extensions(Extensions Name Without Dot)", new string[]{"Common Properties"})]
		[ClientOption]
		[PropertyHiddenByValue("SpecifyAllowedExtensions", false, true)]
		public string[] AllowedExtensions
        {
            get
            {
                return this.allowedExtensions;
            }
            set
            {
                this.allowedExtensions = value;
                OnPropertyChanged("AllowedExtensions");
            }
        }

        [PropertyHidden]
        public bool AllowSpecifyingMaxFileSize
        {
            get
            {
                // False only for FileReference output with SpecifyMaxFileSize off; ByteArray and
                // FileData always allow a limit. It gates both the MaxFileSize editor and the
                // runtime size check.
                if (this.OutputType == FileOutputType.FileReference)
			    {
                    if (this.SpecifyMaxFileSize)
                        return true;
                    return false;
				}
    
                return true;
            }
        }

	    string[] paths;

        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Never returns null, so Paths.Length in FillOutcomePaths is safe before the first
                // fill.
                if (this.paths != null)
                    return this.paths;
                return new string[0];
            }
            set
            {
                this.paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

	    string[] outcomePaths;

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Reading has side effects: it may update paths and raise notifications through
                // FillOutcomePaths, and it can still return null when no surface was ever
                // attached, which is why callers fall back to an empty array.
                FillOutcomePaths();
                return this.outcomePaths;
            }
            set
            {
            }
        }

        [PropertyHidden]
        public Dictionary<string,object> AsyncDataDictionary { get; set; }

	    string[] requiredOnOutputs;

        [PropertyHidden]
        [PropertyClassification(3,"Required Outcome Scenarios",new string[]{"Common Properties"})]
        [StringList("OutcomePaths","no outcome paths")]

        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                // Ignoring an unchanged array is what ends the mutual calls between this setter
                // and OptionalOnOutputs.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;

                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // A path cannot be both required and optional: newly required paths are removed
                // from the optional list. E.g. optional {A,B}, required set to {B,C} gives
                // optional {A}; that setter then finds nothing of {A} in required, so the chain
                // stops.
                var optional = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string p in (requiredOnOutputs ?? new string[0]))
                {
                    if (optional.Contains(p))
                        optional.Remove(p);
                }

                // The optional setter is called only when the count dropped, i.e. when something
                // was actually removed.
                if ((optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    this.OptionalOnOutputs = optional.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

	    string[] optionalOnOutputs;

        [PropertyHidden]
        [PropertyClassification(4,"Optional Outcome Scenarios",new string[]{"Common Properties"})]
        [StringList("OutcomePaths","no outcome paths")]

        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;

                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirror of the required setter: paths now optional are taken out of the required
                // list, and the required setter runs only if one was removed.
                var required = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string p in (optionalOnOutputs ?? new string[0]))
                {
                    if (required.Contains(p))
                        required.Remove(p);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != required.Count)
                    this.RequiredOnOutputs = required.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        [PropertyClassification(5,"Not Used Outcome Scenarios",new string[]{"Common Properties"})]
        [StringList("OutcomePaths","no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Not-used paths are not stored; they are whatever surface paths are in neither
                // list, e.g. paths {A,B,C}, required {A}, optional {C} gives {B}.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Naming a path here removes it from both lists; names already in neither list
                // change nothing, since absence from both is what makes a path not used.
                var required = new List<string>(requiredOnOutputs ?? new string[0]);
                var optional = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string s in value ?? new string[0])
                {
                    if (required.Contains(s))
                        required.Remove(s);
                    if (optional.Contains(s))
                        optional.Remove(s);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != required.Count)
                    this.RequiredOnOutputs = required.ToArray();

                if ((optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    this.OptionalOnOutputs = optional.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

		OutcomeScenario[] outcomeScenarios;

        [PropertyClassification(106, "Outcome Scenarios", new string[] { "Outcome Scenarios" })]
        [OutcomeScenariosEditor]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            get
            {
                // Rebuilt from the three path sources on every read, so the field only holds the
                // last computed value.
                return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(OutcomePaths, RequiredOnOutputs, OptionalOnOutputs);
            }
            set
            {
                // Order matters: Required is assigned first, then Optional removes any overlap
                // from Required, then NotUsed strips the remaining names from both.
                outcomeScenarios = value;
                RequiredOnOutputs = outcomeScenarios.Where((OutcomeScenario os) => os.OutcomeType == OutcomeType.Required).Select((OutcomeScenario os) => os.OutcomePath).ToArray();
                OptionalOnOutputs = outcomeScenarios.Where((OutcomeScenario os) => os.OutcomeType == OutcomeType.Optional).Select((OutcomeScenario os) => os.OutcomePath).ToArray();
                NotUsedOnOutputs = outcomeScenarios.Where((OutcomeScenario os) => os.OutcomeType == OutcomeType.NotUsed).Select((OutcomeScenario os) => os.OutcomePath).ToArray();
                OnPropertyChanged("RequiredOnOutputs");
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomePathsWithOutcomeType");
            }
        }

	    string[] validationRules;

        /// <summary>
        /// Rule to check when the value of other component is being changed.
        /// </summary>
        
        [WritableValue]
        [PropertyClassification(6, "Run Rules On Change", new string[] { "Behavior" })]
        [PropertyHiddenByValue("FormHasRules", false, true)]
		[StringList("AllRules")]
        public string[] RunCustomRulesOnValueChange
        {
            get
            {
                return this.validationRules;
            }
            set
            {
                this.validationRules = value;
                this.OnPropertyChanged("RunCustomRulesOnValueChange");
            }
        }


		/// <summary>
		/// This text and the five below are overwritten with fixed strings in BeforeSerializing, so
		/// other values set here do not reach the serialized surface.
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
		[ClientOption]
        [TranslateValue]
		public string UploadAreaFileLabel { get; set; }

        [PropertyHidden]
		[WritableValue]
		[ClientOption]
        [TranslateValue]
		public string DialogOkBtnText { get; set; }

		[PropertyHidden]
		[WritableValue]
		[ClientOption]
        [TranslateValue]
		public string DialogCancelBtnText { get; set; }

        [PropertyHidden]
		[WritableValue]
		[ClientOption]
        [TranslateValue]
		public string DialogTitleText { get; set; }

		bool useFormFont;

	    LabelAttributes labelAttributes;

		[ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("UseFormFont", true, true)]
 		[PropertyClassification(20, "Label Attributes", new string[]{"View"})]
        public virtual LabelAttributes LabelAttributes
        {
            get
            {
				// The flag and the field are passed to the base helper, the field by reference, so
				// that helper can replace the stored attributes on read.
				return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }
        
        [WritableValue]
 		[PropertyClassification(15, "Use Form Font", new string[]{"View"})]
        [ClientOption]
        public virtual bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // LabelAttributes depends on this flag, so it is notified as well.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont","LabelAttributes");
            }
        }

	    string labelCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Link Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Link)]
        public virtual string LabelCssClass
        {
            get
            {
                return this.labelCssClass;
            }
            set
            {
                this.labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

	    string fileNameCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "FileName Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string FileNameCssClass
        {
            get
            {
                return this.fileNameCssClass;
            }
            set
            {
                this.fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

	    string buttonCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Button)]
        public virtual string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

	    string clipCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Clip Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Clip)]
        public virtual string ClipCssClass
        {
            get
            {
                return this.clipCssClass;
            }
            set
            {
                this.clipCssClass = value;
                OnPropertyChanged("ClipCssClass");
            }
        }

	    string dialogHeaderClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Dialog Header Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogHeaderClass
        {
            get
            {
                return this.dialogHeaderClass;
            }
            set
            {
                this.dialogHeaderClass = value;
                OnPropertyChanged("DialogHeaderClass");
            }
        }

	    string dialogBodyClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Dialog Body Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogBodyClass
        {
            get
            {
                return this.dialogBodyClass;
            }
            set
            {
                this.dialogBodyClass = value;
                OnPropertyChanged("DialogBodyClass");
            }
        }

	    string dialogFooterClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Dialog Footer Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string DialogFooterClass
        {
            get
            {
                return this.dialogFooterClass;
            }
            set
            {
                this.dialogFooterClass = value;
                OnPropertyChanged("DialogFooterClass");
            }
        }

	    bool translate;
        
		[WritableValue]
 		[PropertyClassification(16, "Translate Text", new string[]{"View"})]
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

		public FormTriggerType[] ProvidedEvents
		{
			get
			{
				// ValueChanged is the only trigger this component offers.
				return new[] {FormTriggerType.ValueChanged};
			}
		}

		#endregion Properties

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // Collects the data names of all scenarios into one array; Distinct collapses the
                // repeats across paths.
                return this.OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scens = new List<OutcomeScenarioData>();
                // Without a DataName no scenarios are produced, which also leaves OutcomeDataNames
                // empty.
                if (!string.IsNullOrWhiteSpace(this.DataName))
				{
                    bool isList = false;
                    DecisionsType dataType;
                    // ByteArray is described as a list of byte elements; FileData and
                    // FileReference are single values; any other enum value leaves dataType null
                    // and yields no scenarios.
                    switch (this.OutputType)
                    {
                        case FileOutputType.ByteArray:
                            isList = true;
                            dataType = (QuameVex)typeof(byte);
                            break;
                        case FileOutputType.FileData:
                            dataType = (QuameVex)typeof(FileData);
                            break;
                        case FileOutputType.FileReference:
                            dataType = (QuameVex)typeof(FileReference);
                            break;
                        default:
                            dataType = null;
                            break;
                    }

                    if (dataType != null)
                    {
                        // Required paths get a description whose last argument is false, optional
                        // paths one with true; Except skips optional paths that are also required,
                        // so with required {A} and optional {A,B}, A appears once and B is
                        // optional.
                        foreach (string outcome in (this.RequiredOnOutputs ?? new string[0]))
						{
                            scens.Add(new OutcomeScenarioData(outcome, new DataDescription(dataType, this.DataName, isList, false)));
						}

                        foreach (string outcome in (this.OptionalOnOutputs ?? new string[0]).Except((this.RequiredOnOutputs ?? new string[0])))
						{
                            scens.Add(new OutcomeScenarioData(outcome, new DataDescription(dataType, this.DataName, isList, true)));
						}
                    }
                }
                return scens.ToArray();
            }
        }

	    bool overrideRequiredMessage;

		[ClientOption]
		[WritableValue]
 		[PropertyClassification(102, "Override Required Message", new string[]{"Common Properties"})]
        public override bool OverrideRequiredMessage
        {
            get
            {
                return this.overrideRequiredMessage;
            }
            set
            {
                this.overrideRequiredMessage = value;
                OnPropertyChanged("OverrideRequiredMessage");
            }
        }
		
	    string requiredMessage;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(103, "Required Message", new string[]{"Common Properties"})]
		[PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public override string RequiredMessage
        {
            get
            {
                return this.requiredMessage;
            }
            set
            {
                this.requiredMessage = value;
                OnPropertyChanged("RequiredMessage");
            }
        }

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            var dictionary = new Dictionary<string, object>();
            // Data is produced only for paths listed as required or optional; any other path gets
            // an empty dictionary. The value may be null when no file is selected.
            if ((this.RequiredOnOutputs != null && Array.IndexOf<string>(this.RequiredOnOutputs, outcomePath) != -1)
                || (this.OptionalOnOutputs != null && Array.IndexOf<string>(this.OptionalOnOutputs, outcomePath) != -1))
			{
                object outputValue = this.GetOutputValue();
                dictionary.Add(DataName, outputValue);
            }

            return dictionary;
		}

		/// <summary>
		/// Set from the client by ClientData and restored by SetServerStateData; read by
		/// GetOutputValue and GetRuntimeValidationIssues.
		/// </summary>
		FileReference SelectedFile { get; set; }
      
        /// <summary>
        /// Returns null when no file is selected; ByteArray yields the contents, or null when the
        /// file has no data, and FileReference returns the reference itself.
        /// </summary>
        private object GetOutputValue()
        {
            object output = null;

            if (SelectedFile != null)
                switch (this.OutputType)
                {
                    case FileOutputType.FileData:
                        output = SelectedFile.Data;
                        break;

                    case FileOutputType.ByteArray:
                        output = SelectedFile.Data?.Contents;
                        break;

                    case FileOutputType.FileReference:
                        output = SelectedFile;
                        break;
                }

            return output;
        }

        /// <summary>
        /// Runtime checks on the selected file, all fatal; when no file is selected, no issue is
        /// added here.
        /// </summary>
        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> output = new List<ValidationIssue>();
            var selectedFile = SelectedFile;
            // Size is in bytes and divided by 1024 with integer division, so a 10,751-byte file
            // counts as 10 KB and passes a 10 KB limit. File references are checked only when a
            // max size is specified.
            if (this.AllowSpecifyingMaxFileSize
                && selectedFile != null
                && selectedFile.Size / 1024 > this.MaxFileSize)
                output.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("File size is greater than MaxFileSize", false),
                    null, BreakLevel.Fatal));

            // Only when at least one path is required is the file's data checked: missing data
            // reports "not found", zero-length contents report "cannot be empty".
            if (this.RequiredOnOutputs != null && this.RequiredOnOutputs.Length != 0 && selectedFile != null)
            {
                if (selectedFile.Data == null)
                    output.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("{0} is not found.", false), selectedFile.FileName), null, BreakLevel.Fatal));
                else
                {
                    if (selectedFile.Data.Contents.Length == 0)
                        output.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("{0} cannot be empty.", false), selectedFile.FileName), null, BreakLevel.Fatal));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Design-time checks, added to whatever the base class reports.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> output = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if (string.IsNullOrEmpty(this.DataName))
                output.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));
            // Both issues point at the outcome scenarios editor; the second runs only when paths
            // exist but none is required or optional.
            if (ArrayUtilities.IsEmpty(OutcomePaths))
                output.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            else
            {
                if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
                    output.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
            }
            // The threshold is 15 * 1024 = 15360 KB; e.g. FileData output with MaxFileSize 20000
            // gives a warning, while FileReference output never does here.
            if (this.OutputType != FileOutputType.FileReference && this.MaxFileSize > 15 * 1024)
                output.Add(new ValidationIssue(MaxFileSize, "Default installs only accept files smaller than 15 MB. Please use FileReference.", null, BreakLevel.Warning, "MaxFileSize"));
            if (this.SpecifyAllowedExtensions && (ArrayUtilities.IsEmpty(this.AllowedExtensions)))
                output.Add(new ValidationIssue(this, "At least one extension must be specified.", null, BreakLevel.Fatal, "AllowedExtensions"));

            return output.ToArray();
        }

        public Dictionary<string, object> ProduceAsyncData(string outcomePath)
        {
            // Once cached, the same dictionary is returned for every outcomePath, whatever path is
            // asked for.
            if (this.AsyncDataDictionary != null)
                return this.AsyncDataDictionary;

            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Only FileReference output produces async data, and only for listed paths with a
            // non-empty ValueObject.
            if (this.OutputType == FileOutputType.FileReference)
            {
                if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1)
                || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
                {
                    if (this.ValueObject != null && !string.IsNullOrEmpty(this.ValueObject.ToString()))
                    {
                        dict.Add(DataName, SelectedFile);
                        // A copy is cached, so changes to the returned dictionary do not alter the
                        // cache.
                        this.AsyncDataDictionary = new Dictionary<string, object>(dict);
                    }
                }
            }
            return dict;
        }

		#region IFormComponent Members

        [PropertyHidden]
		public IDictionary<string, object> ServerData
		{
			get
			{
                // Built fresh on each read; Dictionary rejects a null key, so reading this while
                // DataName is null throws.
                return new Dictionary<string, object>()
                {
                    { this.DataName, this.GetOutputValue() }
                };
            }
            set
            {
            }
		}

        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                // Always empty; the client's values flow in only through the setter.
                return new DataPair[] { };
            }
            set
            {
                // Only the pair named DataName is used; with no such pair, ValueObject and
                // SelectedFile keep their previous values.
                if (value == null) return;
                DataPair selectedDataPair = value.FirstOrDefault(t => t.Name == DataName);

                if (selectedDataPair != null)
                {
                    // A non-string OutputValue becomes null here and so clears the selection
                    // below.
                    ValueObject = selectedDataPair.OutputValue as string;
                    if (!string.IsNullOrEmpty(ValueObject?.ToString()))
                    {
                        // The string is treated as a file id and resolved through the file
                        // reference service in the current user's context.
                        SelectedFile = FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), ValueObject.ToString());
                    }
					else
					{
						SelectedFile = null;
                    }
                }
            }
        }

		public DataPair[] GetServerStateData()
		{
			// Keyed by ComponentId, so the restore in SetServerStateData finds this component's
			// file.
			return new[] { new DataPair(this.ComponentId, this.SelectedFile) };
		}

		public void SetServerStateData(IDictionary<string, object> serverStateData)
		{
			// A missing key leaves the selection unchanged; a stored value that is not a
			// FileReference clears it.
			if (serverStateData.ContainsKey(this.ComponentId))
				this.SelectedFile = serverStateData[this.ComponentId] as FileReference;
		}

		#endregion

		#region IComponentQuickEdit Members

		/// <summary>
		/// E.g. value "Invoice" sets DataName to "Invoice" and ComponentName to "Invoice [" plus
		/// QuickComponentName plus "]".
		/// </summary>
		public virtual void SetQuickEditValue(string value)
		{
			this.DataName = value;
			this.ComponentName = value + " [" + this.QuickComponentName + "]";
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

		#region IComponentReplacement Members

		string[] IComponentReplacement.GetMergeProperties()
		{
			// No properties are named for merging when this component is replaced.
			return new string[] { };
		}

        #endregion



        /// <summary>
        /// Writes fileLabel and invalidExtensionMessage straight into their fields, so no change
        /// notifications fire; the other texts go through auto-property setters.
        /// </summary>
        public void BeforeSerializing()
        {
            //Translate
            fileLabel = GetFileLabel();
            DragFileLabelText = GetDragFileLabelText();
            ChooseFileLabelText = GetChooseFileLabelText();
            invalidExtensionMessage = GetInvalidExtensionMessage();
            UploadAreaFileLabel = GetUploadAreaFileLabel();
            DialogOkBtnText = GetDialogOkBtnText();
            DialogCancelBtnText = GetDialogCancelBtnText();
            DialogTitleText = GetDialogTitleText();
        }


        string GetUploadAreaFileLabel()
        {
            return "Choose File";
        }

        /// <summary>
        /// Falls back to "Select File" when FileLabel is null or empty; virtual so a subclass can
        /// supply its own label.
        /// </summary>
        protected virtual string GetFileLabel()
        {
            string result = FileLabel;
            if (string.IsNullOrEmpty(result))
                result = "Select File";
            return result;
        }

        private string GetDragFileLabelText()
        {
            return "Drag file here";
        }

        private string GetChooseFileLabelText()
        {
            return "or";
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
            return "File Upload";
        }

        /// <summary>
        /// Wraps the translation helper, always passing false as its second argument.
        /// </summary>
        protected string GetTranslatedText(string text)
        {
            return TranslationServiceHelper.GetMyTranslatedText(text,false);
        }

        protected string GetInvalidExtensionMessage()
        {
            return InvalidExtensionMessage;
        }

        /// <summary>
        /// Returns true regardless of the dictionary's contents.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            // Returns a new dictionary from the ServerData getter on each call, holding DataName
            // and the current output value.
            return this.ServerData;
        }
    }
}
