/*
 * Adds a form designer component that holds one string value for latitude and longitude and hands
 * it to the form's data under DataName on the outcome paths chosen for it. Each outcome path the
 * form surface reports is either required, optional or not used. The component stores only the
 * required and optional lists, and the not-used list is whatever is left over. The setters for the
 * three lists and for OutcomePathsWithOutcomeType keep the lists from sharing a name and raise the
 * change notices the designer needs. At run time, ProduceData, ControlValues and SetControlValue
 * move the current ValueObject string in and out of form data.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ComponentData;
using NorbeTix.UI.Utilities;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Designers.Forms;

namespace Welnotec.Components
{
    class SilverLatitudeAndLongitude : ContentBase<string>, ISilverFormDataProducer
	{
        bool useFormFont = false;
        private LabelAttributes latitudeAndLongitudeFont;
        bool isVisibleAtRuntime = false;
        
        string[] requiredOnOutputs;
        string[] optionalOnOutputs;
        OutcomeScenario[] outcomeScenarios;
        string[] outcomePaths;
        string[] paths;
        string dataName;
        string cssClass;

        /// <summary>
        /// Calls the shared helper only when the cached Paths list has more entries than the
        /// surface's current names. For example, if Paths holds 3 names and the surface now reports
        /// 2, the helper runs; if the surface reports 4, it is skipped.
        /// </summary>
        private void RefreshOutcomePath()
        {
            if (Paths.Length <= outcomePaths.Length)
                return;
            FormDataProducerHelpers.RefreshOutcomePath(this);
        } 

        public SilverLatitudeAndLongitude() 
		{
            Initialize();
        }

		private void Initialize()
		{
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Latitude And Longitude"; 
            RequestedWidth = 200;
            RequestedHeight = 25;
            latitudeAndLongitudeFont = new LabelAttributes();
        }

        /// <summary>
        /// Beyond the base state, only the required and optional lists are read here. The not-used
        /// list is rebuilt from them and from the surface names.
        /// </summary>
        public override void Read(ReadStream stream) 
		{
			base.Read(stream);
            requiredOnOutputs = stream.GetValue<string[]>(nameof(RequiredOnOutputs));
            optionalOnOutputs = stream.GetValue<string[]>(nameof(OptionalOnOutputs));
        }
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add(nameof(RequiredOnOutputs), requiredOnOutputs);
            stream.Add(nameof(OptionalOnOutputs), optionalOnOutputs);
        }

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Latitude/Longitude Font Attributes", new[] { "View" })]
		[PropertyHiddenByValue(nameof(UseFormFont), true)]
		public LabelAttributes LatitudeAndLongitudeFont
		{
			// The field is passed by ref, so GetLabelAttributes may replace it, depending on
			// useFormFont.
			get { return GetLabelAttributes(useFormFont, ref latitudeAndLongitudeFont); }
			set
			{
				// A null assignment becomes a fresh LabelAttributes, so this setter never stores
				// null.
				if (value == null)
				{
					latitudeAndLongitudeFont = new LabelAttributes();
				}
				else
				{
					latitudeAndLongitudeFont = value;
				}

				OnPropertyChanged(nameof(LatitudeAndLongitudeFont));
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new[] { "View" })]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// Also notifies LatitudeAndLongitudeFont, because that property's getter and its
			// visibility both depend on this flag.
			set { ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(LatitudeAndLongitudeFont)); }
		}

		[ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Visible At Runtime", new[] { "Behavior" })]
        public bool IsVisibleAtRuntime
        {
            get => isVisibleAtRuntime;
            set
            {
                isVisibleAtRuntime = value;
                OnPropertyChanged(nameof(IsVisibleAtRuntime));
            }
        }

		[ClientOption]
		[PropertyHidden]
		public override int TabOrder
		{ get; set; }

		[ReadonlyEditor]
		[PropertyClassification(8, "Latitude And Longitude Data", new[] { "Data" })]
		public string LatitudeAndLongitudeData
		{
			// Returns fixed notice text for the read-only editor, and the empty setter discards
			// whatever is assigned.
			get { return "As of Chrome 50, the Geolocation API will only work on secure contexts such as HTTPS."; }
			set {  }
		}

		[PropertyHidden]
        [PropertyClassification(103, "Required Outcome Scenarios", new[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] RequiredOnOutputs { 
            get { return requiredOnOutputs; } 
            set
            {
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;

                requiredOnOutputs = value;
                OnPropertyChanged(nameof(RequiredOnOutputs));

                // Takes out of the optional list any name that is now required. For example,
                // optional [A, B] with required set to [B] leaves optional [A]. List.Remove drops
                // only the first match, so a name listed twice keeps one copy.
                List<string> newVals = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string s in requiredOnOutputs ?? new string[0])
                {
                    if (newVals.Contains(s))
                    {
                        newVals.Remove(s);
                    }
                }
                // OptionalOnOutputs is reassigned only when something was actually removed. Its
                // setter then finds no overlap and does not call back here, which ends the mutual
                // updates.
                if ((optionalOnOutputs ?? new string[0]).Length != newVals.Count)
                {
                    OptionalOnOutputs = newVals.ToArray();
                }
                // The not-used list and the scenario data are derived from both lists, so both are
                // re-announced on every real change.
                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            } 
        }

        [PropertyHidden]
        [PropertyClassification(104, "Optional Outcome Scenarios", new[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;

                optionalOnOutputs = value;
                OnPropertyChanged(nameof(OptionalOnOutputs));
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirrors the RequiredOnOutputs setter: a name newly made optional is removed from
                // the required list, and RequiredOnOutputs is reassigned only when its count
                // shrinks.
                List<string> newVals = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string v in optionalOnOutputs ?? new string[0])
                {
                    if (newVals.Contains(v))
                    {
                        newVals.Remove(v);
                    }
                }
                if ((requiredOnOutputs ?? new string[0]).Length != newVals.Count)
                {
                    RequiredOnOutputs = newVals.ToArray();
                }
                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Re-reads the surface names on every get, so the list follows scenarios being
                // added or removed on the form. The result comes back sorted.
                FillOutcomePaths();
                return (outcomePaths ?? new string[0]).OrderBy(k => k).ToArray();
            }
            set { }
        }
        private void FillOutcomePaths()
        {
            if (Surface == null)
                return;

            if (!(Surface is FormSurface surface))
                return;

            // outcomePaths now holds the current surface names, and Paths still holds the names
            // cached on the previous refresh.
            outcomePaths = surface.OutboundScenarioNames;

            bool changed = true;
            // A count mismatch between Paths and the surface names counts as a change. The shared
            // refresh may run, Paths is re-cached, and OutcomePaths is notified below. When the
            // counts match, no notice is raised.
            if (Paths.Length != surface.OutboundScenarioNames.Length)
            {
                RefreshOutcomePath();
                changed = false;
                paths = surface.OutboundScenarioNames;
            }

            if (outcomePaths.Length >= 0 && !changed)
                base.OnPropertyChanged(nameof(OutcomePaths));
        }

        [PropertyHidden]
        public string[] Paths
        {
            get
            {
                return paths ?? new string[0];
            }
            set
            {
                paths = value;
                base.OnPropertyChanged(nameof(Paths));
            }
        }


        [PropertyHidden]
        [PropertyClassification(105, "Not Used Outcome Scenarios", new[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Any surface outcome path that is in neither the optional nor the required list
                // counts as not used.
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();

                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Removes every given name from both stored lists, so marking a path not used
                // takes it out of required and optional alike. The list setters are called only
                // for a list that actually lost entries.
                List<string> newReq = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> newOpt = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (string val in value ?? new string[0])
                {
                    if (newReq.Contains(val))
                    {
                        newReq.Remove(val);
                    }
                    if (newOpt.Contains(val))
                    {
                        newOpt.Remove(val);
                    }
                }

                if ((requiredOnOutputs ?? new string[0]).Length != newReq.Count)
                {
                    RequiredOnOutputs = newReq.ToArray();
                }
                if ((optionalOnOutputs ?? new string[0]).Length != newOpt.Count)
                {
                    OptionalOnOutputs = newOpt.ToArray();
                }
                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        [PropertyClassification(106, "Outcome Scenarios", "Outcome Scenarios")]
        [OutcomeScenariosEditor]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            // Rebuilds the scenario array from the current surface paths and the two lists on
            // every read, and caches it in the field.
            get { return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(OutcomePaths, RequiredOnOutputs, OptionalOnOutputs); }
            set
            {
                outcomeScenarios = value;
                // Splits the edited scenarios by OutcomeType into the three list setters. Those
                // setters resolve overlaps among themselves.
                RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                NotUsedOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();
                OnPropertyChanged(nameof(RequiredOnOutputs));
                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomePathsWithOutcomeType));
            }
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
                // With a blank DataName, no scenario data is produced at all. Otherwise, each
                // outcome path gets a single string entry named DataName.
                if (!string.IsNullOrWhiteSpace(DataName))
                {
                    foreach (string outcomePath in RequiredOnOutputs ?? new string[0])
                    {
                        scenarios.Add(new OutcomeScenarioData(outcomePath, new[] { new DataDescription(new QuameVex(typeof(string)), DataName, false, false, false) }));
                    }
                    // Optional paths that also appear in the required list are skipped, so each
                    // path is described once. These entries differ from the required ones only in
                    // the fourth boolean argument.
                    foreach (string outcomePath in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                    {
                        scenarios.Add(new OutcomeScenarioData(outcomePath, new[] { new DataDescription(new QuameVex(typeof(string)), DataName, false, true, false) }));
                    }
                }
                return scenarios.ToArray();
            }
        }

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames =>
            OutcomeScenarios?.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();

		[ClientOption]
		[WritableValue]
		[PropertyClassification(101, "Data Name", new[] { "Common Properties" })]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public override string DataName
		{
			get { return dataName; }
			set
			{
				// The renaming runs only when ChangeProperty reports a new value. For example,
				// with DataName set to X, a component named D or ending in "[D]" (D being
				// defaultComponentName) becomes "X [D]".
				if (ChangeProperty(ref dataName, value, nameof(DataName), nameof(OutcomeScenarios)))
				{ 
					// UX Decision, updating component name automatically if user has not specified it
					// supposed to highlight that this component, in this role, is assigning data to form data
					if (ComponentName == defaultComponentName ||
						ComponentName.EndsWith(string.Format("[{0}]", defaultComponentName)))
						ComponentName = string.Format("{0} [{1}]", value, defaultComponentName);
				}
			}
		}

		
		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged(nameof(CssClass));
			}

		}

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            var output = new Dictionary<string, object>();
            if (!string.IsNullOrWhiteSpace(DataName))
            {
                // Data is produced only for a path listed as required or optional. For example,
                // with DataName "Loc" and RequiredOnOutputs ["Save"], ProduceData("Save") returns
                // { Loc: current value }, and ProduceData("Cancel") returns an empty dictionary.
                if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                    (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
                {
                    output.Add(DataName, GetValue());
                }
            }
            return output;
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, GetValue()) };
            }
        }
        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // A null or empty dictionary leaves the current value untouched.
            if (dataDictionary == null || dataDictionary.Count == 0)
            {
                return;
            }

            object dataValue = dataDictionary[DataName];

            // Only a string value is taken. A value of any other type leaves ValueObject
            // unchanged.
            if (dataValue != null && dataValue is string)
            {
                ValueObject = dataValue as string;
            }
        }

        string GetValue()
        {
            // A missing or non-string ValueObject is reported as the empty string, both in
            // produced data and in ControlValues.
            return (ValueObject as string) ?? string.Empty;
        }
    }
}
