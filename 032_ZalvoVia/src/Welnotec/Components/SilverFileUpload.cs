/*
 * Defines a form-designer file upload component. It holds settings the designer can edit, such as
 * label, button style, size limit, allowed extensions, CSS classes and the required message. It
 * also turns its data name, output type and chosen outcome paths into outcome scenario
 * descriptions. Outcome paths fall into three lists: required, optional and not used. Their
 * setters keep required and optional disjoint by removing shared entries from the other list, then
 * raise change notifications for the properties derived from them. Read and Save add the two
 * outcome lists by key after the base class handles its own state. OutcomeScenarios picks a data
 * type from OutputType and emits one scenario per required path and one optional-flagged scenario
 * per remaining optional path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContentRepository;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor;

namespace Welnotec.Components
{
    public class SilverFileUpload : ContentBase<object>, IRuntimeValidationRulesProvider, ISilverFormEventsProvider, IFormComponent
    {
        private string dataName;
        /// <summary>
        /// The limit starts at 1024, which the property label gives in KB, and the MaxFileSize
        /// setter raises any smaller value to at least 10.
        /// </summary>
        private int maxFileSize = 1024;
        private string fileLabel;
        /// <summary>
        /// File is the starting output type. If the field ever holds Default, the OutputType getter
        /// reports Bytes instead.
        /// </summary>
        private FileOutputType outputType = FileOutputType.File;
        private FileUploadButtonType buttonType = FileUploadButtonType.Button;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private bool translate = true;
        private bool useFullSize;
        private bool specifyAllowedExtensions;
        private string[] allowedExtensions;
        /// <summary>
        /// Starting text of InvalidExtensionMessage, used until the designer sets another message.
        /// </summary>
        private string invalidExtensionMessage = "File extension is not a valid extension.";

        /// <summary>
        /// May be null. The Paths getter turns null into an empty array so readers need no null
        /// check.
        /// </summary>
        private string[] paths;
        /// <summary>
        /// Returned by the OutcomePaths getter after it calls FillOutcomePaths. It can be null,
        /// which is why every reader in this class falls back to an empty array.
        /// </summary>
        private string[] outcomePaths;
        /// <summary>
        /// Backing store for RunCustomRulesOnValueChange, holding the names chosen from the
        /// AllRules list.
        /// </summary>
        private string[] validationRules;

        private bool useFormFont = false;
        /// <summary>
        /// Passed by reference, together with useFormFont, to GetLabelAttributes whenever
        /// LabelAttributes is read.
        /// </summary>
        private LabelAttributes labelAttributes;

        private string labelCssClass;
        private string fileNameCssClass;
        private string buttonCssClass;
        private string clipCssClass;
        private bool overrideRequiredMessage;
        private string requiredMessage;

        // Languages
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string DragFileLabelText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string ChooseFileLabelText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string UploadAreaFileLabel { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string DialogOkBtnText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string DialogCancelBtnText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string DialogTitleText { get; set; }

        /// <summary>
        /// The base class restores its own state first. The two outcome lists are then loaded by
        /// the same keys that Save writes, so a renamed key in one method must be renamed in the
        /// other.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
    
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }

        /// <summary>
        /// Mirrors Read: base state goes first, then the two outcome lists under the keys Read
        /// expects.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "DataName", new string[] { "Common Properties" })]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get { return this.dataName; }
            set
            {
                // Changing the name also raises OutcomeScenarios, because every scenario
                // description carries this name and the scenario list is empty while the name is
                // blank.
                this.dataName = value;
                //explicitly pass in extra dependent properties
                this.OnPropertyChanged("DataName");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(12, "File Label", new string[] { "Common Properties" })]
        public string FileLabel
        {
            get { return this.fileLabel; }
            set
            {
                this.fileLabel = value;
                this.OnPropertyChanged("FileLabel");
            }
        }

        [WritableValue]
        [PropertyClassification(12, "Invalid Extension Message", new string[] { "Common Properties" })]
        [ClientOption]
        public virtual string InvalidExtensionMessage
        {
            get { return this.invalidExtensionMessage; }
            set
            {
                this.invalidExtensionMessage = value;
                this.OnPropertyChanged("InvalidExtensionMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Button Type", new string[] { "Common Properties" })]
        public virtual FileUploadButtonType ButtonType
        {
            get { return this.buttonType; }
            set
            {
                this.buttonType = value;
                this.OnPropertyChanged("ButtonType");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Use Full Size", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Button, false)]
        public virtual bool UseFullSize
        {
            get { return this.useFullSize; }
            set
            {
                this.useFullSize = value;
                this.OnPropertyChanged("UseFullSize");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "OutputType", new string[] { "Common Properties" })]
        public FileOutputType OutputType
        {
            // Default is reported as Bytes, so the switch in OutcomeScenarios sees Bytes for a
            // component whose stored type is Default.
            get { return (outputType == FileOutputType.Default) ? FileOutputType.Bytes : outputType; }
            set
            {
                // OutcomeScenarios is named as a dependent property because the scenario data type
                // is chosen from this value.
                this.ChangeProperty(ref this.outputType, value, "OutputType", "OutcomeScenarios");
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("OutputType", FileOutputType.DecisionsFileReference, true)]
        [PropertyClassification(14, "Max File Size (KB)", new string[] { "Common Properties" })]
        [WritableValue]
        public int MaxFileSize
        {
            get { return this.maxFileSize; }
            set
            {
                // Clamps from below only. For example, 5 is stored as 10, while 2048 is stored
                // unchanged.
                this.maxFileSize = Math.Max(10, value);
                this.OnPropertyChanged("MaxFileSize");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Specify Allowed Extensions", new string[] { "Common Properties" })]
        [ClientOption]
        public bool SpecifyAllowedExtensions
        {
            get { return this.specifyAllowedExtensions; }
            set
            {
                this.specifyAllowedExtensions = value;
                this.OnPropertyChanged("SpecifyAllowedExtensions");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Allowed Extensions(Extensions Name Without Dot)", new string[] { "Common Properties" })]
        [ClientOption]
        [PropertyHiddenByValue("SpecifyAllowedExtensions", false, true)]
        public string[] AllowedExtensions
        {
            get { return this.allowedExtensions; }
            set
            {
                this.allowedExtensions = value;
                this.OnPropertyChanged("AllowedExtensions");
            }
        }

        [PropertyHidden]
        public string[] Paths
        {
            // Never returns null; an unset value reads as an empty array.
            get { return this.paths == null ? new string[0] : this.paths; }
            set
            {
                this.paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // FillOutcomePaths runs on every read, before the field is returned, so the path
                // list can be refreshed each time NotUsedOnOutputs or the designer asks for it.
                FillOutcomePaths();
                return outcomePaths;
            }
            set
            {

            }
        }

        [PropertyHidden]
        public Dictionary<string, object> AsyncDataDictionary { get; set; }

        /// <summary>
        /// Outcomes on which file will be available
        /// </summary>
        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return this.requiredOnOutputs;
            }
            set
            {
                // Returning early on an unchanged array stops repeated notifications. It also
                // stops the mutual updates between this setter and OptionalOnOutputs from going
                // round again.
                if (ArrayUtilities.AreEqual(this.requiredOnOutputs, value))
                    return;
                this.requiredOnOutputs = value;
                this.OnPropertyChanged("RequiredOnOutputs");
                // Strips every newly required path from the optional list. For example, setting
                // required to [A, B] while optional is [B, C] leaves optional as [C].
                List<String> optional = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (string r in this.requiredOnOutputs ?? new string[0])
                {
                    if (optional.Contains(r))
                        optional.Remove(r);
                }
                // The optional list is reassigned only when its length changed, meaning something
                // was removed. That reassignment goes through the OptionalOnOutputs setter and
                // raises its own notifications.
                if ((this.optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    this.OptionalOnOutputs = optional.ToArray();
                // NotUsedOnOutputs and OutcomeScenarios are both computed from this list, so their
                // change events are raised here as well.
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Outcomes on which file might be available, 
        /// When file is null, computed property will be null,
        /// UseAdditionalOutputProperties will be true, and property should not be required in outcomescenario
        /// </summary>
        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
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
                    return;
                this.optionalOnOutputs = value;
                this.OnPropertyChanged("OptionalOnOutputs");
                this.OnPropertyChanged("UseAdditionalOutputProperties");
                // The mirror of the RequiredOnOutputs logic. For example, setting optional to [A]
                // while required is [A, B] leaves required as [B], so a path is never both
                // required and optional.
                List<String> required = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (string optional in (this.optionalOnOutputs ?? new string[0]))
                {
                    if (required.Contains(optional))
                        required.Remove(optional);
                }
                // Reassigns required only when paths were removed. The resulting call back into
                // RequiredOnOutputs finds no overlap left, so it does not write to this list
                // again.
                if ((this.requiredOnOutputs ?? new string[0]).Length != required.Count)
                    this.RequiredOnOutputs = required.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Computed rather than stored: outcome paths that are in neither list. For
                // example, paths [A, B, C] with required [A] and optional [B] give [C].
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Each path in the assigned value is removed from both the required and the
                // optional list, which makes it not used. Paths left out of the value are not
                // moved anywhere. For example, assigning [A] with required [A, B] and optional [C]
                // leaves required [B] and optional [C].
                List<String> required = new List<string>(this.requiredOnOutputs ?? new string[0]);
                List<String> optional = new List<string>(this.optionalOnOutputs ?? new string[0]);

                foreach (string v in value ?? new string[0])
                {
                    if (required.Contains(v))
                        required.Remove(v);

                    if (optional.Contains(v))
                        optional.Remove(v);
                }
                // Each list is written back only when its count shrank, through its own setter, so
                // the usual cross-list checks and notifications still run.
                if ((this.requiredOnOutputs ?? new string[0]).Length != required.Count)
                    this.RequiredOnOutputs = required.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    this.OptionalOnOutputs = optional.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Run Rules On Change", new string[] { "Behavior" })]
        [PropertyHiddenByValue("FormHasRules", false, true)]
        [StringList("AllRules")]
        public string[] RunCustomRulesOnValueChange
        {
            get { return this.validationRules; }
            set
            {
                this.validationRules = value;
                this.OnPropertyChanged("RunCustomRulesOnValueChange");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The result comes from the base helper GetLabelAttributes, which gets the
                // form-font flag and a reference to the backing field.
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        [ClientOption]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            // LabelAttributes is raised together with this flag because its getter depends on
            // useFormFont.
            set { this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Link Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.TextLink, false)]
        public string LabelCssClass
        {
            get { return this.labelCssClass; }
            set
            {
                this.labelCssClass = value;
                this.OnPropertyChanged("LabelCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string FileNameCssClass
        {
            get { return this.fileNameCssClass; }
            set
            {
                this.fileNameCssClass = value;
                this.OnPropertyChanged("FileNameCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Button, false)]
        public string ButtonCssClass
        {
            get { return this.buttonCssClass; }
            set
            {
                this.buttonCssClass = value;
                this.OnPropertyChanged("ButtonCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Clip Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Clip, false)]
        public string ClipCssClass
        {
            get { return this.clipCssClass; }
            set
            {
                this.clipCssClass = value;
                this.OnPropertyChanged("ClipCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get { return this.translate; }
            set { this.ChangeProperty(ref this.translate, value, "Translate"); }
        }

        public SilverFormEvent[] ProvidedEvents
        {
            // Declares one event, ValueChanged, and builds a new array on each read.
            get { return new SilverFormEvent[] { SilverFormEvents.ValueChanged }; }
        }

        /// <summary>
        /// Property to return the outcome data property names
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // Collects the data names of all outcome scenarios. Every scenario is built with
                // DataName, so this holds at most one name, and none when there are no scenarios.
                string[] names = this.OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
                return names;
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> results = new List<OutcomeScenarioData>();
                // A blank data name yields an empty array, because the outputs would have no name
                // to bind to.
                if (!string.IsNullOrWhiteSpace(this.DataName))
                {
                    bool isBytes = false;
                    DecisionsType type;
                    // Any output type other than the three handled cases leaves type null, and
                    // then no scenarios are produced.
                    switch (this.OutputType)
                    {
                        case FileOutputType.Bytes:
                            isBytes = true;
                            // Bytes is the only case that sets isBytes. That flag goes in as the
                            // third DataDescription argument, together with byte as the type.
                            type = (QuameVex)typeof(byte);
                            break;
                        case FileOutputType.File:
                            type = (QuameVex)typeof(FileData);
                            break;
                        case FileOutputType.DecisionsFileReference:
                            type = (QuameVex)typeof(FileReference);
                            break;
                        default:
                            type = null;
                            break;
                    }
                    if (type != null)
                    {
                        // Each required path gets a scenario whose fourth DataDescription argument
                        // is false.
                        foreach (string s in this.RequiredOnOutputs ?? new string[0])
                        {
                            results.Add(new OutcomeScenarioData(s, new DataDescription[] { new DataDescription(type, (string)this.DataName, isBytes, false, false) }));
                        }

                        // Paths also in the required list are excluded so no path gets two
                        // scenarios. For example, required [A] and optional [A, B] give a required
                        // scenario for A and an optional one, with the fourth argument true, for
                        // B.
                        foreach (string s in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                        {
                            results.Add(new OutcomeScenarioData(s, new DataDescription[] { new DataDescription(type, (string)this.DataName, isBytes, true, false) }));
                        }
                    }
                }

                return results.ToArray();
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Override Required Message", new string[] { "Common Properties" })]
        public override bool OverrideRequiredMessage
        {
            get { return this.overrideRequiredMessage; }
            set
            {
                this.overrideRequiredMessage = value;
                this.OnPropertyChanged("OverrideRequiredMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(103, "Required Message", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public override string RequiredMessage
        {
            get { return this.requiredMessage; }
            set
            {
                this.requiredMessage = value;
                this.OnPropertyChanged("RequiredMessage");
            }
        }

        /// <summary>
        /// Called by the OutcomePaths getter on every read, just before outcomePaths is returned.
        /// </summary>
        public void FillOutcomePaths()
        {
        }
    }
}
