/*
 * Defines a form component that shows a gallery of file-like attachments, read from an input data
 * name and, in output mode, produced under a data name on chosen outcome paths. ImageGalleryType
 * decides whether FileData, FileReference or Document is used, for both the input description
 * (InputData) and the output descriptions (OutcomeScenarios). RequiredOnOutputs, OptionalOnOutputs
 * and NotUsedOnOutputs split the outcome paths; each setter strips the names it receives from the
 * other list, cascading through the sibling setter until no overlap remains. Read and Save persist
 * the two outcome lists and the type under fixed keys, after the base class's own state.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Forms;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.validation.Rules;
using System;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor;
using TorveNor.Utilities;

namespace Welnotec.Components
{
    /// <summary>
    /// A silver form component that displays a collection of specialized attachment types,
    /// currently images.
    /// </summary>
    public partial class SilverImageGallery : ContentBase<object>, ISilverFormAsyncDataProducer, IRuntimeValidationProvider
    {
        /// <summary>
        /// Round-tripped by Read and Save under the "Type" key.
        /// </summary>
        DecisionsType type;

        #region Persisted Properties

        /// <summary>
        /// requiredOnOutputs and optionalOnOutputs may be null; every reader below substitutes an
        /// empty array with ?? new string[0].
        /// </summary>
        string[] requiredOnOutputs;
        string[] optionalOnOutputs;
        string[] outcomePaths;
        string[] paths;
        string inputDataName;
        string dataName;

        ImageGalleryOutputType imageGalleryType;
        /// <summary>
        /// Starts in Input mode, so no output scenarios are produced until ImageGalleryMode is set
        /// to Output.
        /// </summary>
        GalleryMode imageGalleryMode = GalleryMode.Input;

        bool previewInDialog;

        #endregion

        #region Runtime properties

        FileData[] fileDatas;
        FileReference[] fileReferences;

        #endregion

        /// <summary>
        /// Base state is read first, then the same three keys that Save writes. The key strings
        /// here and in Save must stay identical for a round trip to restore these values.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.type = stream.GetValue<DecisionsType>("Type");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
            stream.Add("Type", type);
        }

        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            // No runtime validation issues are reported; each call returns a new empty array.
            return new ValidationIssue[0];
        }

        [WritableValue]
        [PropertyClassification(2, "OutputType", new string[] { "Common Properties" })]
        public ImageGalleryOutputType ImageGalleryType
        {
            get { return imageGalleryType; }
            set
            {
                // OutcomeScenarios is also notified because the scenarios' data type is chosen
                // from ImageGalleryType.
                imageGalleryType = value;
                OnPropertyChanged("ImageGalleryType");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Preview In Dialog", new string[] { "Common Properties" })]
        public bool PreviewInDialog
        {
            get { return previewInDialog; }
            set
            {
                this.previewInDialog = value;
                OnPropertyChanged("PreviewInDialog");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Data Name", new string[] { "Input Data" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string InputDataName
        {
            get { return inputDataName; }
            // ChangeProperty also receives the name InputData, because InputData's description is
            // built from inputDataName.
            set { this.ChangeProperty(ref inputDataName, value, "InputDataName", "InputData"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Data Name", new string[] { "Output Data" })]
        [PropertyHiddenByValue("ImageGalleryMode", GalleryMode.Input, true)]
        [TorveNor.Design.Properties.Attributes.FormDataPickerEditor]
        public override string DataName
        {
            get { return dataName; }
            // OutcomeScenarios is passed along because scenarios exist only while DataName is
            // non-blank.
            set { this.ChangeProperty(ref dataName, value, "DataName", "OutcomeScenarios"); }
        }

        [ClientOption]
        [WritableValue]
        [NullRule]
        [PropertyClassification(0, "Gallery Mode", new string[] { "Output Data" })]
        public GalleryMode ImageGalleryMode
        {
            get { return imageGalleryMode; }
            // Scenarios are produced only in Output mode, so a mode change also raises
            // OutcomeScenarios.
            set { this.ChangeProperty(ref imageGalleryMode, value, "ImageGalleryMode", "OutcomeScenarios"); }
        }

        [PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Output Data"})]
        [StringListAttribute("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("ImageGalleryMode", GalleryMode.Input, true)]
        public string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set
            {
                // Returning early when ArrayUtilities.AreEqual reports no change stops the mutual
                // calls between this setter and OptionalOnOutputs from looping.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;

                requiredOnOutputs = value;

                OnPropertyChanged("RequiredOnOutputs");

                // get the list of lists, and deselect any repeats
                List<string> newList = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (string s in requiredOnOutputs ?? new string[0])
                {
                    if (newList.Contains(s)) newList.Remove(s);
                }

                // Worked case: optional {A,B} and new required {B,C}. The copy of the optional
                // list loses B and becomes {A}. Because the count changed (2 to 1),
                // OptionalOnOutputs is set to {A}, and its own pass over required {B,C} removes
                // nothing, so the cascade stops.
                if ((optionalOnOutputs ?? new string[0]).Length != newList.Count) OptionalOnOutputs = newList.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Output Data" })]
        [StringListAttribute("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("ImageGalleryMode", GalleryMode.Input, true)]
        public string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;

                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // get the list of lists, and deselect any repeats
                List<string> newList = new List<string>(requiredOnOutputs ?? new string[0]);

                // Mirror of RequiredOnOutputs: names now optional are removed from a copy of the
                // required list, which is reassigned only if its count dropped. For example,
                // required {X,Y} with optional set to {Y} leaves required {X}.
                foreach (string s in optionalOnOutputs ?? new string[0])
                {
                    if (newList.Contains(s)) newList.Remove(s);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != newList.Count) RequiredOnOutputs = newList.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyHiddenByValue("ImageGalleryMode", GalleryMode.Input, true)]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Unused paths are the entries of OutcomePaths that appear in neither list. For
                // example, OutcomePaths {A,B,C} with required {A} and optional {B} gives {C}. A
                // null OutcomePaths yields an empty array.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }

            set
            {
                // The assigned value is not stored. Each listed name is removed from both lists,
                // and a list is reassigned only when its count changed. For example, setting {B}
                // with required {A} and optional {B} reassigns only OptionalOnOutputs, to empty;
                // the getter then recomputes the unused set.
                List<string> newRequiredOnOutputs = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> newOptionalOnOutputs = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (string s in value ?? new string[0])
                {
                    if (newRequiredOnOutputs.Contains(s)) newRequiredOnOutputs.Remove(s);
                    if (newOptionalOnOutputs.Contains(s)) newOptionalOnOutputs.Remove(s);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != newRequiredOnOutputs.Count) RequiredOnOutputs = newRequiredOnOutputs.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionalOnOutputs.Count) OptionalOnOutputs = newOptionalOnOutputs.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// The values in the data element. This is filled at runtime.
        /// </summary>
        [PropertyHidden]
        public string[] Paths
        {
            // Null is reported as an empty array, so readers need no null check.
            get { return paths == null ? new string[0] : paths; }
            set
            {
                paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // FillOutcomePaths runs before each read, then the field is returned as is and may
                // be null, which is why readers in this class apply ?? new string[0].
                FillOutcomePaths();
                return outcomePaths;
            }
        }

        public override string[] GetDataNames()
        {
            // InputDataName is appended after the base names even when it is null or empty.
            List<string> datanames = new List<string>(base.GetDataNames());
            datanames.Add(InputDataName);
            return datanames.ToArray();
        }

        [PropertyHidden, ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // Flattens every scenario's OutputData names and removes duplicates. Every
                // scenario built here uses the single DataName, so the result holds at most one
                // name.
                string[] names = OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
                return names;
            }
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> results = new List<OutcomeScenarioData>();
                // Scenarios need both a non-blank DataName and Output mode; otherwise an empty
                // array is returned.
                if (!string.IsNullOrWhiteSpace((string)this.DataName) && imageGalleryMode == GalleryMode.Output)
                {
                    DecisionsType outputType;

                    switch (this.ImageGalleryType)
                    {
                        // Each CLR type is cast through QuameVex into the DecisionsType the
                        // description takes. An unrecognised ImageGalleryType leaves outputType
                        // null, and then no scenarios are produced.
                        case ImageGalleryOutputType.FileData: outputType = (QuameVex)typeof(FileData); break;
                        case ImageGalleryOutputType.FileReference: outputType = (QuameVex)typeof(FileReference); break;
                        case ImageGalleryOutputType.Document: outputType = (QuameVex)typeof(Document); break;
                        default:
                            outputType = null; break;
                    }

                    if (outputType != null)
                    {
                        foreach (string path in this.RequiredOnOutputs ?? new string[0])
                            results.Add(new OutcomeScenarioData(path,
                                new DataDescription(outputType,
                                    this.DataName, true, false, false)));

                        // Except skips paths already emitted as required, so a path in both lists
                        // gets one scenario, the required one. Optional entries differ only in the
                        // fourth DataDescription argument, true instead of false. For example,
                        // required {Save} and optional {Save, Draft} give Save as required and
                        // Draft as optional.
                        foreach (string path in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                        {
                            results.Add(new OutcomeScenarioData(path,
                                new DataDescription(outputType, this.DataName, true, true, false)));
                        }
                    }
                }

                return results.ToArray();
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        public void FillOutcomePaths()
        {
        }

        public DataDescription[] InputData
        {
            get
            {
                // With no InputDataName the result is null rather than an empty array. Otherwise
                // one description is built whose type follows ImageGalleryType, and any value
                // other than FileReference or FileData falls through to Document. The last
                // constructor argument is true here, where the output descriptions pass false.
                if(!string.IsNullOrEmpty(InputDataName))
                {
                    if(ImageGalleryType == ImageGalleryOutputType.FileReference)
                    {
                        return new[]
                        {
                            new DataDescription((QuameVex)typeof(FileReference), this.inputDataName, true, false, true)
                        };
                    }
                    else if(ImageGalleryType == ImageGalleryOutputType.FileData)
                    {
                        return new[]
                        {
                            new DataDescription((QuameVex)typeof(FileData), this.inputDataName, true, false, true)
                        };
                    }
                    else
                    {
                        return new[]
                        {
                            new DataDescription((QuameVex)typeof(Document), this.inputDataName, true, false, true)
                        };
                    }
                }


                return null;
            }
        }
    }
}
