/*
 * Holds the designer settings for an image picker form component: an input data name and type, the
 * fields on that type used for the image and its label, and an output data name for the selection.
 * Changes are announced through OnPropertyChanged so the designer can refresh the affected
 * properties. The required, optional and not-used outcome lists are kept disjoint by their
 * setters. OutcomeScenarios is rebuilt from those lists on each read, pairing each used path with
 * a description of the selected item. Styling comes from CSS class, form-font and label-attribute
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows.Controls;
using NorbeTix.UI.Forms;
using TorveNor.Data.DataTypes;
using ScriptingShared.decisions.dataTypes;
using silverdark.Designers.Assets;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using Welnotec.Designers;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel.Validation.Rule;
namespace Welnotec.Components
{
    [Writable]
    public class SilverImagePicker : ContentBase<FileData>,  ISilverFormEventsProvider, IFormComponent, ISilverFormValidationSettingSource
    {

        /// <summary>
        /// Group names for the PropertyClassification attributes below; they are constants because
        /// attribute arguments must be compile-time values.
        /// </summary>
        private const string INPUT_DATA_NODE_NAME = "Input Data";
        private const string OUTPUT_DATA_NODE_NAME = "Output Data";

        /// <summary>
        /// Either array may be null; the setters of RequiredOnOutputs, OptionalOnOutputs and
        /// NotUsedOnOutputs keep a path from sitting in both.
        /// </summary>
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string[] paths;
        private string[] outcomePaths;
        private bool _allowMultipleSelections;
        [WritableValue]
        [ClientOption]
        [PropertyClassification(new string[] { OUTPUT_DATA_NODE_NAME }, "Multiple Selection", 0)]
        public bool AllowMultipleSelections
        {
            get => _allowMultipleSelections;
            set { _allowMultipleSelections = value; OnPropertyChanged("AllowMultipleSelections"); }
        }

        private DecisionsType type;

        [PropertyClassification(0, "Type", new string[] { INPUT_DATA_NODE_NAME })]
        [DecisionsTypePickerEditor(true)]
        [WritableValue]
        public virtual DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                // ImageDataField is hidden while Type is null, and OutcomeScenarios builds every
                // description from Type, so both are re-announced along with Type.
                type = value;
                OnPropertyChanged("Type");
                 OnPropertyChanged("ImageDataField");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        private string _selectedItemDataName;
        [EmptyStringRule("Selected Data Name is required.")]
        [FormDataPickerEditor]
        [PropertyClassification(1, "Selected Data Name", new string[] { OUTPUT_DATA_NODE_NAME })]
        [WritableValue]
        [ClientOption]
        public string SelectedItemDataName
        {
            get => _selectedItemDataName;
            set { _selectedItemDataName = value; OnPropertyChanged("SelectedItemDataName"); }
        }

        private string _imageDataField;
        [WritableValue]
        [PropertyClassification(1, "Image Data Field", new string[] { INPUT_DATA_NODE_NAME })]
        [PropertyHiddenByValue("Type", null)]
        [SelectStringEditor(nameof(ImageFieldOptions), SelectStringEditorType.DropdownList, true)]
        public string ImageDataField
        {
            get => _imageDataField;
            set { _imageDataField = value; OnPropertyChanged(nameof(ImageDataField)); }
        }
        /// <summary>
        /// Backs ImageFieldOptions, which feeds the dropdown for ImageDataField;
        /// displayFieldOptions plays the same role for DisplayLabelField.
        /// </summary>
        private List<string> imageFieldOptions = new List<string>();


        private string _displayLabelField;
        [WritableValue]
        [PropertyClassification(1, "Display Label Field", new string[] { INPUT_DATA_NODE_NAME })]
        [PropertyHiddenByValue("Type", null)]
        [SelectStringEditor(nameof(DisplayFieldOptions), SelectStringEditorType.DropdownList, true)]
        public string DisplayLabelField
        {
            get => _displayLabelField;
            set { _displayLabelField = value; OnPropertyChanged(nameof(DisplayLabelField)); }
        }
        private List<string> displayFieldOptions = new List<string>();



        private string _dataName;
        [WritableValue]
        [ClientOption]
        [PropertyClassification(0, "Data Name", new string[] { INPUT_DATA_NODE_NAME })]
        [EmptyStringRule("Data name is required.")]
        [FormDataPickerEditor]
        public override string DataName
        {
            get => _dataName;
            set { _dataName = value; OnPropertyChanged("DataName"); }
        }
        [PropertyHidden]
        private string[] ImageFieldOptions
        {
            // ToArray hands the editor a new array on each read, so changes to the returned array
            // do not reach the list.
            get => imageFieldOptions.ToArray();
        }
        [PropertyHidden]
        private string[] DisplayFieldOptions
        {
            get => displayFieldOptions.ToArray();
        }
        [PropertyHidden]
        [ClientOption]
        public string SelectedItemDataKey
        {
            // Derived from ComponentId on every read, so a component with id "img1" yields
            // "img1_Selected" and the key follows any id change.
            get => ComponentId + "_Selected";
        }

        public override string[] GetDataNames()
        {
            // The first entry is the input data name and the second is the output data name for
            // the selection; either may be null or empty if not yet set.
            return new[] { DataName, SelectedItemDataName };
        }
        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // Takes the name of each OutputData entry in each scenario, merges the
                // per-scenario sequences with ExpandLists and drops repeats with Distinct. Every
                // scenario is built from the same SelectedItemDataName, so repeats are expected.
                string[] value = OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
                return value;
            }
        }

        [PropertyHidden]
        public String[] Paths
        {
            get
            {
                // A null backing field reads as a new empty array, so callers never get null.
                return paths == null ? new string[] { } : paths;
            }
            set
            {
                paths = value;
                base.OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public String[] OutcomePaths
        {
            get
            {
                // Returns a sorted copy, so ["b","a"] reads as ["a","b"]; the stored array keeps
                // its order.
                return (outcomePaths == null ? new string[] { } : outcomePaths).OrderBy(k => k).ToArray();
            }
            set
            {
                outcomePaths = value;
                base.OnPropertyChanged("OutcomePaths");
                // NotUsedOnOutputs is computed from OutcomePaths, so it must be refreshed whenever
                // the path set changes.
                OnPropertyChanged("NotUsedOnOutputs");
            }
        }
        [WritableValue]
        [PropertyClassification(106, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                // The equality check also ends the chain with OptionalOnOutputs: each setter may
                // assign the other, and the second call finds nothing to change.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return; // prevent a unnecessary change event
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                // Removes every newly required path from a copy of the optional list. For example,
                // with optional ["A","B"] and required set to ["A","C"], temp becomes ["B"].
                // Remove drops only the first match, so a path listed twice in optional keeps one
                // copy.
                List<string> temp = new List<string>(optionalOnOutputs == null ? new string[] { } : optionalOnOutputs);
                foreach (string s in requiredOnOutputs == null ? new string[] { } : requiredOnOutputs)
                {
                    if (temp.Contains(s))
                        temp.Remove(s);

                }
                // A shorter list means something was removed, so only then is OptionalOnOutputs
                // reassigned. That setter finds no overlap left and so does not write back here.
                if (!((optionalOnOutputs == null ? new string[] { } : optionalOnOutputs).Length == temp.Count))
                    OptionalOnOutputs = temp.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(107, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return; // prevent a unnecessary change event
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                // Mirror of the RequiredOnOutputs setter: paths just made optional are taken out
                // of the required list, so the later assignment wins.
                List<string> temp = new List<string>(requiredOnOutputs == null ? new string[] { } : requiredOnOutputs);
                foreach (string s in optionalOnOutputs == null ? new string[] { } : optionalOnOutputs)
                {
                    if (temp.Contains(s))
                        temp.Remove(s);

                }
                if (!((requiredOnOutputs == null ? new string[] { } : requiredOnOutputs).Length == temp.Count))
                    RequiredOnOutputs = temp.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        [WritableValue]
        [PropertyClassification(108, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // A path counts as not used when it is in OutcomePaths but in neither list. With
                // paths ["A","B","C"], required ["A"] and optional ["B"], this returns ["C"].
                var usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Assigning the not-used list only takes the given paths out of both lists; it
                // never moves a path into either. Setting ["A"] with required ["A"] and optional
                // ["B"] leaves required empty and optional unchanged.
                List<string> temp = new List<string>(requiredOnOutputs == null ? new string[] { } : requiredOnOutputs);
                List<string> temp2 = new List<string>(optionalOnOutputs == null ? new string[] { } : optionalOnOutputs);

                foreach (string s in value == null ? new string[] { } : value)
                {
                    if (temp.Contains(s))
                        temp.Remove(s);
                    if (temp2.Contains(s))
                        temp2.Remove(s);

                }
                if (!((requiredOnOutputs == null ? new string[] { } : requiredOnOutputs).Length == temp.Count))
                    RequiredOnOutputs = temp.ToArray();
                if (!((optionalOnOutputs == null ? new string[] { } : optionalOnOutputs).Length == temp2.Count))
                    OptionalOnOutputs = temp2.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Each required path gets a description whose fourth argument is false. Each
                // scenario carries a single description, built from Type, SelectedItemDataName and
                // AllowMultipleSelections.
                DataDescription item = new DataDescription(Type, SelectedItemDataName, AllowMultipleSelections, false, false);
                List<OutcomeScenarioData> items = new List<OutcomeScenarioData>();
                foreach (string path in RequiredOnOutputs ?? new string[0])
                {
                    items.Add(new OutcomeScenarioData(path, new DataDescription[] { item }));
                }
                item = new DataDescription(Type, SelectedItemDataName, AllowMultipleSelections, true, false);
                // Optional paths get the same description with the fourth argument true. Except
                // drops paths that are also required and removes repeats, so each optional path
                // appears once; the required loop does not remove repeats.
                foreach (string path in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                {
                    items.Add(new OutcomeScenarioData(path, new DataDescription[] { item }));
                }
                return items.ToArray();
            }
        }

        [PropertyHidden]
        public SilverFormEvent[] ProvidedEvents
        {
            // SelectionChanged is the only event this component offers to form event handlers.
            get => new[] { SilverFormEvents.SelectionChanged };
        }

        private string imagecssClass;
        /// <summary>
        /// The CSS Class for Styling the Image
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(-5, "Image CSS Class", "View")]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public string ImageCssClass
        {
            get
            {
                return imagecssClass;
            }
            set
            {
                imagecssClass = value;
                OnPropertyChanged(nameof(ImageCssClass));
            }
        }

        private string labelcssClass;
        /// <summary>
        /// The CSS Class for Styling the Label
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(-5, "Label CSS Class", "View")]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass
        {
            get
            {
                return labelcssClass;
            }
            set
            {
                labelcssClass = value;
                OnPropertyChanged(nameof(LabelCssClass));
            }
        }
        private bool useFormFont = false;
        /// <summary>
        /// Determines if the Form font should be used or not.  If not then can choose LabelAttributes to choose other attributes
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Both names are announced because the LabelAttributes getter reads useFormFont,
                // and the LabelAttributes editor is hidden while UseFormFont is true.
                this.ChangeProperty(ref useFormFont, value, new[] { nameof(this.UseFormFont), nameof(this.LabelAttributes) });
            }
        }

        private LabelAttributes labelAttributes;
        /// <summary>
        /// Provides options to configure the look of the label
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            // The backing field is passed by ref so GetLabelAttributes can assign it as well as
            // choose the result from useFormFont.
            get => GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged(nameof(LabelAttributes));
            }
        }
        private ControlValidationSetting formValidationSetting;

        [WritableValue]
        [PropertyClassification(9, "Control Validation Settings", "View", "Validations")]
        public ControlValidationSetting FormValidationSetting
        {
            get => this.formValidationSetting;
            set
            {
                this.formValidationSetting = value;
                this.OnPropertyChanged(nameof(this.FormValidationSetting));
            }
        }
    }
}
