/*
 * Holds the design-time settings of a form component whose value is a single string. Read and Save
 * store two outcome lists beside whatever the base class stores. RequiredOnOutputs,
 * OptionalOnOutputs and NotUsedOnOutputs split the outcome paths into three groups. Each setter
 * removes the paths it receives from the other list, so a path set through them is not both
 * required and optional. OutcomeScenarios turns the required and optional lists into scenario
 * entries that carry DataName, and OutcomeDataNames flattens those entries into distinct names.
 * Changing DataName also renames the component while it still carries its default name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerView;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Alert;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.Theme;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Web.Mvc;
using Newtonsoft.Json;
using TorveNor.ServiceLayer;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities;
using NorbeTix.UI.Forms;

namespace Welnotec.Components
{
    /// <summary>
    /// An input form latitude and longitude control. If the browser refuses to provide positional data, it falls back to an editable textbox.
    /// </summary>
	public class SilverLatitudeAndLongitude : ContentBase<string>
    {
        /// <summary>
        /// Backing field for the font; the getter passes it by reference to GetLabelAttributes
        /// together with useFormFont.
        /// </summary>
        NorbeTix.UI.Utilities.LabelAttributes latitudeAndLongitudeFont;
        private bool useFormFont = false;

        /// <summary>
        /// Backing arrays for the two outcome lists. They can be null until they are assigned or
        /// read, so the reconciling code below substitutes an empty array for null.
        /// </summary>
        string[] requiredOnOutputs;
        string[] optionalOnOutputs;
        /// <summary>
        /// Source list for OutcomePaths, whose getter treats null as empty.
        /// </summary>
        string[] outcomePaths;
        /// <summary>
        /// Backs Paths, which returns an empty array in place of null.
        /// </summary>
        string[] paths;
        private string dataName;

        #region PropertyAccess

        /// <summary>
        /// Restores the outcome lists after the base state and writes the fields directly. No
        /// setter reconciliation or change notification runs here. The keys must match those
        /// written by Save.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
        }
        /// <summary>
        /// Writes the base state first and then the two outcome lists, under the same keys that
        /// Read looks up.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
        }

        /// <summary>
        /// Attributes of the Font to Display Map in
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Latitude/Longitude Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LatitudeAndLongitudeFont
        {
            get
            {
                return GetLabelAttributes(this.useFormFont, ref this.latitudeAndLongitudeFont);
            }
            set
            {
                // Null is replaced by a fresh LabelAttributes, so the field holds an instance
                // after any assignment through this setter.
                if (value == null)
                    this.latitudeAndLongitudeFont = new LabelAttributes();
                else this.latitudeAndLongitudeFont = value;
                OnPropertyChanged("LatitudeAndLongitudeFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // ChangeProperty is given both property names, so the font property is included in
                // the change along with UseFormFont. The font property's visibility is tied to
                // this value by its PropertyHiddenByValue attribute.
                var changes = this.ChangeProperty(ref this.useFormFont, value, nameof(UseFormFont), nameof(LatitudeAndLongitudeFont));
            }
        }

        bool isVisibleAtRuntime = false;

        /// <summary>
        /// If true, map will be visible on the current page. If false, it will not be visible.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Visible At Runtime", new string[] { "Behavior" })]
        public bool IsVisibleAtRuntime
        {
            get
            {
                return this.isVisibleAtRuntime;
            }
            set
            {
                this.isVisibleAtRuntime = value;
                OnPropertyChanged("IsVisibleAtRuntime");
            }
        }
        #endregion

        [PropertyHidden]
        public override int TabOrder { get; set; }

        /// <summary>
        /// Latitude and Longitude Data
        /// </summary>
        /// <lang cref="en-US">Latitude and Longitude Data</lang>
        [PropertyClassification(8, "Latitude And Longitude Data", new string[] { "Data" })]
        [TorveNor.Design.Properties.Attributes.ReadonlyEditor]

        public String LatitudeAndLongitudeData
        {
            get
            {
                // Always returns a fixed notice that the geolocation API only works in secure
                // contexts such as HTTPS. The setter discards input, so the read-only editor only
                // ever shows this notice.
                return "As of Chrome 50, the Geolocation API will only work on secure contexts such as HTTPS.";
            }
            set
            {
            }
        }

        [PropertyClassification(103, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public String[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                // The equality check and the length checks below stop the mutual calls between
                // this setter and OptionalOnOutputs: each setter calls the other only when it
                // actually removed something.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");
                //Ensure that an outcome is never both Required and Not Required.
                List<string> newOptionalPaths = new List<string>(optionalOnOutputs ?? new string[0]);
                // Example: required becomes [A,B] while optional is [B,C]. B is dropped from the
                // copy, leaving [C]. The counts 2 and 1 differ, so OptionalOnOutputs becomes [C].
                // That setter finds no C in [A,B] and stops.
                foreach (string outcome in requiredOnOutputs ?? new string[0])
                {
                    if (newOptionalPaths.Contains(outcome))
                        newOptionalPaths.Remove(outcome);
                }
                // Comparing lengths is enough because the copy only shrinks from the current
                // optional array; equal lengths mean nothing was removed.
                if ((optionalOnOutputs ?? new string[0]).Length != newOptionalPaths.Count)
                    OptionalOnOutputs = newOptionalPaths.ToArray();
                // NotUsedOnOutputs and OutcomeScenarios are both computed from these lists, so
                // they are announced as changed too.
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(104, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public String[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                // Mirror of RequiredOnOutputs: the equal-array return and the length check keep
                // the two setters from calling each other endlessly. This setter also announces
                // UseAdditionalOutputProperties.
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");
                //Ensure that an outcome is never both Required and Not Required.
                List<string> newRequiredPaths = new List<string>(requiredOnOutputs ?? new string[0]);
                // Newly optional paths are taken out of a copy of the required list. Required is
                // reassigned only if its count dropped.
                foreach (string outcome in optionalOnOutputs ?? new string[0])
                {
                    if (newRequiredPaths.Contains(outcome))
                        newRequiredPaths.Remove(outcome);
                }
                if ((requiredOnOutputs ?? new string[0]).Length != newRequiredPaths.Count)
                    RequiredOnOutputs = newRequiredPaths.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Returns a sorted copy, with null treated as empty. The StringList attributes on
                // the three outcome properties name this property as their source.
                return (outcomePaths ?? new string[0]).OrderBy(k => k).ToArray();
            }
            set
            {
            }
        }

        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                return paths ?? new String[0];
            }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }


        #region RequiredAndOptionalOutcomes
        /// <summary>
        /// Allows User To Set If Data Is Required or an Option on Each Outcome Path
        /// </summary>
        [PropertyClassification(105, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public String[] NotUsedOnOutputs
        {
            get
            {
                // Not used means in neither list. Example: outcome paths [A,B,C], required [A] and
                // optional [B] give [C].
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // optionals starts as a copy of the required list and requireds as a copy of the
                // optional list. Each path in value is removed from both copies, so marking a path
                // as not used takes it out of whichever list held it.
                List<string> optionals = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> requireds = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string outcome in value ?? new string[0])
                {
                    if (optionals.Contains(outcome))
                        optionals.Remove(outcome);
                    if (requireds.Contains(outcome))
                        requireds.Remove(outcome);
                }
                // Each list is reassigned only when its count dropped. The assignment goes through
                // the public setters so that their reconciliation and notifications run.
                if ((requiredOnOutputs ?? new string[0]).Length != optionals.Count)
                    RequiredOnOutputs = optionals.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != requireds.Count)
                    OptionalOnOutputs = requireds.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> output = new List<OutcomeScenarioData>();
                // Without a non-blank DataName no scenario is produced and the result is an empty
                // array.
                if (!String.IsNullOrWhiteSpace(DataName))
                {
                    foreach (string requiredOutput in this.RequiredOnOutputs ?? new string[0])
                    {
                        // Each required path yields one entry describing DataName as a string.
                        // Optional entries differ only in the fourth DataDescription argument
                        // being true.
                        output.Add(new OutcomeScenarioData(requiredOutput,
                            new DataDescription(new QuameVex(typeof(string)), DataName, false, false, false)));
                    }
                    // Except drops optional paths that are also required and removes repeats. A
                    // path therefore gets at most one optional entry and never appears in both
                    // groups.
                    foreach (string optionalOutput in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                    {
                        output.Add(new OutcomeScenarioData(optionalOutput,
                            new DataDescription(new QuameVex(typeof(string)), DataName, false, true, false)));
                    }
                }
                return output.ToArray();
            }
        }

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                OutcomeScenarioData[] scenarios = this.OutcomeScenarios;
                if (scenarios == null)
                    return null;
                // Flattens the output data names of all scenarios into one array and drops
                // duplicates.
                return ArrayUtilities.ExpandLists<string>(scenarios.Select(s => s.OutputData.Select(d => d.Name)))
                    .Distinct().ToArray();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the input data
        /// </summary>
        /// <lang cref="en-US">Data Name</lang>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Data Name", new string[] { "Common Properties" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                var old = this.dataName;
                // ChangeProperty's result is used as a test, so the rename is considered only when
                // the value really changed. InputData and OutcomeScenarios are announced too, and
                // OutcomeScenarios is built from DataName.
                if (this.ChangeProperty(ref dataName, value, new string[] { nameof(DataName), nameof(InputData), nameof(OutcomeScenarios) }))
                {
                    // The component is renamed only while it still has the default name, either
                    // bare or as a bracketed suffix. Example: with a default of Geo and DataName
                    // Home, the name becomes "Home [Geo]". A later DataName of Work gives "Work
                    // [Geo]" because the name still ends with [Geo]. A name the user chose is
                    // kept.
                    if (this.ComponentName == defaultComponentName || this.ComponentName.EndsWith(string.Format("[{0}]", defaultComponentName)))
                    {
                        this.ComponentName = string.Format("{0} [{1}]", value, defaultComponentName);
                    }
                }
            }
        }

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }


        #endregion
    }
}
