/*
 * Tag picker component; its outputs are built in OutcomeScenarios from DataName and the required
 * and optional path lists.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Utilities;

namespace Welnotec.Components
{
	public class SilverCompactTag : ContentBase<object>
	{
		[ClientOption, WritableValue]
		[PropertyClassification(2, "Data Name", new[]{"Data"})]
		[FormDataPickerEditor]
		public override string DataName
		{
			// Never returns null, so callers can test it with IsNullOrWhiteSpace.
			get
			{
				return this.dataName ?? string.Empty;
			}
			set
			{
				// Null is stored as empty; InputData and OutcomeScenarios are notified too because
				// both are built from the data name.
				this.dataName = (value ?? string.Empty);
				this.OnPropertyChanged("DataName");
				this.OnPropertyChanged("InputData");
				this.OnPropertyChanged("OutcomeScenarios");
			}
		}

		[WritableValue]
		[PropertyClassification(1, "Static Input", new string[] { "Data" })]
		public virtual bool StaticInput
		{
			get
			{
				return this.staticInput;
			}
			set
			{
				this.staticInput = value;
				this.OnPropertyChanged("StaticInput");
                // Switching static input off discards both the raw tag list and its dictionary
                // form.
                if (!this.staticInput)
                {
                    this.Tags = null;
                    this.TagsData = null;
                }
				this.OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Raw tag names; TagsData builds its dictionary from them on first read.
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		public string[] Tags
		{
			get
			{
				return this.tags;
			}
			set
			{
				this.tags = value;
				this.OnPropertyChanged("Tags");
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("StaticInput", true, false)]
		[PropertyClassification(1, "Tags", new[] { "Data" })]
		[FormTagsEditor]
		public Dictionary<string, string> TagsData
		{
			get
			{
                // Built lazily only when no dictionary exists and Tags is non-empty; Tags
                // {"a","b"} becomes {a: null, b: null}. Tags must hold distinct names because
                // Dictionary.Add throws on a repeated key, and once built the dictionary no longer
                // follows later Tags changes.
                if (this.tagsData == null && Tags!= null && Tags.Length > 0)
                {
                    this.tagsData = this.tagsData ?? new Dictionary<string, string>();
                    foreach (string tag in Tags)
                    {
                        this.tagsData.Add(tag, null);
                    }                    
                }
				return this.tagsData;
			}
			set
			{
				this.tagsData = value;
				this.OnPropertyChanged("TagsData");
			}
		}

		[PropertyHidden]
		public string[] Paths { get
		{
		    // Returns an empty array instead of null.
		    return this.paths ?? new string[0];
		}
            set
            {
                this.paths = value;
                this.OnPropertyChanged("Paths");
            }
		}

		/// <summary>
		/// Supplies the choices named by the StringList editors of the three scenario lists below.
		/// </summary>
		[PropertyHidden]
		public string[] OutcomePaths
		{
			get
			{
				return this.outcomePaths;
			}
			set
			{
			}
		}

		[PropertyClassification(3, "Required Outcome Scenarios", new[] { "Data" })]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
		    get
		    {
		        return requiredOnOutputs;
            }
            set
            {
                // The equality check ends the mutual calls between this setter and
                // OptionalOnOutputs. Example: optional {A,B}, set required to {A}: A is removed
                // from optional, giving {B}; that setter then finds required {A} unchanged in
                // length and stops.
                if (ArrayUtilities.AreEqual(requiredOnOutputs,value)) return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                var tmp = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string v in requiredOnOutputs ?? new string[0])
                {
                    if (tmp.Contains(v)) tmp.Remove(v);
                }
                // The optional list is reassigned only if something was actually removed,
                // comparing lengths before and after.
                if ((optionalOnOutputs ?? new string [0]).Length != tmp.Count) 
                    OptionalOnOutputs = tmp.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
		}

        [PropertyClassification(4, "Optional Outcome Scenarios", new[] { "Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");


                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirror of the rebalancing in RequiredOnOutputs: values now optional are taken
                // out of the required list.
                var tmp = new List<string>(requiredOnOutputs ?? new string[0]);
                foreach (string v in optionalOnOutputs ?? new string[0])
                {
                    if (tmp.Contains(v)) tmp.Remove(v);
                }
                if ((requiredOnOutputs ?? new string[0]).Length != tmp.Count)
                    RequiredOnOutputs = tmp.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(5, "Not Used Outcome Scenarios", new[] { "Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Derived, not stored: with OutcomePaths {A,B,C}, required {A} and optional {B},
                // the result is {C}.
                var usedPaths = (optionalOnOutputs ?? new string[0])
                    .Concat(requiredOnOutputs ?? new string[0])
                    .ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();

            }
            set
            {
                // Assigning paths here removes them from the required and optional lists; paths
                // already unused change nothing, and nothing is ever added to those lists.
                var reuired = new List<string>(requiredOnOutputs ?? new string[0]);
                var optional = new List<string>(optionalOnOutputs ?? new string[0]);
                foreach (string v in value ?? new string[0])
                {
                    if (reuired.Contains(v)) reuired.Remove(v);
                    if (optional.Contains(v)) optional.Remove(v);
                }
                if ((requiredOnOutputs ?? new string[0]).Length != reuired.Count)
                    RequiredOnOutputs = reuired.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    OptionalOnOutputs = optional.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

	    /// <summary>
	    /// The setting that governs whether RestrictByType is shown, through its
	    /// PropertyHiddenByValue attribute.
	    /// </summary>
	    [PropertyClassification(1, "Restrict Tags", new[] { "Restricted Tags Only" })]
		[WritableValue]
		public bool RestrictedTagsOnly
		{
		    get
		    {
                return this.restrictedTagsOnly;

		    }
		    set
		    {
                this.restrictedTagsOnly = value;
                OnPropertyChanged("RestrictedTagsOnly");
		    }
		}

	    [PropertyClassification(1, "Restrict Tags", new[] { "Restricted Tags Only" })]
	    [WritableValue]
        [PropertyHiddenByValue("RestrictedTagsOnly", true, false)]
		[TypePickerEditor(TypePick.TagsOnly)]
		public string RestrictByType
		{
		    get { return this.restrictByType; }
		    set
		    {
		        this.restrictByType = value;
		        OnPropertyChanged("RestrictByType");
		    }
		}

		[WritableValue]
		[PropertyClassification(10, "Output Data Type", new[] { "Data" })]
		public CompactTagOutputType OutPutDataType
		{
		    get
		    {
		        return this.outputType;
		    }
		    set
		    {
		        this.outputType = value;
                OnPropertyChanged("OutPutDataType");
		    }
		}
        [PropertyHidden]
		[ClientOption]
		public string[] OutcomeDataNames
		{
			get
			{
				// Collects the output data names of every scenario, flattened with ExpandLists and
				// de-duplicated.
				string[] value = OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
				return value;
			}
		}
		[PropertyHidden]
		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> value = new List<OutcomeScenarioData>();
				// No scenarios are produced while DataName is blank.
				if (!string.IsNullOrWhiteSpace(DataName))
				{
				    foreach (string path in RequiredOnOutputs ?? new string[0])
				    {
				        // Output type follows OutPutDataType: string for String, otherwise
				        // TagData; the fourth DataDescription argument is true for required paths.
				        value.Add(new OutcomeScenarioData(path,
				            OutPutDataType == CompactTagOutputType.String
				                ? new DataDescription(new QuameVex(typeof(string)), this.DataName, true, true)
				                : new DataDescription(new QuameVex(typeof(TagData)), this.DataName, true, true)));
				    }
				    // Paths already required are skipped so no path gets two scenarios.
				    foreach (string path in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
				    {
				        value.Add(new OutcomeScenarioData(path,
				            OutPutDataType == CompactTagOutputType.String
                                ? new DataDescription(new QuameVex(typeof(string)), this.DataName, true, false)
                                : new DataDescription(new QuameVex(typeof(TagData)), this.DataName, true, false)));
				    }
				}
				return value.ToArray();
			}
		}
		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Label Attributes", new[] { "View" })]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public LabelAttributes LabelAttributes
		{
			get
			{
				// Resolved through GetLabelAttributes, which receives the UseFormFont flag and the
				// stored attributes by reference.
				return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
			}
			set
			{
				this.labelAttributes = value;
				OnPropertyChanged("LabelAttributes");
			}
		}
		private bool useFormFont = false;
		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new[] { "View" })]
		public bool UseFormFont
		{
			get
			{
				return this.useFormFont;
			}
			set
			{
				// Names LabelAttributes along with UseFormFont, because the label attributes
				// getter depends on this flag.
				ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
			}
		}
		/// <summary>
		/// String is the default output type.
		/// </summary>
		private CompactTagOutputType outputType = CompactTagOutputType.String;

		[WritableValue]
		[PropertyClassification(-6, "Control Css Class", new[] { "View", "Css Classes" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
		public string ControlCssClass
		{
			get { return this.controlCssClass; }
			set
			{
				this.controlCssClass = value;
				OnPropertyChanged("ControlCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "TextBox Css Class", new[] { "View", "Css Classes" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
		public string TextBoxCssClass
		{
			get { return this.textBoxCssClass; }
			set
			{
				this.textBoxCssClass = value;
				OnPropertyChanged("TextBoxCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Button Css Class", new[] { "View", "Css Classes" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
		public string ButtonCssClass
		{
			get { return this.buttonCssClass; }
			set
			{
				this.buttonCssClass = value;
				OnPropertyChanged("ButtonCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "DropDownList Css Class", new[] { "View", "Css Classes" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
		public string DropDownListCssClass
		{
			get { return this.dropDownListCssClass; }
			set
			{
				this.dropDownListCssClass = value;
				OnPropertyChanged("DropDownListCssClass");
			}
		}


		private string dataName;
		private bool staticInput;
		string[] tags;
		private Dictionary<string, string> tagsData;
		private LabelAttributes labelAttributes;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string[] paths;
        private string[] outcomePaths;
        private bool restrictedTagsOnly;
        private string restrictByType;
        private string controlCssClass;
        private string textBoxCssClass;
        private string buttonCssClass;
        private string dropDownListCssClass;

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, so loading raises no notifications
        /// and does not rebalance the lists.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            this.requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            this.optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            this.paths = stream.GetValue<string[]>("Paths");

        }

	    /// <summary>
	    /// Keys must match those read in Read for the scenario lists and Paths to round-trip.
	    /// </summary>
	    public override void Save(WriteStream stream)
	    {
	        base.Save(stream);

            stream.Add("RequiredOnOutputs", this.requiredOnOutputs);
            stream.Add("OptionalOnOutputs", this.optionalOnOutputs);
            stream.Add("Paths", this.paths);

	    }
	}
}
