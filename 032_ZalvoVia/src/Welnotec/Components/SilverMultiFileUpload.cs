/*
 * Holds the designer-side settings of a multi-file upload form control: size and extension limits,
 * label texts, CSS classes, and how uploaded files are output. Most settable properties store a
 * backing field and raise a change notification. Properties whose value is derived from others
 * have those others' setters raise the derived name too. The required, optional and not-used
 * outcome path lists are kept apart by setters that prune each other. OutcomeScenarios combines
 * the required and optional lists with DataName and MultiOutputType into the data each outcome
 * path produces. Read and Save persist the two stored outcome lists alongside the base state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.FormDesignerModel;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Data.Metadata;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using UI.Core;

namespace Welnotec.Components
{
    public partial class SilverMultiFileUpload : ContentBase<object>, ISilverFormDataProducer, IDataProducer, IRuntimeValidationProvider,
        ISilverFormAsyncDataProducer
    {
        #region Server-Side Properties
        /// <summary>
        /// Restores the two outcome lists straight into their fields after the base state, so
        /// neither setter runs. No change notifications fire for them, and the lists are not pruned
        /// against each other on load. The keys must match those written by Save.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");

        }
        /// <summary>
        /// Writes the base state first, then both outcome arrays under the keys Read expects.
        /// NotUsedOnOutputs is not stored because its getter derives it from the other two lists.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
        }

        private string dataName;



        [PropertyHiddenByValue("MultiOutputType", MultiFileOutputType.FileReference, true)]

        [PropertyClassification(3, "Max FileSize(KB)", new[] { "Common Properties" })]
        [WritableValue()]
        [ClientOption()]
        public int MaxFileSize
        {
            // Zero counts as unset: a stored 0 is replaced by 1024 on read and kept in the field,
            // so setting 0 and then reading gives 1024. Negative values are returned as given.
            get
            {
                if (maxFileSize == 0)
                    maxFileSize = 1024;

                return maxFileSize;
            }

            set
            {
                maxFileSize = value;
                OnPropertyChanged("MaxFileSize");
            }
        }

        /// <summary>
        /// Starts at 1024, the same value the getter substitutes for 0.
        /// </summary>
        private int maxFileSize = 1024;

        private MultiFileOutputType multiFileOutputType = MultiFileOutputType.File;

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "OutputType", new[] { "Common Properties" })]
        public MultiFileOutputType MultiOutputType
        {
            get { return multiFileOutputType; }
            set
            {
                multiFileOutputType = value;
                OnPropertyChanged("MultiOutputType");
                // OutcomeScenarios picks its output data type from this value, so its listeners
                // are told to refresh as well.
                OnPropertyChanged("OutcomeScenarios");

            }

        }

        private bool specifyInputs;
        [WritableValue()]

        [PropertyClassification(2, "Specify Inputs", new[] { "Common Properties" })]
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

        private bool specifyAllowedExtensions;
        [WritableValue()]
        [PropertyClassification(13, "Specify Allowed Extensions", new[] { "Common Properties" })]
        [ClientOption()]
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

        private string[] allowedExtensions;

        [WritableValue()]
        [PropertyClassification(14, "Allowed Extensions(Extensions Name Without Dot)", new[] { "Common Properties" })]
        [ClientOption()]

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

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "Data Name", new[] { "Common Properties" })]
        [FormDataPickerEditor()]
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
                // OutcomeScenarios is empty while DataName is blank, and each of its entries
                // carries this name, so a change here alters it.
                OnPropertyChanged("OutcomeScenarios");
            }

        }

        private MultiFileUploadButtonType multiFileUploadButtonType = MultiFileUploadButtonType.Link;

        [WritableValue()]
        [PropertyClassification(2, "Button Type", new[] { "Common Properties" })]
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

        private string invalidExtensionMessage = "File(s) extension are not valid extensions.";

        [WritableValue()]
        [PropertyClassification(12, "Invalid Extension Message", new[] { "Common Properties" })]
        [ClientOption()]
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

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string DragFileLabelText { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string ChooseFileLabelText { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string UploadAreaFileLabel { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string DialogOkBtnText { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string DialogCancelBtnText { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        [WritableValue()]
        [ClientOption()]
        public string DialogTitleText { get; set; }


        [TorveNor.Design.Properties.PropertyHidden()]
        public Dictionary<string, object> AsyncDataDictionary { get; set; }

        [TorveNor.Design.Properties.PropertyHidden()]
        public string[] Paths
        {
            // Callers always get an array; an unset field reads as an empty one.
            get { return paths == null ? new string[0] : paths; }
            set
            {
                paths = value;
                base.OnPropertyChanged("Paths");
            }
        }
        private string[] paths;

        [TorveNor.Design.Properties.PropertyHidden()]
        public string[] OutcomePaths
        {
            get
            {
                FillOutcomePaths();

                return this.outcomePaths;
            }

            set
            {
                return;
            }
        }
        private string[] outcomePaths;
        [PropertyClassification(3, "Required Outcome Scenarios", new[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return this.requiredOnOutputs;
            }
            set
            {
                // Returns early when AreEqual reports that the new array matches the current one,
                // so no notifications fire.
                if (requiredOnOutputs.AreEqual(value)) return;

                // The field is updated before pruning so that the OptionalOnOutputs setter, if
                // called below, reads the new required list. It then finds nothing left to remove
                // and does not call back here.
                this.requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // Removes from a copy of the optional list every path that is now required, so a
                // path stays in one list only. Example: optional {A,B} with required set to {B,C}
                // leaves the copy as {A}. Its length 1 differs from 2, so OptionalOnOutputs is set
                // to {A}, and that setter finds no overlap with {B,C} and stops.
                List<string> tempPaths = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (var item in this.requiredOnOutputs ?? new string[0])
                {
                    if (tempPaths.Contains(item))
                        tempPaths.Remove(item);
                }

                // Removals can only shrink the copy, so equal lengths mean nothing overlapped and
                // the optional list is left alone.
                if ((optionalOnOutputs ?? new string[0]).Length != tempPaths.Count)
                    OptionalOnOutputs = tempPaths.ToArray();

                // NotUsedOnOutputs has no field of its own; it is derived from both lists, so its
                // listeners are notified here.
                OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        private string[] requiredOnOutputs;

        [PropertyClassification(4, "Optional Outcome Scenarios", new[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return this.optionalOnOutputs;
            }
            set
            {

                // Same early exit as RequiredOnOutputs when AreEqual reports no change.
                if (optionalOnOutputs.AreEqual(value)) return;

                this.optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirrors the RequiredOnOutputs pruning in the other direction: paths just marked
                // optional are removed from the required list. Example: required {A,B} with
                // optional set to {A} leaves required as {B}.
                List<string> tempPaths = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (var item in this.optionalOnOutputs ?? new string[0])
                {
                    if (tempPaths.Contains(item))
                        tempPaths.Remove(item);
                }

                if ((this.requiredOnOutputs ?? new string[0]).Length != tempPaths.Count)
                    RequiredOnOutputs = tempPaths.ToArray();

                this.OnPropertyChanged("NotUsedOnOutputs");

                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
        private string[] optionalOnOutputs;

        [PropertyClassification(5, "Not Used Outcome Scenarios", new[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Derived on every read: every outcome path that is neither optional nor required,
                // in OutcomePaths order. With no outcome paths the result is empty.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat((requiredOnOutputs ?? new string[0])).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {

                // Assigning paths here stores nothing. It removes each given path from both the
                // required and the optional list, and whatever is absent from both then reads back
                // as not used. Example: required {A}, optional {B} and value {A} give required {}
                // and optional still {B}.
                List<string> tempRequired = new List<string>(this.requiredOnOutputs ?? new string[0]);
                List<string> tempOptional = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (var item in value ?? new string[0])
                {
                    if (tempRequired.Contains(item))
                        tempRequired.Remove(item);
                    if (tempOptional.Contains(item))
                        tempOptional.Remove(item);
                }
                // A list is written back through its setter only when it lost entries, so that
                // setter's own notifications and pruning run.
                if ((this.requiredOnOutputs ?? new string[0]).Length != tempRequired.Count)
                    RequiredOnOutputs = tempRequired.ToArray();
                if ((this.optionalOnOutputs ?? new string[0]).Length != tempOptional.Count)
                    OptionalOnOutputs = tempOptional.ToArray();
                this.OnPropertyChanged("NotUsedOnOutputs");
                this.OnPropertyChanged("OutcomeScenarios");

            }
        }


        [WritableValue()]
        [ClientOption()]
        [PropertyClassification(11, "File Label", new[] { "Common Properties" })]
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
        private string fileLabel;

        [WritableValue()]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption()]
        public LabelAttributes LabelAttributes
        {
            // The field is passed by reference so GetLabelAttributes can replace it, and the
            // result depends on useFormFont.
            get { return this.GetLabelAttributes(useFormFont, ref this.labelAttributes); }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }
        private LabelAttributes labelAttributes;

        private bool useFormFont = false;
        [WritableValue()]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        [ClientOption()]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Passes LabelAttributes as a second name because that getter reads useFormFont,
                // so its value can change along with this one.
                ChangeProperty(ref useFormFont, value,
                    "UseFormFont", "LabelAttributes");
            }
        }
        [WritableValue()]
        [PropertyClassification(-5, "FileName Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        public string FileNameCssClass
        {
            get { return fileNameCssClass; }
            set
            {
                fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }
        private string fileNameCssClass;

        [WritableValue()]
        [PropertyClassification(-5, "Link Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Link, false)]
        public string LinkCssClass
        {
            get { return linkCssClass; }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }
        private string linkCssClass;


        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(-5, "Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Button, false)]
        public string ButtonCssClass
        {
            get { return buttonCssClass; }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }
        private string buttonCssClass;

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(-5, "Clip Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", MultiFileUploadButtonType.Clip, false)]
        public string ClipCssClass
        {
            get { return clipCssClass; }
            set
            {
                clipCssClass = value;
                OnPropertyChanged("ClipCssClass");
            }
        }
        private string clipCssClass;

        [WritableValue()]
        [PropertyClassification(-5, "ProgressBar Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        public string ProgressBarCssClass
        {
            get { return progressBarCssClass; }
            set
            {
                progressBarCssClass = value;
                OnPropertyChanged("ProgressBarCssClass");
            }
        }
        private string progressBarCssClass;
        private bool translate = true;

        [WritableValue()]
        [PropertyClassification(16, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get { return translate; }
            set
            {
                ChangeProperty(ref translate, value, "Translate");
            }
        }

        /// <summary>
        /// Rebuilt on each read from DataName, MultiOutputType and the two outcome lists; nothing
        /// is cached.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {

                List<OutcomeScenarioData> outputs = new List<OutcomeScenarioData>();

                // Without a data name no scenario is built, and an empty array is returned.
                if (!String.IsNullOrWhiteSpace(this.DataName))
                {
                    DecisionsType type;
                    // File outputs FileData and FileReference outputs FileReference. Any other
                    // value leaves type null, which also yields an empty array.
                    switch (this.MultiOutputType)
                    {
                        case MultiFileOutputType.File:
                            type = new QuameVex(typeof(FileData));
                            break;
                        case MultiFileOutputType.FileReference:
                            type = new QuameVex(typeof(FileReference));
                            break;
                        default:
                            type = null;
                            break;
                    }

                    if (type != null)
                    {
                        foreach (string requiredPath in this.RequiredOnOutputs ?? new string[0])
                        {

                            // Required paths get false as the last flag of the description and
                            // optional paths get true; the rest of the description is the same for
                            // both.
                            outputs.Add(new OutcomeScenarioData(requiredPath, new DataDescription(type, this.DataName, true, false)));
                        }

                        // Except drops optional paths that are also required, as well as duplicate
                        // optional entries. Example: required {Done} and optional {Done,Skip} give
                        // Done with false and Skip with true.
                        foreach (string optionalPath in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                        {

                            outputs.Add(new OutcomeScenarioData(optionalPath, new DataDescription(type, this.DataName, true, true)));
                        }
                    }
                }

                return outputs.ToArray();
            }


        }

        #endregion

        #region Shared Input Properties
        [WritableValue()]
        [ClientOption()]
        [PropertyClassification(102, "Override Required Message", new[] { "Common Properties" })]
        public override bool OverrideRequiredMessage
        {
            get { return this.overrideRequiredMessage; }
            set
            {
                this.overrideRequiredMessage = value;
                OnPropertyChanged("OverrideRequiredMessage");
            }
        }
        private bool overrideRequiredMessage = false;

        [WritableValue()]
        [ClientOption()]
        [PropertyClassification(103, "Required Message", new[] { "Common Properties" })]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public override string RequiredMessage
        {
            get { return this.requiredMessage; }
            set
            {
                this.requiredMessage = value;
                OnPropertyChanged("RequiredMessage");
            }
        }
        private string requiredMessage = null;


        #endregion

        public void FillOutcomePaths()
        {
        }

        /// <summary>
        /// Change-notifying holder for one file's upload progress: a file name plus percent and
        /// progress values, all kept as strings.
        /// </summary>
        public class ProgressBarValues : System.ComponentModel.INotifyPropertyChanged
        {
            private string fileName;
            public string FileName
            {
                get { return fileName; }
                set
                {
                    fileName = value;
                    OnPropertyChanged("FileName");
                }
            }

            private string percentValue;
            public string PercentValue
            {
                get { return percentValue; }
                set
                {
                    percentValue = value;
                    OnPropertyChanged("PercentValue");
                }
            }

            private string progressValue;
            public string ProgressValue
            {
                get { return progressValue; }
                set
                {
                    progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propname)
            {
                // The handler is copied to a local before the null check, so an unsubscribe
                // between the check and the call cannot leave it null.
                System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propname));
                }
            }
        }
    }


}
