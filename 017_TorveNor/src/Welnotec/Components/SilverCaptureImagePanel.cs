/*
 * Turns a captured image, received as a base64 data-URL string, into a FileData value published
 * under the component's DataName. SetControlValue decodes the incoming form value and stores the
 * file in imageFile. GetValue wraps that file in a one-entry dictionary, which both ProduceData
 * and ControlValues use, so both yield a null image until a value has been decoded. Every
 * outcome-related property resolves to the single path "Image Captured", reported as required.
 * Validation requires a non-empty DataName.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    public class SilverCaptureImagePanel : ContentBase<object>, IComponentQuickEdit,
        IComponentReplacement, ISilverFormOutcomePathProvider, ISilverFormDataProducer, IDataProducer
    {
        private OutcomeScenario[] outcomeScenarios;
        /// <summary>
        /// The outcomePath argument is ignored, so every path gets the same dictionary; the result
        /// is null when DataName is empty.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            return GetValue();
        }

        [TorveNor.Design.Properties.PropertyHidden]
        [PropertyClassification(3, "Required Outcome Scenarios", new[] { "Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            // Reads come from Paths, so this returns the single "Image Captured" entry; assigned
            // values are not stored.
            get
            {
                return Paths;
            }

            set
            {
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        [PropertyClassification(4, "Optional Outcome Scenarios", new[] { "Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                // A new empty array on each read, so no path is ever classified as Optional here.
                return new string[0];
            }

            set
            {
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                return new[] { "Image Captured" };
            }

            set
            {
            }
        }

        [PropertyClassification(106, "Outcome Scenarios", new[] { "Outcome Scenarios" })]
        [OutcomeScenariosEditor]
        [TorveNor.Design.Properties.PropertyHidden]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            get
            {
                // Rebuilt on every read from the fixed single path, so the array stored by the
                // setter is overwritten. Each path is marked Required when RequiredOnOutputs
                // contains it; otherwise Optional or NotUsed.
                return outcomeScenarios = OutcomePaths?.Select((path, index) =>
                {
                    OutcomeScenario os = new OutcomeScenario();
                    os.OutcomePath = path;
                    // With the shown getters, "Image Captured" is found in RequiredOnOutputs, so
                    // the result is one scenario, ("Image Captured", Required), and the Optional
                    // test is never reached.
                    os.OutcomeType = (RequiredOnOutputs?.Any(outcome => outcome.Equals(path)) ?? false) ? OutcomeType.Required :
                        (OptionalOnOutputs?.Any(outcome => outcome.Equals(path)) ?? false) ? OutcomeType.Optional : OutcomeType.NotUsed;
                    return os;
                }).ToArray();
            }
            set
            {
                // Splits the incoming scenarios by type into the required and optional path lists,
                // and NotUsed entries go to neither. The value must not be null, because Where is
                // called on it directly.
                outcomeScenarios = value;
                RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                // Notifications are raised for RequiredOnOutputs and this property only, not for
                // OptionalOnOutputs.
                OnPropertyChanged("RequiredOnOutputs");
                OnPropertyChanged("OutcomePathsWithOutcomeType");
            }
        }

        // Data
        string dataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "DataName", new[] { "Data" })]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get { return dataName;}
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        string[] paths;

        [TorveNor.Design.Properties.PropertyHidden]
        public string[] Paths
        {
            get
            {
                // Returns a fresh one-element array on each read; the paths field written by the
                // setter is not consulted.
                return new string[]{"Image Captured"};
            }
            set
            {
                paths = value;
            }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [PropertyClassification(5, "Note", new string[] { "Data" })]
        [ReadonlyEditor]
        public string Note
        {
            get
            {
                // A fixed message shown read-only in the designer; the setter discards any value.
                return "Capture Image control only works on secured connection (https) and is not supported on Safari 10.";

            }
            set
            {
                //nothing
            }
        }

        /// <summary>
        /// This is useful to the rule tester. it needs to know what it can associate this control to when selecting an outcome
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // One entry per required outcome, each describing a FileData under the current
                // DataName; with the shown getters this gives exactly one entry.
                var scenarios = new List<OutcomeScenarioData>();
                foreach(var outcome in RequiredOnOutputs ?? new string[0])
                {
                      scenarios.Add(new OutcomeScenarioData(
                        outcome,new DataDescription(typeof(FileData), DataName)));
                }

                return scenarios.ToArray();
            }
        }

        string[] ISilverFormDataProducer.RequiredOnOutputs
        {
            get
            {
                // The interface view of the required outputs reads Paths, while writes go through
                // the Paths setter into the paths field.
                return Paths;
            }
            set
            {
                Paths = value;
            }
        }

        string[] ISilverFormDataProducer.OptionalOnOutputs
        {
            get
            {
                return new string[0];
            }
            set
            {
            }
        }

        public string[] PossibleOutcomeNames
        {
            get
            {
                return Paths;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base class issues, treating a null base result as an empty list.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if(string.IsNullOrEmpty(DataName))
            {
                // Fatal, and tied to the "DataName" property so the designer can point at it.
                issues.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));

            }
            return issues.ToArray();
        }

        #region IComponentQuickEdit Implementation
        void IComponentQuickEdit.SetQuickEditValue(string value)
        {
            // For example, value "photo" with QuickComponentName "Image" sets DataName to "photo"
            // and ComponentName to "photo [Image]".
            DataName = value;
            ComponentName = value + " [" + QuickComponentName + "]";
            
        }

        bool IComponentQuickEdit.CanGenerateLabel
        {
            get { return true; }
        }

        string IComponentQuickEdit.EditorWatermark
        {
            get { return "Set Data Name"; }
        }

        #endregion

        #region IComponentReplacement Implementation

        string[] IComponentReplacement.GetMergeProperties()
        {
            // No properties are carried over when this component is replaced.
            return new string[]{
                
            };
        }
        #endregion

        private byte[] internalCapturedImageData;
        [TorveNor.Design.Properties.PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // Null when DataName is empty; otherwise one pair whose value is null until
                // SetControlValue has decoded an image.
                var dict = GetValue();
                if (dict == null)
                    return null;
                return dict.ToDataPairArray();
            }
        }

        FileData imageFile;
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            //Initial Population 
            if (!string.IsNullOrEmpty(DataName))
            {
                // A null or empty dictionary returns early and leaves any previously decoded image
                // in place.
                if (dataDictionary == null || dataDictionary.Count == 0)
                {
                    return;
                }
                object value = dataDictionary[DataName];
                // Non-string values make dataString null and are skipped by the length check
                // below.
                if(value != null)
                {
                    var dataString = value as string;
                    if (!string.IsNullOrEmpty(dataString) && dataString.Length > 22)  // expected format: data:image/png;base64,  value could be empty or "null", then skip
                    {
                        // Substring(22) drops the 22-character prefix "data:image/png;base64,".
                        // FromBase64String throws a FormatException if the remainder is not valid
                        // base64, and that exception is not caught here.
                        internalCapturedImageData = System.Convert.FromBase64String(value.ToString().Substring(22));
                        // The decoded bytes are always wrapped under the fixed name
                        // "CapturedImage.png", and this replaces any earlier file.
                        imageFile = new FileData("CapturedImage.png", internalCapturedImageData);
                    }
                }
            }
        }

        private Dictionary<string, object> GetValue()
        {
            // The dictionary is keyed by DataName, so the key follows later renames, and the same
            // imageFile reference is returned on each call.
            if (!string.IsNullOrEmpty(DataName))
            {
                return new Dictionary<string, object>()
                {
                    { DataName, imageFile}
                };
            }
            return null;
        }
    }
}
