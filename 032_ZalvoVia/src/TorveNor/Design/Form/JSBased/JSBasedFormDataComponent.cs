/*
 * Form component that produces data. On request it parses its current value as a JSON object and
 * returns one entry per named output description. Keys pass through the inherited property
 * mappings, so consumers see mapped names, and outputs missing from the JSON map to null. Three
 * string lists record which outcome scenarios require, may use or skip the outputs.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.Scenarios;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Newtonsoft.Json;
using Welnotec.Components;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.JSBased
{
	[Writable()]
	public class JSBasedFormDataComponent : JSBasedFormComponent,
		NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataProducer, IDataProducer
	{
		private FormInputDataDescription[] outputData = null;
		[WritableValue(), PropertyHidden()]
		public FormInputDataDescription[] OutputData
		{
			get { return this.outputData ?? new FormInputDataDescription[0]; }
			set { this.ChangeProperty(ref outputData, value); }
		}

		private string[] requiredOnOutputs;
		[PropertyClassification(103, "Required Outcome Scenarios", "Common Properties")]
		[Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
			get { return this.requiredOnOutputs; }
			set
			{
				// These setters store and raise the change on every set, with no comparison and no
				// ChangeProperty, and their getters can return null.
				this.requiredOnOutputs = value;
				OnPropertyChanged("RequiredOnOutputs");
			}
		}

		private string[] optionalOnOutputs;
		[PropertyClassification(104, "Optional Outcome Scenarios", "Common Properties")]
		[Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
		public string[] OptionalOnOutputs
		{
			get { return this.optionalOnOutputs; }
			set
			{
				this.optionalOnOutputs = value;
				OnPropertyChanged("OptionalOnOutputs");
			}
		}

		private string[] notUsedPaths;
		[PropertyClassification(105, "Not Used Outcome Scenarios", "Common Properties")]
		[Properties.Attributes.StringList("OutcomePaths", "no outcome paths")]
		public string[] NotUsedOnOutputs
		{
			get { return this.notUsedPaths; }
			set
			{
				this.notUsedPaths = value;
				OnPropertyChanged("NotUsedOnOutputs");
			}
		}
		
		public virtual OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[0];

		public Dictionary<string, object> ProduceData(string outcomePath)
		{
			// A non-string or blank ValueObject, or JSON that parses to null, yields an empty
			// dictionary, so every output then maps to null.
			var result = (!(this.ValueObject is string) || string.IsNullOrWhiteSpace((string)this.ValueObject) ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>((string)this.ValueObject)) ?? new Dictionary<string, object>();
			IDictionary<string, object> values = result;

			// Given {"a":1} and outputs a and b, where b maps to flow name x, the result is {a:1,
			// x:null}; two outputs mapping to one flow name make ToDictionary throw.
			return this.OutputData
				.Where(o => o != null && !string.IsNullOrWhiteSpace(o.Name))
				.ToDictionary(
					o => this.GetFlowDataName(o.Name),
					o => values.ContainsKey((string)o.Name) ? values[(string)o.Name] : null
				);
		}


	}
}
