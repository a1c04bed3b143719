/*
 * Turns a JSON string from the flow into an object of the chosen Type. The designer reads
 * InputData for the one string input and OutcomeScenarios for the single Done outcome, whose
 * Result data has the chosen Type. Setting Type raises change notices for both Type and
 * OutcomeScenarios, so the outcome is rebuilt. At run time, Run reads the input by name,
 * deserializes it and returns it on Done.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps.Json
{
	/// <summary>
	/// Reads JSON text into an object of the chosen type with Json.NET.
	/// </summary>
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_json.svg")]
	public class JsonDeserializeStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
	{
		private const string DONE_PATH = "Done";
		private const string STRING_TO_DESERIALIZE_DATA_NAME = "String to Deserialize";
		private const string OUTPUT_DATA_NAME = "Result";

		[WritableValue]
		private DecisionsType _type;

		public JsonDeserializeStep() { }

		public JsonDeserializeStep(DecisionsType type)
		{
			_type = type;
		}

		[NullRule]
		[PropertyClassification(new[] { "Parameters" }, "Type", 0)]
		public DecisionsType Type
		{
			get { return _type; }
			set
			{
				// The output is of the chosen type, so the outcomes change with it.
				_type = value;
				OnPropertyChanged("Type");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// Until a type is chosen, Done is still offered but carries no data, so the step
				// always has its outcome.
				if (Type == null)
				{
					return new[] { new OutcomeScenarioData(DONE_PATH) };
				}
				return new[]
				{
					new OutcomeScenarioData(DONE_PATH, new DataDescription(Type, OUTPUT_DATA_NAME)),
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			string json = data.Data[STRING_TO_DESERIALIZE_DATA_NAME] as string;
			// A non-string or empty input gives a null Result without calling Json.NET. Otherwise
			// Json.NET builds an instance of Type's native type; for example, "{\"A\":1}" sets
			// property A to 1.
			object result = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, Type.GetNativeType());
			return new ResultData(DONE_PATH, new Dictionary<string, object> { { OUTPUT_DATA_NAME, result } });
		}

		public DataDescription[] InputData
		{
			get
			{
				return new[] { new DataDescription(new QuameVex(typeof(string)), STRING_TO_DESERIALIZE_DATA_NAME) };
			}
		}
	}
}
